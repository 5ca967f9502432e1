/*
 * Models mystery slot content: mission progress entries, prizes and the slot itself.
 * LobbyMysterySlot.SetJsonData reads the response code and message and rebuilds the mission list
 * from the body array. It does not touch the trigger fields, the status flags or prizelist.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    public class LobbyMysteryMissionInfo
    {
        public string title;
        public int goal;
        public int progress;
    }

    public class LobbyMysteryPrize
    {
        public int slotid;
        public string type;
        public int remain;

        public string productid;

        public string reward_key;
        public string issue_target;

        public const string INBOX = "INBOX";
        public const string INSTANT = "INSTANT";
    }

    public class LobbyMysterySlot
    {
        public int slotid;
        public string trigger_type;
        public int trigger_value;
        public bool isavailable;
        public bool isprizewait;
        public bool iscompleted;

        public string code;
        public string message;

        /// <summary>
        /// SetJsonData does not fill this.
        /// </summary>
        public List<LobbyMysteryPrize> prizelist = new List<LobbyMysteryPrize>();
        public List<LobbyMysteryMissionInfo> mission = new List<LobbyMysteryMissionInfo>();

        public void SetJsonData(JsonData json)
        {            
            // body has many mission info
            code = JsonWrapper.GetString(json, "code");
            message = JsonWrapper.GetString(json, "message");
            var jsondata = JsonWrapper.GetArray(json, "body");
            if (jsondata != null)
            {
                // Cleared only when body is an array, so a response without it keeps the earlier
                // missions.
                mission.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    var value = jsondata[i];
                    // Null entries are skipped rather than added, so mission can hold fewer items
                    // than the array.
                    if (value != null)
                    {
                        LobbyMysteryMissionInfo info = new LobbyMysteryMissionInfo();
                        info.title = JsonWrapper.GetString(value, "title");
                        info.goal = JsonWrapper.GetInt(value, "goal");
                        info.progress = JsonWrapper.GetInt(value, "progress");

                        mission.Add(info);
                    }
                }
            }
        }
    }    
}
