/*
 * Parses a payment-verification reply into plain fields and, in the same pass, pushes offer, deal,
 * VIP and vault state from that reply into shared game singletons. CPaymentCheck builds a new
 * instance for each server reply and calls SetJsonData once. The copied fields then decide which
 * result popup is shown.
 */
using LitJson;
using UnityEngine;

namespace SytaTo
{

    [System.Serializable]
    public class CPayment
    {
		public string productid;	
		public string coupon;
		public int test;
		public string payid;
		public int paytime;
		public long paycoin;
		public long usercoin;
		public string retcode;
		public string is_valid;
		public string proto;
		public string userid;
		public string appid;
		public int ts;
        public string tid;

        public VipData vip;

        public CPayment() {

        }

        /// <summary>
        /// Fills every field from the JSON and also overwrites GameUser offer and deal flags, so
        /// calling it is never a pure parse.
        /// </summary>
        public void SetJsonData(JsonData json) {
			productid = JsonWrapper.GetString (json, "productid");
			coupon = JsonWrapper.GetString (json, "coupon");
			test = JsonWrapper.GetInt (json, "test");
			payid = JsonWrapper.GetString (json, "payid");
			paytime = JsonWrapper.GetInt (json, "paytime");
			paycoin = JsonWrapper.GetLong (json, "paycoin");
			usercoin = JsonWrapper.GetLong (json, "usercoin");
			retcode = JsonWrapper.GetString (json, "retcode");
			is_valid = JsonWrapper.GetString (json, "is_valid");
			proto = JsonWrapper.GetString (json, "proto");
			userid = JsonWrapper.GetString (json, "userid");
			appid = JsonWrapper.GetString (json, "appid");
			ts = JsonWrapper.GetInt (json, "ts");

			JsonData startpack_json = JsonWrapper.GetObject (json, "starterpack");
			int enabled = JsonWrapper.GetInt (startpack_json, "enabled");
			// Only an enabled value of exactly 1 marks the starter pack as available; any other
			// value clears the flag.
			if (enabled == 1) {
                GameUser.Instance.IsFirstPurchase = true;
			} else {
                GameUser.Instance.IsFirstPurchase = false;
			}

			JsonData welcomeoffer_json = JsonWrapper.GetObject (json, "welcomeoffer");
			int w_enabled = JsonWrapper.GetInt (welcomeoffer_json, "enabled");
			if (w_enabled == 1) {
                GameUser.Instance.IsWelcomeOffer = true;
                // Both this and the mystery deal below write DealReamin. When both are present,
                // the mystery deal's remain wins because it is written later.
                GameUser.Instance.DealReamin = JsonWrapper.GetLong(welcomeoffer_json, "remain");
			} else {
                GameUser.Instance.IsWelcomeOffer = false;
			}

			JsonData deal_json = JsonWrapper.GetObject (json, "mysterydeal");
			// IsDeal is set only when mysterydeal and its params object both exist; if either is
			// missing, the flag is cleared.
			if (deal_json != null) {
				JsonData params_json = JsonWrapper.GetObject (deal_json, "params");
				if(params_json != null) {
                    GameUser.Instance.DealReamin = JsonWrapper.GetLong(deal_json, "remain");
                    GameUser.Instance.DealProductId = JsonWrapper.GetString(params_json, "productid");
                    GameUser.Instance.DealSlotid = JsonWrapper.GetInt (params_json, "completed_slotid");
                    GameUser.Instance.IsDeal = true;
				} else {
                    GameUser.Instance.IsDeal = false;
				}
			} else {
                GameUser.Instance.IsDeal = false;
			}

            // Set on every parse, whether or not any offer actually changed.
            GameUser.Instance.IsChangedPurchased = true;

			// VIP
			JsonData vip_json = JsonWrapper.GetObject(json, "vip");
			// vip stays null when the reply has no vip object, and CPaymentCheck relies on that
			// null to skip the grade comparison.
			if(vip_json != null) {
                vip = new VipData();
                vip.SetJsonData(vip_json);
			}
            	
            JsonData vault_json = JsonWrapper.GetObject(json, "vault");
            if(vault_json != null) {
                CGameManager.Instance.VaultData.SetJsonData_Payment(vault_json);
            }
        }
    }
}
