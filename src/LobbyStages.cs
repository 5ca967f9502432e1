/*
 * Defines the lobby's string keys for stage and banner kinds, and the LobbyStage record that
 * describes one lobby tile. LobbyType and BannerType only hold constants. LobbyStage is built
 * either empty or through its constructor, whose optional arguments default kind to -1, level and
 * order to 0, and isupdate to false.
 */
using UnityEngine;
using LitJson;

namespace SytaTo
{
    public class LobbyType
    {
        public const string STAGE_EVENT = "event";
        public const string STAGE_NEWSLOT = "newslot";
        public const string STAGE_FEATURED = "featured";
        public const string STAGE_COMINGSOON = "coming";
        public const string STAGE_LASTPLAYED = "lastplayed";
        public const string STAGE_NORMAL_SLOT = "slot";
        public const string STAGE_MYSTERY_SLOT = "mystery";

        public const int STAGE_LANDING_COMING_KIND = 999;
    }

    public class BannerType
    {
        public const string BANNER_NONE = "NONE";
        public const string BANNER_APPPAGE = "app_page";
        public const string BANNER_SALE = "sale";
        public const string BANNER_VIP = "vip";
        public const string BANNER_BINGO = "bingo";
        public const string BANNER_MYSTERY = "mystery";
        public const string BANNER_MOBILE = "mobile";
    }

    public class LobbyStage
    {
        public int index;
        public string name;
        public string type;
        public int kind;
        public int level;
        public int order;
        public bool isupdate;
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned.
        /// </summary>
        public SlotData slot;

        public LobbyStage() { }

        public LobbyStage(int index, string name, string type, int kind = -1, int level = 0, int order = 0, bool isupdate = false)
        {
            this.index = index;
            this.name = name;
            this.type = type;
            this.kind = kind;
            this.level = level;
            this.order = order;
            this.isupdate = isupdate;
        }
    }
}
