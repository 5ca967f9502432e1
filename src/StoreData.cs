/*
 * productInfo describes one store product and can be filled either by SetJsonData or by LitJson's
 * field-name mapping. StoreData collects products through addPayouts into a private list and hands
 * that same list back.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo
{
	[System.Serializable]
	public class productInfo
	{
		public string productid;
		public double amount;
		public int vip;
		public long coin;
		public string category;
		public int paylate; // Bonus Pay Late min
		public double origin_amount;
		public long origin_coin;
		public long morecoin;
		public double morepct;
		public long level;
		public bool sale;
		public bool fb;
		public int index;

		public productInfo()
		{
			this.productid 		= "0";
			this.amount 		= 0;
			this.vip 			= 0;
			this.coin 			= 0;
			this.category		= string.Empty;
			this.origin_amount 	= 0;
			this.origin_coin 	= 0;
			this.sale 			= false;
			this.fb 			= false;
			this.index			= 0;
		}

		/// <summary>
		/// category is left null here, while the parameterless constructor sets it to string.Empty;
		/// the origin and calc fields stay at zero.
		/// </summary>
		public productInfo(string pid, double price, int vip, long coin, bool sale, bool fb)
		{
			this.productid = pid;
			this.amount = price;
			this.vip = vip;
			this.coin = coin;
			this.sale = sale;
			this.fb = fb;
		}

		public void SetJsonData(JsonData json)
		{
			this.productid = JsonWrapper.GetString(json, "productid");
			this.amount = JsonWrapper.GetDouble(json, "amount");
			this.vip = JsonWrapper.GetInt(json, "vip");
			this.coin = JsonWrapper.GetLong(json, "coin");
			this.category = JsonWrapper.GetString(json, "category");
			this.paylate = JsonWrapper.GetInt(json, "pay_late");
			JsonData origindata = JsonWrapper.GetObject(json, "origin");
			if(origindata != null)
			{
				this.origin_amount = JsonWrapper.GetDouble(origindata, "amount");
				this.origin_coin = JsonWrapper.GetLong(origindata, "coin");
			}

			// Read after origin, so when both objects are present, calc's "origin" value
			// overwrites origin_coin.
			JsonData calc = JsonWrapper.GetObject(json, "calc");
			if (calc != null)
			{
				this.origin_coin = JsonWrapper.GetLong(calc, "origin");
				this.morecoin = JsonWrapper.GetLong(calc, "more");
				this.morepct = JsonWrapper.GetDouble(calc, "morepct");
				this.level = JsonWrapper.GetLong(calc, "level");
			}
		}
	}

	[System.Serializable]
	public class StoreData
	{
		public string is_valid;
    	public string proto;
    	public string userid;
    	public string appid;
    	public int ts;
	    
	    private List<productInfo> payouts = new List<productInfo>();

        public StoreData()
        {
        }

		public void addPayouts(JsonData data)
		{
			// Round-trips the JSON through text so that JsonMapper fills public fields by matching
			// key names. Values are therefore taken only from keys named exactly like
			// productInfo's fields, such as "paylate" rather than the "pay_late" key that
			// SetJsonData reads.
			productInfo productdata = JsonMapper.ToObject<productInfo>(data.ToJson());
			payouts.Add(productdata);
		}

		/// <summary>
		/// Returns the internal list itself, so any change a caller makes to it changes this
		/// StoreData.
		/// </summary>
		public List<productInfo> getPayouts()
		{
			return payouts;
		}
	}

}
