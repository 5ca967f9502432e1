/*
 * Holds the bingo event's state and refreshes it from three kinds of server JSON. SetJsonData
 * parses the full event response: first EventBaseData reads the shared config, then this class
 * reads the bingo progress, the board and five stage prizes. SetProgressData applies a lighter
 * status update, and SetGamePlayData applies the result of one play. All three write into the same
 * fields, so whichever ran last decides what the board, ball and draw counters hold. The stage
 * prize getters read prizelist, and only SetJsonData fills it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace SytaTo
{
    [System.Serializable]
    public class BingoGameData : EventBaseData
    {
        private const string LOG_TAG = "BINGO";
        public const int MAX_BALL = 15;
        /// <summary>
        /// SetJsonData and SetProgressData compare the response code against this value, and a
        /// match turns isEnable off.
        /// </summary>
        public const string ALL_STAGE_CLEARD = "0x900000";
        public const string NO_LEFT_DRAWS = "0x300031";

        #region Json Data

        public string playdt;
        public int stage;
        public int stage_maxnum;
        public int vipclass;
        public int userlevel;
        /// <summary>
        /// SetJsonData and SetGamePlayData fill this in JSON order. Each call replaces the whole
        /// list, but only when the array is present.
        /// </summary>
        public List<int> matrix = new List<int>();
        public List<int> numbers = new List<int>();
        public int newballs;
        public int leftdraws;
        public double progress;
        public int balls;
        public int balls_index;
        public int lastball;
        public int matches;
        public int payline;
        public int payindex;
        public int reward;

        #endregion

        #region Local Data

        public string code;
        public int configid;
        public bool hasMatrix;       
        /// <summary>
        /// Maps a board position to a match count. SetGamePlayData rebuilds it from the prize's
        /// matchflow array.
        /// </summary>
        public Dictionary<int, int> matchflow = new Dictionary<int, int>();
        /// <summary>
        /// Holds exactly five entries after SetJsonData, where index i is the prize for stage i+1.
        /// </summary>
        public List<int> prizelist = new List<int>();

        public int laststage = -1;
        public bool isEnable;
        public double finalguage;
        public bool addedNewDraw;    // attr, reaosn to refresh Count down 현재 한번 이상 charge하면 false로 변경되서 animation이 두번 이상 처리 안됨.        
        public bool isFirstRun;      // attr, reason update timer every start
        public bool isStageStart; // attr, less than isFirstRun.

        #endregion


        public BingoGameData() : base() { }

        public override void SetJsonData(JsonData json)
        {
            // Runs first so that the common config fields, such as event id, dates and level
            // limits, are set before the bingo-specific ones.
            base.SetJsonData(json);

            code = JsonWrapper.GetString(json, "code");
            // This only disables. Any other code leaves isEnable as it was, because this method
            // never sets it to true.
            if (code == ALL_STAGE_CLEARD)
            {
                isEnable = false;
            }

            var body = JsonWrapper.GetObject(json, "body");
            // This local holds the progress JSON object and shadows the progress field, which is
            // why the double is later written through this.progress.
            var progress = JsonWrapper.GetObject(body, "progress");
            configid = JsonWrapper.GetInt(progress, "configid");
            playdt = JsonWrapper.GetString(progress, "playdt");
            stage = JsonWrapper.GetInt(progress, "stage");
            stage_maxnum = JsonWrapper.GetInt(progress, "stage_maxnum");
            vipclass = JsonWrapper.GetInt(progress, "vipclass");
            userlevel = JsonWrapper.GetInt(progress, "userlevel");

            var jsondata = JsonWrapper.GetArray(progress, "matrix");
            if (jsondata != null)
            {
                // The list is cleared only when the array exists, so a response without matrix
                // keeps the previous board.
                matrix.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    matrix.Add((int)jsondata[i]);
                } 
            }
            jsondata = JsonWrapper.GetArray(progress, "numbers");
            if (jsondata != null)
            {
                numbers.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    numbers.Add((int)jsondata[i]);
                }
            }

            newballs = JsonWrapper.GetInt(progress, "newballs");
            leftdraws = JsonWrapper.GetInt(progress, "leftdraws");
            this.progress = JsonWrapper.GetDouble(progress, "progress");
            balls = JsonWrapper.GetInt(progress, "balls");
            balls_index = JsonWrapper.GetInt(progress, "balls_index");

            // Prizes are read for stage keys "1" to "5"; a second parse replaces the first.
            var prizeObject = JsonWrapper.GetObject(body, "prizelist");
            prizelist.Clear();
            for(var i = 1; i <= 5; ++i) // 1, 2, 3....
            {
                // Produces the keys "1" through "5". Adding them in order keeps stage i's prize at
                // index i-1, which the prize getters rely on.
                var stageString = string.Format("{0}", i);
                var prize = JsonWrapper.GetInt(prizeObject, stageString);
                prizelist.Add(prize);
            }
        }

        /// <summary>
        /// Works the same as GetStagePrize, but for the current stage. Stage 3 reads prizelist[2].
        /// Stage 0 gives index -1, and stage 6 gives index 5, past the five entries; both return 0.
        /// </summary>
        public int GetCurrentStagePrize()
        {
            var index = stage - 1;
            if (index >= 0 && prizelist.Count > index)
            {
                return prizelist[index];
            }
            return 0;
        }

        /// <summary>
        /// The parameter shadows the stage field, so this looks up the given stage rather than the
        /// current one. Out-of-range stages return 0.
        /// </summary>
        public int GetStagePrize(int stage)
        {
            var index = stage - 1;
            if(index >= 0 && prizelist.Count > index)
            {
                return prizelist[index];
            }
            return 0;
        }

        /// <summary>
        /// With status "on", the event is enabled unless the code says all stages are cleared, and
        /// then stage, progress, draws, balls and the final gauge are copied. With "off", the event
        /// is only disabled. Any other status changes nothing.
        /// </summary>
        public void SetProgressData(JsonData json)
        {
            var status = JsonWrapper.GetString(json, "status");
            if(status == "on")
            {
                isEnable = true;
                // This local shadows the code field, so the field keeps the value from the last
                // SetJsonData.
                var code = JsonWrapper.GetString(json, "code");
                if (code == ALL_STAGE_CLEARD)
                {
                    isEnable = false;
                }
                var message = JsonWrapper.GetString(json, "message");

                var body = JsonWrapper.GetObject(json, "progress");
                this.stage = JsonWrapper.GetInt(body, "stage");
                this.progress = JsonWrapper.GetDouble(body, "progress");

                var leftDraws = JsonWrapper.GetInt(body, "leftdraws");
                // This must run before leftdraws is overwritten below, or diff would always be 0.
                // Example: stored 3 and received 5 gives diff 2 and sets addedNewDraw; receiving 3
                // or 2 clears it.
                var diff = (leftDraws - leftdraws);
                if ( diff > 0)
                {
                    addedNewDraw = true;
                }
                else
                {
                    addedNewDraw = false;
                }
                this.leftdraws = leftDraws;
                this.balls = JsonWrapper.GetInt(body, "balls");

                this.finalguage = JsonWrapper.GetDouble(body, "finalguage");
            }
            else if(status == "off")
            {
                isEnable = false;
            }
        }

        // refresh data by game play
        public void SetGamePlayData(JsonData json)
        {
            var prize = JsonWrapper.GetObject(json, "prize");
            matches = JsonWrapper.GetInt(prize, "matches");
            var jsondata = JsonWrapper.GetArray(prize, "paylines");
            if (jsondata != null && jsondata.Count > 0)
            {
                // Only the first payline is kept.
                payline = (int)jsondata[0];
            }
            payindex = JsonWrapper.GetInt(prize, "payindex");
            reward = JsonWrapper.GetInt(prize, "reward");

            // thisturn carries the board after this play. It replaces the counters and, when those
            // arrays are present, the matrix and numbers lists.
            var thisTurn = JsonWrapper.GetObject(prize, "thisturn");
            lastball = JsonWrapper.GetInt(thisTurn, "lastball");
            newballs = JsonWrapper.GetInt(thisTurn, "newballs");
            balls = JsonWrapper.GetInt(thisTurn, "balls");
            leftdraws = JsonWrapper.GetInt(thisTurn, "leftdraws");

            jsondata = JsonWrapper.GetArray(thisTurn, "matrix");
            if (jsondata != null)
            {
                matrix.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    matrix.Add((int)jsondata[i]);
                }
            }
            jsondata = JsonWrapper.GetArray(thisTurn, "numbers");
            if (jsondata != null)
            {
                numbers.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    numbers.Add((int)jsondata[i]);
                }
            }

            jsondata = JsonWrapper.GetArray(prize, "matchflow");
            if (jsondata != null)
            {
                // Rebuilt from scratch on each play, but only when the array exists.
                matchflow.Clear();
                for (var i = 0; i < jsondata.Count; ++i)
                {
                    // Each entry is itself an array. The first element becomes the key if it is an
                    // int, and every later element overwrites val, so the last one wins. Examples:
                    // [12, 3] maps 12 to 3; [12, 1, 4] maps 12 to 4; an empty array maps -1 to 0.
                    var value = jsondata[i];
                    // key: set matrix pos which match number
                    // value: match number count
                    int key = -1;
                    int val = 0;
                    for (var j = 0; j < value.Count; ++j)
                    {
                        if ( j == 0)
                        {
                            if ( value[j].IsInt)
                            {
                                key = (int)value[j];
                            }
                        }
                        else
                        {
                            val = (int)value[j];
                        }
                    }
                    // Dictionary.Add throws ArgumentException when a key repeats, including two
                    // entries that both fall back to -1.
                    matchflow.Add(key, val);
                }
            }
        }
    }
}
