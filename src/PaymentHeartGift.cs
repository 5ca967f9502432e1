/*
 * Parses a heart gift payment response into the paid coin amount, the user's coin total and the
 * common request fields, all read from the top level of the JSON.
 */
using LitJson;

namespace SytaTo
{
    public class PaymentHeartGift
    {
        public long paycoin;
        public long usercoin;

        public string is_valid;
        public string proto;
        public string userid;
        public int ts;

        public PaymentHeartGift() { }

        public void SetJsonData(JsonData json)
        {
            paycoin = JsonWrapper.GetLong(json, "paycoin");
            usercoin = JsonWrapper.GetLong(json, "usercoin");

            is_valid = JsonWrapper.GetString(json, "is_valid");
            proto = JsonWrapper.GetString(json, "proto");
            userid = JsonWrapper.GetString(json, "userid");
            ts = JsonWrapper.GetInt(json, "ts");        
        }
    }
}
