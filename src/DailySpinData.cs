/*
 * Parses the daily spin response into the entry streak, bonus and coin fields. Parsing also
 * publishes the free and purchased wheel values into CGameManager.Instance, so it changes shared
 * game state. The wheel arrays are reallocated to the received length only when present; otherwise
 * the manager keeps its previous arrays. ToString gives a one-line summary of the entry and spin
 * multiplier fields.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [Serializable]
    public class DailySpinData
    {
        public int now;
        public int enter_last;
        public int enter_days;
        public int enter_ok;
        public int enter_remain;

        public double spin_mul;
        public int daily_bonus;
        public int spin_bonus;
        public int vip_grade;
        public int vip_ratio;
        public int vip_bonus;
        public int buddy;
        public int buddy_bonus;

        public int paycoin;
        public long usercoin;

        /// <summary>
        /// SetJsonData does not set this.
        /// </summary>
        public double multiplier;

        public string is_valid;
        public string proto;
        public string userid;
        public string appid;
        public int ts;

        public DailySpinData(){}

        public void SetJsonData(JsonData data)
        {
            now = JsonWrapper.GetInt(data, "now");
            enter_last = JsonWrapper.GetInt(data, "enter_last");
            enter_days = JsonWrapper.GetInt(data, "enter_days");
            enter_ok = JsonWrapper.GetInt(data, "enter_ok");
            enter_remain = JsonWrapper.GetInt(data, "enter_remain");

            spin_mul = JsonWrapper.GetDouble(data, "spin_mul");
            spin_bonus = JsonWrapper.GetInt(data, "spin_bonus");
            daily_bonus = JsonWrapper.GetInt(data, "daily_bonus");
            vip_grade = JsonWrapper.GetInt(data, "vip_grade");
            vip_ratio = JsonWrapper.GetInt(data, "vip_ratio");
            vip_bonus = JsonWrapper.GetInt(data, "vip_bonus");
            buddy = JsonWrapper.GetInt(data, "buddy");
            buddy_bonus = JsonWrapper.GetInt(data, "buddy_bonus");

            paycoin = JsonWrapper.GetInt(data, "paycoin");
            usercoin = JsonWrapper.GetLong(data, "usercoin");
            // dailyspin wheel
            var jsondata = JsonWrapper.GetArray(data, "dailyspin_wheel");
            if (jsondata != null)
            {
                // A fresh array is created each time, so any reference still held to the old array
                // keeps the old values.
                CGameManager.Instance.DailySpinWheelFreeData = new int[jsondata.Count];
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    // Each element goes through its text form. int.Parse throws FormatException if
                    // that text is not a whole number, such as a decimal, and OverflowException if
                    // it is beyond int range.
                    CGameManager.Instance.DailySpinWheelFreeData[i] = int.Parse(jsondata[i].ToString());
                }
            }
            // stkie wheel
            jsondata = JsonWrapper.GetArray(data, "strikerich_wheel");
            if (jsondata != null)
            {
                CGameManager.Instance.DailySpinWheelPurchaseData = new int[jsondata.Count];
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    // Same conversion and the same exceptions as the free wheel.
                    CGameManager.Instance.DailySpinWheelPurchaseData[i] = int.Parse(jsondata[i].ToString());
                }
            }

            // datasets
            is_valid = JsonWrapper.GetString(data, "is_valid");
            proto = JsonWrapper.GetString(data, "proto");
            userid = JsonWrapper.GetString(data, "userid");
            appid = JsonWrapper.GetString(data, "appid");
            ts = JsonWrapper.GetInt(data, "ts");
        }

        public string ToString()
        {
            return string.Format("enter_days: {0} enter_ok: {1} enter_remain: {2} spin_mul: {3}",
                enter_days, enter_ok, enter_remain, spin_mul);
        }
    }
}
