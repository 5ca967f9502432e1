/*
 * Publishes Facebook Open Graph actions for slot events and throttles repeat shares. SendOpenGraph
 * dispatches a kind label to Jackpot, BigWin, BonusGame or PlaySlot. It does so at once when
 * publish_actions is already granted, or after a successful permission request. Each of those
 * methods builds an object URL under CGameManager's APP_URL and stores it in an action dictionary
 * under the object key the action expects. It then marks the action explicitly shared and hands it
 * to FacebookManager.ShareOG with OnShareCallback. checkSnedTimeGap is a separate gate that
 * remembers the last send time per object type and slot in PlayerPrefs; SendOpenGraph does not
 * consult it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SytaTo
{
    public class ShareOG
    {
        // OG종류
        public const string OG_KIND_BIGWIN = "Big Win";
        public const string OG_KIND_MEGAWIN = "Mega Win";
        public const string OG_KIND_GREATWIN = "Great Win";
        public const string OG_KIND_BONUSGAME = "Free Spin";
        public const string OG_KIND_FIVEOFKIND = "Five Of A Kind";
        public const string OG_KIND_JACKPOT = "Jackpot";
        public const string OG_KIND_PLAYNOW = "Play Now";

        // 오픈그래프 object 종류
        public const string OG_OBJECT_BIGWIN = "big_win";
        public const string OG_OBJECT_MEGAWIN = "mega_win";
        public const string OG_OBJECT_GREATWIN = "great_win";
        public const string OG_OBJECT_FIVEOFKIND = "five_of_a_kind";
        public const string OG_OBJECT_JACKPOT = "jackpot";
        public const string OG_OBJECT_PLAYNOW = "game";
        public const string OG_OBJECT_BONUSGAME = "bonus_game";

        // 오픈그래프 action 종류
        public const string OG_ACTION_JACKPOT = "grab";
        public const string OG_ACTION_BIGWIN = "grab";
        public const string OG_ACTION_FIVEOFKIND = "five_of_a_kind";
        public const string OG_ACTION_PLAYNOW = "play";
        public const string OG_ACTION_BONUSGAME = "bonus_game";

        #region 14. Open Graph

        // 14. Share Callback
        public static void OnShareCallback(bool rv, string json)
        {
        }

        // kind : "JACKPOT, BONUSGAME, PLAYNOW... "
        public static void SendOpenGraph(string kind, int slotkind, ulong pay = 0, int type = -1, int person = 5, long coin = 3000, string key = "")
        {
            // Publish 권한이 있으면 공유기능 작동.
            if (FacebookManager.Instance.HasPermission("publish_actions"))
            {
                if (kind == OG_KIND_JACKPOT)        // 잭팟
                {
                    Jackpot(slotkind, pay, type, person, coin, key);
                }
                else if (kind == OG_KIND_BIGWIN)    // 빅윈
                {
                    BigWin(slotkind, pay, type, person, coin, key);
                }
                else if (kind == OG_KIND_BONUSGAME)    // 보너스게임
                {
                    BonusGame(slotkind, pay);
                }
                else if (kind == OG_KIND_PLAYNOW)   // 게임플레이
                {
                    PlaySlot(slotkind);
                }
            }
            else
            {
                // Publish 권한 요청.
                FacebookManager.Instance.RequestPermission_Publish("publish_actions", delegate (bool res, string msg) {
                    if (res && FacebookManager.Instance.HasPermission("publish_actions"))
                    {	// Publish, 로그인 성공,
                        if (kind == OG_KIND_JACKPOT)        // 잭팟
                        {
                            Jackpot(slotkind, pay, type, person,coin,key);
                        }
                        else if (kind == OG_KIND_BIGWIN)    // 빅윈
                        {
                            BigWin(slotkind, pay, type, person, coin, key);
                        }
                        else if (kind == OG_KIND_BONUSGAME)
                        {
                            BonusGame(slotkind, pay);
                        }
                        else if (kind == OG_KIND_PLAYNOW)   // 게임플레이
                        {
                            PlaySlot(slotkind);
                        }
                    }
                });
            }
        }

        // 같은 그룹의 쿠키 시간을 체크한다. 공유 테스트하고 싶으면 pref를 지우면 됨. 
        public static bool checkSnedTimeGap(int slotkind, string OGobject, int hours = 1)
        {
            bool sendflag = true;
            string key = OGobject + slotkind.ToString();
            if (!PlayerPrefs.HasKey(key))
            {
                sendflag = true;
                PlayerPrefs.SetString(key, DateTime.Now.Ticks.ToString());
                PlayerPrefs.Save();
            }
            else
            {
                // The stamp is stored as DateTime ticks in a string. Convert.ToInt64 throws if the
                // stored value is not a number. A clock set backwards yields a negative gap, which
                // reads as too soon.
                long prevTime = Convert.ToInt64(PlayerPrefs.GetString(key));
                long currentTime = DateTime.Now.Ticks;
                long gapTick = currentTime - prevTime;
                TimeSpan gap = new TimeSpan(gapTick);
                // The comparison is strictly greater, so a gap of exactly hours hours still blocks
                // the send.
                if (gap.TotalHours > hours)      // 하나당 1시간 시간차로 제한
                {
                    sendflag = true;
                    PlayerPrefs.SetString(key, DateTime.Now.Ticks.ToString());
                    PlayerPrefs.Save();
                }
                else
                {
                    sendflag = false;
                }
            }
            return sendflag;
        }

        /// <summary>
        /// 플레이 슬롯 OpenGraph
        /// </summary>
        /// <param name="slotkind">Slot kind.</param>
        public static void PlaySlot(int slotkind)
        {
            string name = GameUser.Instance.Name;
            // Action path under the sytatovegas namespace; the object key "game" must match the
            // object type that action expects.
            string obj = "/me/sytatovegas:play";
            string game = CGameManager.Instance.APP_URL + "/opengraph/play_slot.php?&kind=" + slotkind;
            Dictionary<string, string> act = new Dictionary<string, string>();
            // The URL is keyed as "game" because that is the object the play action takes. The
            // query begins "?&kind=", so slot 12 gives "play_slot.php?&kind=12".
            act[OG_OBJECT_PLAYNOW] = game;
            act["fb:explicitly_shared"] = "true";
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnShareCallback);
        }
        /// <summary>
        /// 빅윈 OpenGraph
        /// </summary>
        /// <param name="slotkind">Slot kind.</param>
        private static void BigWin(int slotkind, ulong pay, int type,int person, long coin, string key)
        {
            string name = GameUser.Instance.FirstName;
            string obj = "/me/sytatovegas:grab";
            string game = string.Empty;
            Dictionary<string, string> act = new Dictionary<string, string>();
            // type 1 selects the big-win page and object key, 2 selects mega-win, and any other
            // value, including the default -1, selects great-win. All three carry the same prize
            // and reward parameters and post under the same grab action.
            if (type == 1)
            {
                // Numbers are concatenated with default formatting, so pay 250000, person 5 and
                // coin 3000 give "prize=250000&reward_num=5&reward_val=3000". key is appended as
                // passed.
                game = CGameManager.Instance.APP_URL +"/opengraph/big_win.php?kind=" + slotkind + "&prize=" + pay + "&reward_num=" + person + "&reward_val=" + coin + "&reward_key=" + key;
                act[OG_OBJECT_BIGWIN] = game;
            }
            else if (type == 2)
            {
                game = CGameManager.Instance.APP_URL +"/opengraph/mega_win.php?kind=" + slotkind + "&prize=" + pay + "&reward_num=" + person + "&reward_val=" + coin + "&reward_key=" + key;
                act[OG_OBJECT_MEGAWIN] = game;
            }
            else
            {
                game = CGameManager.Instance.APP_URL +"/opengraph/great_win.php?kind=" + slotkind + "&prize=" + pay + "&reward_num=" + person + "&reward_val=" + coin + "&reward_key=" + key;
                act[OG_OBJECT_GREATWIN] = game;
            }
            act["fb:explicitly_shared"] = "true";
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnShareCallback);
        }
        /// <summary>
        /// Jackpot OpenGraph
        /// </summary>
        /// <param name="slotkind">Slot kind.</param>
        private static void Jackpot(int slotkind, ulong pay, int type, int person, long coin, string key)
        {
            string name = GameUser.Instance.Name;
            string obj = "/me/sytatovegas:grab";
            // Jackpot ignores type and always uses the jackpot page and object key, with the same
            // parameters as BigWin.
            string game = CGameManager.Instance.APP_URL + "/opengraph/jackpot.php?kind="+slotkind + "&prize=" + pay + "&reward_num=" + person + "&reward_val=" + coin + "&reward_key=" + key;
            Dictionary<string, string> act = new Dictionary<string, string>();
            act[OG_OBJECT_JACKPOT] = game;
            act["fb:explicitly_shared"] = "true";
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnShareCallback);
        }

        /// <summary>
        /// 보너스게임 OpenGraph
        /// </summary>
        /// <param name="slotkind">Slot kind.</param>
        /// <param name="pay">Slot pay.</param>
        private static void BonusGame(int slotkind, float pay)
        {
            // og:object의 id는 항상 6자리가 되도록  10000 + 게임번호
            int gameNum = 10000 + slotkind;
            // Slot 7 gives the id "10007". The raw slotkind is sent again as data.
            string id = gameNum.ToString();
            string name = GameUser.Instance.Name;
            // This action uses the nrcproject namespace, unlike the sytatovegas actions above.
            string obj = "/me/nrcproject:bonus_game";
            // pay arrives as a float, converted implicitly from SendOpenGraph's ulong, and is
            // appended using float formatting.
            string game = CGameManager.Instance.APP_URL + "/opengraph/bonus_game.php?id=" + id + "&coin=" + pay + "&data=" + slotkind;
            Dictionary<string, string> act = new Dictionary<string, string>();
            act[OG_OBJECT_BONUSGAME] = game;
            act["fb:explicitly_shared"] = "true";
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnShareCallback);
        }
        #endregion
    }
}
