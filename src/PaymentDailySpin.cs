/*
 * Holds the result of a paid daily spin: the status, the coin amounts, the common request fields
 * and the wheel payouts as strings. Clear sets status and is_valid to "none", zeroes the coins and
 * empties wheel_pays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [Serializable]
    public class PaymentDailySpin
    {
        public List<string> wheel_pays = new List<string>();
        public string status;
        public long paycoin;
        public long usercoin;

        public string is_valid;
        public string proto;
        public string userid;
        public string appid;
        public int ts;

        public PaymentDailySpin() { }

        /// <summary>
        /// proto, userid, appid and ts are not reset here.
        /// </summary>
        public void Clear()
        {
            wheel_pays.Clear();
            status = "none";
            paycoin = 0;
            usercoin = 0;
            is_valid = "none";
        }

        public void SetJsonData(JsonData json)
        {
            status = JsonWrapper.GetString(json, "status");
            paycoin = JsonWrapper.GetLong(json, "paycoin");
            usercoin = JsonWrapper.GetLong(json, "usercoin");

            is_valid = JsonWrapper.GetString(json, "is_valid");
            proto = JsonWrapper.GetString(json, "proto");
            userid = JsonWrapper.GetString(json, "userid");
            appid = JsonWrapper.GetString(json, "appid");
            ts = JsonWrapper.GetInt(json, "ts");

            var jsondata = JsonWrapper.GetArray(json, "wheel_pays");
            if (jsondata != null)
            {
                // Entries are appended without clearing. Calling SetJsonData twice without Clear
                // in between leaves both responses' payouts in the list.
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    var value = jsondata[i].ToString();
                    wheel_pays.Add(value);
                }
            }
        }
    }
}
