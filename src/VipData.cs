/*
 * Provides VIP lookups and VIP data holders. Two static tables map grade steps to a numeric value
 * and a display name. Serializable holders are filled from LitJson data through JsonWrapper: a
 * grade list built entry by entry, the user's VIP status, and a claim result. Each holder's
 * SetJsonData copies the named JSON keys into same-named fields.
 */
namespace SytaTo
{
	using System;
	using System.Collections.Generic;

	using LitJson;

	/// <summary>
	/// String constants naming coupon kinds, with NONE for the case where there is no coupon.
	/// </summary>
	public class VipCoupon
	{
		public const string VIP	= "vip";
		public const string PLUS	= "plus";

		public const string NONE	= "none";
	}

	public class VipGradeTable
	{
		/// <summary>
		/// Maps grade steps of 10, from 10 to 110, to rising values; for example, grade 50 gives
		/// 2500. Any other grade, such as 48 or 0, gives 0, the same result as grade 10.
		/// </summary>
		public static float GetVipGrade( int grade )
		{
			float vipUpValue = 0;

			if( grade == 10 )
				vipUpValue = 0;
			else if( grade == 20 )
				vipUpValue = 50;
			else if( grade == 30 )
				vipUpValue = 200;
			else if( grade == 40 )
				vipUpValue = 600;
			else if( grade == 50 )
				vipUpValue = 2500;
			else if( grade == 60 )
				vipUpValue = 5000;
			else if( grade == 70 )
				vipUpValue = 10000;
			else if( grade == 80 )
				vipUpValue = 25000;
			else if( grade == 90 )
				vipUpValue = 50000;
			else if( grade == 100 )
				vipUpValue = 100000;
			else if( grade == 110 )
				vipUpValue = 200000;

			return vipUpValue;
		}

		/// <summary>
		/// Uses the same steps as GetVipGrade, but an unmatched grade returns string.Empty. Unlike
		/// the value table, this separates an unknown grade from grade 10.
		/// </summary>
		public static string GetVipGradeName( int grade )
		{
			string vipName = string.Empty;

			if( grade == 10 )
				vipName = "BRONZE";
			else if( grade == 20 )
				vipName = "SILVER";
			else if( grade == 30 )
				vipName = "GOLD";
			else if( grade == 40 )
				vipName = "PLATINUM";
			else if( grade == 50 )
				vipName = "SAPPHIRE";
			else if( grade == 60 )
				vipName = "RUBY";
			else if( grade == 70 )
				vipName = "EMERALD";
			else if( grade == 80 )
				vipName = "DIAMOND";
			else if( grade == 90 )
				vipName = "BLACK DIAMOND";
			else if( grade == 100 )
				vipName = "BLUE DIAMOND";
			else if( grade == 110 )
				vipName = "RED DIAMOND";

			return vipName;
		}
	}

	[Serializable]
	public class VipInfoData
	{
		public string name;			//" : "name",
		public int grade;			//" : 13,
		public int point;			//" : 74,
		public int bonus;			//" : 74,
		public int c_plus_rate;		//" : 0,
		public int time_bonus;		//" : 2,
		public int gift_limit;		//" : 500,
		public int daily_bonus;		//" : 250000,
		public int invite_limit;	//" : 500
	
	public VipInfoData()
		{
		}

		/// <summary>
		/// Copies nine JSON keys, one per field, each read from the property of the same name.
		/// </summary>
		public void SetJsonData( JsonData data )
		{
			this.name = JsonWrapper.GetString( data, "name" );
			this.grade = JsonWrapper.GetInt( data, "grade" );
			this.point = JsonWrapper.GetInt( data, "point" );
			this.bonus = JsonWrapper.GetInt( data, "bonus" );
			this.c_plus_rate = JsonWrapper.GetInt( data, "c_plus_rate" );
			this.time_bonus = JsonWrapper.GetInt( data, "time_bonus" );
			this.gift_limit = JsonWrapper.GetInt( data, "gift_limit" );
			this.daily_bonus = JsonWrapper.GetInt( data, "daily_bonus" );
			this.invite_limit = JsonWrapper.GetInt( data, "invite_limit" );
		}
	}

	[Serializable]
	public class VipGradeData
	{
		public string is_valid;		// : "y",
		public string proto;		// : "vip_info",
		public string userid;
		public string appid;
		public int ts;				// : 1445320117835,

		/// <summary>
		/// Initialised inline, so GetVipInfo returns an empty list before any entry is added.
		/// </summary>
		public List<VipInfoData> vipInfos = new List<VipInfoData>();
		
		public VipGradeData()
		{
		}

		/// <summary>
		/// Reads only the header fields. The grade list is built separately with one AddVipInfo
		/// call per entry.
		/// </summary>
		public void SetJsonData( JsonData data )
		{
			this.is_valid = JsonWrapper.GetString( data, "is_valid" );
			this.proto = JsonWrapper.GetString( data, "proto" );
			this.userid = JsonWrapper.GetString( data, "userid" );
			this.appid = JsonWrapper.GetString( data, "appid" );
			this.ts = JsonWrapper.GetInt( data, "ts" );
		}

		/// <summary>
		/// Each call appends. Adding the same grade twice keeps both entries, and GetVipInfo(int)
		/// returns the first one.
		/// </summary>
		public void AddVipInfo( JsonData data )
		{
			VipInfoData addInfo = new VipInfoData();

			addInfo.SetJsonData( data );

			vipInfos.Add( addInfo ); 
		}

		/// <summary>
		/// Returns the list itself, not a copy, so a caller's changes alter this object's state.
		/// </summary>
		public List<VipInfoData> GetVipInfo()
		{
			return vipInfos;
		}

		/// <summary>
		/// Searches in insertion order and returns null when no entry has the grade, so callers
		/// must check for null.
		/// </summary>
		public VipInfoData GetVipInfo( int grade )
		{
			VipInfoData getInfo = null;
			foreach( VipInfoData Info in vipInfos )
			{
				if( Info.grade == grade ) 
				{
					getInfo = Info;
					break; 
				}
			}

			return getInfo;
		}

	}

	[Serializable]
	public class VipData
	{
		public int now;				//" : 1451555281,
		public string today;		//" : "2016-01-01",
		public string todate;		//" : "2016-01-01 16:01:21",
		public string userid;
		public int grade;			//" : 48,
		public int point;			//" : 3056,
		public string last;			//" : "2016-01-01 15:17:00",
		public int bonus;			//" : 0,
		public string claim;		//" : "2016-01-01 15:33:16",
		public int c_vip_rate;		//" : 0,
		public string c_vip_due;	//" : "2016-02-01 15:16:59",
		public int c_vip_used;		//" : 0,
		public int c_vip_valid;		//" : 0,
		public int c_plus_rate;		//" : 152,
		public string c_plus_due;	//" : "2016-02-01 15:16:59",
		public int c_plus_used;		//" : 1,
		public int c_plus_valid;	//" : 1
		public bool gradeup;

		public string card_no;
		public string card_expiry;
		public string card_expiry_human;

		public VipData()
		{
		}

		/// <summary>
		/// gradeup is set to false and never read from the JSON, so each refresh clears it. Code
		/// that sets it must do so after this call.
		/// </summary>
		public void SetJsonData( JsonData data )
		{
			this.gradeup = false;

			this.now = JsonWrapper.GetInt( data, "now" );
			this.today = JsonWrapper.GetString( data, "today" );
			this.todate = JsonWrapper.GetString( data, "todate" );
			this.userid = JsonWrapper.GetString( data, "userid" );
			this.grade = JsonWrapper.GetInt( data, "grade" );
			this.point = JsonWrapper.GetInt( data, "point" );
			this.last = JsonWrapper.GetString( data, "last" );
			this.bonus = JsonWrapper.GetInt( data, "bonus" );
			this.claim = JsonWrapper.GetString( data, "claim" );
			this.c_vip_rate = JsonWrapper.GetInt( data, "c_vip_rate" );

			// F8C, F8C Plus Card Data
			this.c_vip_due = JsonWrapper.GetString( data, "c_vip_due" );
			this.c_vip_used = JsonWrapper.GetInt( data, "c_vip_used" );
			this.c_vip_valid = JsonWrapper.GetInt( data, "c_vip_valid" );
			this.c_plus_rate = JsonWrapper.GetInt( data, "c_plus_rate" );
			this.c_plus_due = JsonWrapper.GetString( data, "c_plus_due" );
			this.c_plus_used = JsonWrapper.GetInt( data, "c_plus_used" );
			this.c_plus_valid = JsonWrapper.GetInt( data, "c_plus_valid" );

			// F8C Card Data
			this.card_no = JsonWrapper.GetString( data, "card_no" );
			this.card_expiry = JsonWrapper.GetString( data, "card_expiry" );
			this.card_expiry_human = JsonWrapper.GetString( data, "card_expiry_human" );
		}
	}

	[Serializable]
	public class VipClaimData
	{
		public int bonus;			//" : 10000
		public ulong usercoin;			//" : 10000

		public string is_valid;		// : "y",
		public string proto;		// : "vip_claim",
		public string userid;
		public string appid;
		public int ts;				// : 1451556123051


		public VipClaimData()
		{
		}

		/// <summary>
		/// usercoin is read through GetULong; the other numeric fields use GetInt.
		/// </summary>
		public void SetJsonData( JsonData json )
		{
			this.bonus			= JsonWrapper.GetInt( json, "bonus" );
			this.usercoin		= JsonWrapper.GetULong( json, "usercoin" );

			this.is_valid		= JsonWrapper.GetString( json, "is_valid" );
			this.proto			= JsonWrapper.GetString( json, "proto" );
			this.userid			= JsonWrapper.GetString( json, "userid" );
			this.appid			= JsonWrapper.GetString( json, "appid" );
			this.ts				= JsonWrapper.GetInt( json, "ts" );

		}
	}
}
