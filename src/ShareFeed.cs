/*
 * Posts game achievements to the player's Facebook feed through FacebookManager. DailyBonus,
 * LevelUp and UnLock each ask FacebookManager.GetFeedLink for a link. That link is built from a
 * reward key, a kind string, the app id, a person count, the formatted coin amount, the player's
 * first name and a kind number. Each of them then posts the link to "/me/feed" via ShareOG, with
 * OnFeedCallback as the result handler. Bingo builds its link by hand from a UTM source, the coin
 * text and kind 4. The private SendOpenGraph goes through FacebookManager.ShareFeed instead, and
 * first checks login and the publish_actions permission.
 */
using UnityEngine;
using System.Collections.Generic;
using SytaTo;

namespace SytaTo
{
    public class ShareFeed
    {
        // Feed종류
       public const string FEED_KIND_DAILY_BONUS = "dailybonus";
       public const string FEED_KIND_LEVELUP = "levelup";
       public const string FEED_KIND_UNLOCK = "unlock";
       public const string FEED_KIND_BIGWIN = "bigwin";

       #region 15. Feed

       // 14. Share Callback

        public static void OnShareCallback(string postId, string message)
        {
        }

        /// <summary>
        /// Nothing is posted and callback never runs when the user is not logged in. The same holds
        /// when the permission request reports failure, or reports success while publish_actions is
        /// still not granted. Both the reported result and the permission itself must hold before
        /// the delegate shares.
        /// </summary>
        private static void SendOpenGraph(string link, string name, string caption, string desc, string picture, FacebookShareFeedCallback callback)
        {
		    if (!FacebookManager.Instance.IsLoggedIn(null))	// 로그인 체크
            {
			    return;
		    }

		    // Publish 권한등록 여부
		    if(!FacebookManager.Instance.HasPermission("publish_actions"))
		    {
			    // Publish 권한 등록/로그인
                FacebookManager.Instance.RequestPermission_Publish("publish_actions", delegate(bool res, string msg) {
                    if (res && FacebookManager.Instance.HasPermission("publish_actions"))
                    {
                        FacebookManager.Instance.ShareFeed(string.Empty, link, name, caption, desc, picture, string.Empty, callback);
                    }
				});
		    }
		    else
		    {
			    FacebookManager.Instance.ShareFeed(string.Empty, link, name, caption, desc, picture, string.Empty, callback);
		    }
        }

        /// <summary>
        /// paycoin is formatted with "#,##0", so 1234567 becomes "1,234,567" under a culture that
        /// groups with commas, and 999 stays "999". LevelUp and UnLock use the same format.
        /// </summary>
        public static void DailyBonus(int person, long paycoin, string key)
        {
            string sPaycoin = "#,##0";
            string sUser = GameUser.Instance.FirstName;
            // Unlike LevelUp and UnLock, which pass their FEED_KIND constants, this passes the
            // literal kind "dailyspin" together with kind number "1". LevelUp and UnLock use "2"
            // and "3".
            string feedLink = FacebookManager.Instance.GetFeedLink(key, "dailyspin", CGameManager.Instance.APP_ID.ToString(), person.ToString(), paycoin.ToString(sPaycoin), sUser, "1");
            string obj = "/me/feed";
            Dictionary<string, string> act = new Dictionary<string, string>();
            act.Add("link", feedLink);
            // The action dictionary carries only the link. All title, caption and picture data is
            // expected to come from the page behind that link.
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnFeedCallback);
        }

        public static void LevelUp (int person, long paycoin, string key)
        {
            string sUser = GameUser.Instance.FirstName;
            string sPaycoin = "#,##0";
            string feedLink = FacebookManager.Instance.GetFeedLink(key, FEED_KIND_LEVELUP, CGameManager.Instance.APP_ID.ToString(), person.ToString(), paycoin.ToString(sPaycoin), sUser, "2");
            string obj = "/me/feed";
            Dictionary<string, string> act = new Dictionary<string, string>();
            act.Add("link", feedLink);
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnFeedCallback);
        }

        public static void UnLock(int person, long paycoin, string key)
        {
            string sPaycoin = "#,##0";
            string sUser = GameUser.Instance.FirstName;
            string feedLink = FacebookManager.Instance.GetFeedLink(key, FEED_KIND_UNLOCK, CGameManager.Instance.APP_ID.ToString(), person.ToString(), paycoin.ToString(sPaycoin), sUser, "3");
            string obj = "/me/feed";
            Dictionary<string, string> act = new Dictionary<string, string>();
            act.Add("link", feedLink);
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnFeedCallback);
        }

        /// <summary>
        /// PromoZone과 PurchaseZone에서 Friend Achievement
        /// </summary>
        /// <param name="coin">받은 코인양(ex:1,000,000 ) </param>
        public static void Bingo(string coin)
        {
            string sUser = GameUser.Instance.FirstName;
            string feedLink = "https://social.example/game/facebook/feed.php?utm_source=" + PlatformInfo.GetUtmSource() + ("&coin=" + coin + "&kind=4");
            string obj = "/me/feed";
            Dictionary<string, string> act = new Dictionary<string, string>();
            act.Add("link", feedLink);
            FacebookManager.Instance.ShareOG(obj, act, (FacebookCallback)OnFeedCallback);
        }

        public static void OnFeedCallback(bool rv, string json)
        {
        }

        #endregion
    }
}
