/*
 * Base parser for event payloads. It reads the envelope fields (env, validity, proto, user and
 * timestamp), then body.config for the event id, pause flag, start and expire times, level limits
 * and an optional display period. The bingo, lucky ball and vault events call this first and then
 * read their own parts of the same JSON.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [System.Serializable]
    public class EventBaseData
    {
        // common data
        public string env;
        public int evtid;
        public string evtcode;
        public string paused;
        public bool isStart;
        public string start;
        public long stime;
        public string expire;
        public long etime;
        public string periodRange;
        public string periodLimited;
        public int min_level;
        public int max_level;

        public string is_valid;
        public string proto;
        public string userid;
        public long ts;

        public EventBaseData() { }

        /// <summary>
        /// Virtual so that subclasses can extend it. Overrides must call the base to get these
        /// common fields.
        /// </summary>
        public virtual void SetJsonData(JsonData json)
        {
            env = JsonWrapper.GetString(json, "env");

            is_valid = JsonWrapper.GetString(json, "is_valid");
            proto = JsonWrapper.GetString(json, "proto");
            userid = JsonWrapper.GetString(json, "userid");
            ts = JsonWrapper.GetLong(json, "ts");

            var body = JsonWrapper.GetObject(json, "body");
            var config = JsonWrapper.GetObject(body, "config");
            evtid = JsonWrapper.GetInt(config, "evtid");
            evtcode = JsonWrapper.GetString(config, "evtCode");
            paused = JsonWrapper.GetString(config, "paused");
            // Only the exact text "N" starts the event; "Y", null or anything else leaves isStart
            // false.
            if (paused == "N")
            {
                isStart = true;
            }
            else
            {
                isStart = false;
            }
            // Each time point is stored twice, as its datetime text and as its numeric timestamp.
            var jsondata = JsonWrapper.GetObject(config, "start");
            start = JsonWrapper.GetString(jsondata, "datetime");
            stime = JsonWrapper.GetLong(jsondata, "timestamp");

            jsondata = JsonWrapper.GetObject(config, "expire");
            expire = JsonWrapper.GetString(jsondata, "datetime");
            etime = JsonWrapper.GetLong(jsondata, "timestamp");

            var limit = JsonWrapper.GetObject(config, "limit");
            min_level = JsonWrapper.GetInt(limit, "min_level");
            max_level = JsonWrapper.GetInt(limit, "max_level");

            var period = JsonWrapper.GetObject(config, "fancyperiod");
            // Without fancyperiod, periodRange and periodLimited keep their earlier values.
            if (period != null)
            {
                periodRange = JsonWrapper.GetString(period, "range");
                periodLimited = JsonWrapper.GetString(period, "limited");
            }
        }
    }
}
