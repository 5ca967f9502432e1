/*
 * Parses the daily stamp response: the stamp date and streak counters, the per-day data array, the
 * coin amounts and the common request fields. ToString overrides object.ToString with the date and
 * claim fields.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [Serializable]
    public class DailyStampData
    {
        public string is_valid;
        public string proto;
        public string userid;
        public string appid;
        public int ts;

        public int dt;
        public int last;
        public int days;
        public int claim_ok;
        public int[] data;
        public int paycoin;
        public long usercoin;

        public DailyStampData() { }

        /// <summary>
        /// The parameter named data shadows the data field, so the array is written through
        /// this.data.
        /// </summary>
        public void SetJsonData(JsonData data)
        {
            dt = JsonWrapper.GetInt(data, "dt");
            last = JsonWrapper.GetInt(data, "last");
            days = JsonWrapper.GetInt(data, "days");
            claim_ok = JsonWrapper.GetInt(data, "claim_ok");
            // data
            var jsondata = JsonWrapper.GetArray(data, "data");
            if (jsondata != null)
            {
                // Replaced only when the array is present. Each element is converted with
                // int.Parse, which throws on text that is not a whole number.
                this.data = new int[jsondata.Count];
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    this.data[i] = int.Parse(jsondata[i].ToString());
                }
            }
            paycoin = JsonWrapper.GetInt(data, "paycoin");
            usercoin = JsonWrapper.GetLong(data, "usercoin");

            // datasets
            is_valid = JsonWrapper.GetString(data, "is_valid");
            proto = JsonWrapper.GetString(data, "proto");
            userid = JsonWrapper.GetString(data, "userid");
            appid = JsonWrapper.GetString(data, "appid");
            ts = JsonWrapper.GetInt(data, "ts");
        }

        public override string ToString()
        {
            return string.Format("dt: {0} last: {1} days: {2} claim_ok: {3}",
                dt, last, days, claim_ok);
        }
    }
}
