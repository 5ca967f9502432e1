/*
 * Plain data holders for Facebook gifts and payment results. They have no logic; all fields are
 * public and set from outside these classes.
 */
using UnityEngine;
using LitJson;

namespace SytaTo
{
    public class FBGift
    {
        public string data;
        public string id;
        public string created_time;
        public string message;
        public string name;
        public string fromId;
    }

    // http://developers.facebook.com/docs/payments/reference
    public class FBPaySuccess
    {
        public string callback_id;
        public FBPayResponse response;
    }
    public class FBPayResponse
    {
        public long payment_id;        
        /// <summary>
        /// amount and quantity are kept as strings, not numbers.
        /// </summary>
        public string amount;
        public string currency;
        public string quantity;
        public string status;
        public string signed_request;
    }

    // http://developers.facebook.com/docs/payments/reference
    public class FBPayFailBody
    {
    }

    public class FBPayFail
    {
        public int code;                    
    }
}
