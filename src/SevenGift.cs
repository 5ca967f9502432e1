/*
 * Represents one inbox gift. SetJsonData tags it as a GiftType.sytato gift in GiftState.INIT and
 * copies the inbox fields, category and subject. It also reads title, slot, product and remaining
 * time from an optional params object. IsChecked is a separate flag that parsing does not change.
 */
using UnityEngine;
using LitJson;

namespace SytaTo
{
    public class SevenGift
    {
        public GiftType kind;
        public GiftState state;
        public string reqid;
        public string title;
        public string fromid;
        public string name;
        public ulong coin;
        public ulong ctime;
        public string PictureUrl;
        public string message;

        private bool _checked;

        public int inboxid;
        public int pay;
        public string due;
        public string content;
        public int remain;

        public string cat;
        public string sub;

        public int slotid;
        public string productid;

        // mystery
        public long mystery_remain;
        public int row;

        public const string CATEGORY_FREECOIN = "freecoin";
        public const string CATEGORY_PAYMENT = "payment";
        public const string CATEGORY_MYSTERY = "mystery";
        
        public const string SUBJECT_PURCHAESED = "purchased";
        public const string SUBJECT_MERGE = "merge";
        public const string SUBJECT_CLICKER = "clicker";
        public const string SUBJECT_WHEEL = "wheel";
        public const string SUBJECT_TTL = "ttl";
        public const string SUBJECT_MOBILEPUSH = "mobilepush";
        public const string SUBJECT_ADMIN = "admin";
        public const string SUBJECT_APPPAGE = "apppage";
        public const string SUBJECT_WELCOME = "welcome";

        public bool IsChecked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        public void SetJsonData(JsonData json)
        {
           // Reset on every parse, so reparsing an existing gift returns it to INIT.
           kind = GiftType.sytato;
           state = GiftState.INIT;

           inboxid = JsonWrapper.GetInt(json, "inboxid");
           pay = JsonWrapper.GetInt(json, "pay");
           due = JsonWrapper.GetString(json, "due");
           content = JsonWrapper.GetString(json, "content");
           remain = JsonWrapper.GetInt(json, "remain");


           cat = JsonWrapper.GetString(json, "cat");
           sub = JsonWrapper.GetString(json, "sub");
           var paramJson = JsonWrapper.GetObject(json, "params");
            // Without params, title, slotid, productid and mystery_remain keep their previous
            // values.
            if(paramJson != null)
            {
                title = JsonWrapper.GetString(paramJson, "title");
                // slotid comes from completed_slotid. mystery_remain comes from params.remain,
                // separate from the top-level remain read above as an int.
                slotid = JsonWrapper.GetInt(paramJson, "completed_slotid");
                productid = JsonWrapper.GetString(paramJson, "productid");
                mystery_remain = JsonWrapper.GetLong(paramJson, "remain");
            }
        }
    }
}
