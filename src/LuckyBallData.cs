/*
 * Extends the common event parse with a lucky ball remain count, read from the same body.config
 * object that EventBaseData has already parsed.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [System.Serializable]
    public class LuckyBallData : EventBaseData
    {
        private const string LOG_TAG = "LUCKYBALL";

        public int remain;

        public LuckyBallData() : base() 
        { }

        public override void SetJsonData(JsonData json)
        {
            base.SetJsonData(json);

            var body = JsonWrapper.GetObject(json, "body");
            var config = JsonWrapper.GetObject(body, "config");
            remain = JsonWrapper.GetInt(config, "remain");
        }
    }
}
