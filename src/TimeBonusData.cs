/*
 * Parses the time bonus response: the bonus kind and timing counters, the coin amounts, a
 * multiplier with its remaining time, the status and the common request fields. ToString gives a
 * one-line summary of kind, index, status and coins.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [Serializable]
    public class TimeBonusData
    {
        public string kind;
        public int last;
        public int every;
        public int elap;
        public int remain;
        public int indx;
        public int paycoin;
        /// <summary>
        /// A double read with GetDouble, unlike the long coin totals in the payment classes.
        /// </summary>
        public double usercoin;
        public int nextcoin;

        public double multiplier;
        public long multiplier_remain;

        public string status;

        public string is_valid;
        public string proto;
        public string userid;
        public string appid;
        public int ts;

        public TimeBonusData(){}

        public void SetJsonData(JsonData data)
        {
            // The coin fields are zeroed first and then immediately reassigned from the JSON
            // below.
            paycoin = 0;
            usercoin = 0f;
            nextcoin = 0;
            kind = JsonWrapper.GetString(data, "kind");
            last = JsonWrapper.GetInt(data, "last");
            every = JsonWrapper.GetInt(data, "every");
            elap = JsonWrapper.GetInt(data, "elap");
            remain = JsonWrapper.GetInt(data, "remain");
            indx = JsonWrapper.GetInt(data, "indx");

            paycoin = JsonWrapper.GetInt(data, "paycoin");
            usercoin = JsonWrapper.GetDouble(data, "usercoin");
            nextcoin = JsonWrapper.GetInt(data, "nextcoin");

            // Both multiplier values are replaced on every parse.
            multiplier = JsonWrapper.GetDouble(data, "multiplier");
            multiplier_remain = JsonWrapper.GetLong(data, "multiplier_remain");

            status = JsonWrapper.GetString(data, "status");

            // datasets
            is_valid = JsonWrapper.GetString(data, "is_valid");
            proto = JsonWrapper.GetString(data, "proto");
            userid = JsonWrapper.GetString(data, "userid");
            appid = JsonWrapper.GetString(data, "appid");
            ts = JsonWrapper.GetInt(data, "ts");
        }

        public string ToString()
        {
            return string.Format("kind: {0} remain: {1} indx: {2} status: {3} usercoin: {4} nextcoin: {5}",
                kind, remain, indx, status, usercoin, nextcoin);
        }
    }
}
