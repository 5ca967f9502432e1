/*
 * Two small holders for lobby content. SlotOpenToAll parses an activation flag and an optional
 * begin and expire period. LobbyEvent carries an index, a link and an action, set by its
 * constructor.
 */
using UnityEngine;
using LitJson;

namespace SytaTo
{
    public class SlotOpenToAll
    {
        public string paused;
        public bool isStart;
        public string start;
        public long stime;
        public string expire;
        public long etime;

        public SlotOpenToAll() { }

        public void SetJsonData(JsonData json)
        {
            // The paused field stores the activated value. Only "Y" sets isStart here, whereas in
            // EventBaseData "N" does. Null or any other text leaves isStart false.
            paused = JsonWrapper.GetString(json, "activated");
            if (paused == "Y")
            {
                isStart = true;
            }
            else
            {
                isStart = false;
            }
            var period = JsonWrapper.GetObject(json, "period");
            // Without a period, the previous start and expire values stay.
            if(period != null)
            {
                var jsondata = JsonWrapper.GetObject(period, "begin");
                start = JsonWrapper.GetString(jsondata, "formatted");
                stime = JsonWrapper.GetLong(jsondata, "timestamp");

                jsondata = JsonWrapper.GetObject(period, "expire");
                expire = JsonWrapper.GetString(jsondata, "formatted");
                etime = JsonWrapper.GetLong(jsondata, "timestamp");
            }
        }
    }

    public class LobbyEvent
    {
        public int index;
        public string name;
        public string url;
        public string action;

        public LobbyEvent() { }

        public LobbyEvent(int index, string url, string action)
        {
            this.index = index;
            this.url = url;
            this.action = action;
        }
    }
}
