/*
 * Models popups described by server JSON. WebPop holds the string codes for targets, view
 * frequencies and version rules. Each WebItem parses itself from nested JSON and offers filters by
 * OS, date window and version. It records when it was shown in Settings, under a key built as
 * target_idx_views with a value of idx_time. WebPopData only holds the parsed items.
 */
namespace SytaTo
{
	using System;
	using System.Collections.Generic;

	using LitJson;
	using DG.Tweening;

	using UnityEngine;
	using UnityEngine.UI;

	public class WebPop
	{
		public const string SALE = "SALE";
		public const string NEWSLOT = "NEWSLOT";
		public const string OPENTOALL = "OPENTOALL";

		public const string NOTHING = "NONE";

		public const string EVERYTIME = "EVERYTIME";
		public const string ONCE = "ONCE";
		public const string DAILY = "DAILY";

		public const string OVER = "over";
		public const string BELOW = "below";
		public const string ABOVE_EQUAL = "above-eq";
		public const string ABOVE = "above";
		public const string BELOW_EQUAL = "below-eq";
	}

	public class WebItem
	{
		public int idx;
		public int order_idx;
		public int os;
		public string region;
		public string resurl;
		public string views;

		public string target;

		public string version;
		public string code;

		public int begin;
		public int end;

		/// <summary>
		/// The number of seconds in a day; it is used for the 24-hour wait and, multiplied by 7,
		/// for the one-week wait.
		/// </summary>
		private const int ONEDAY = 86400;

		public WebItem()
		{
		}

		public bool IsSale()
		{
			if( this.target == WebPop.SALE )
				return true;
			return false;
		}

		public bool IsNewSlot()
		{
			if( this.target == WebPop.NEWSLOT )
				return true;
			return false;
		}

		public bool IsOpenToAll()
		{
			if( this.target == WebPop.OPENTOALL )
				return true;
			return false;
		}

		public bool IsEveryTime()
		{
			if( this.views == WebPop.EVERYTIME )
				return true;
			return false;
		}

		public bool IsOnceTime()
		{
			if( this.views == WebPop.ONCE )
				return true;
			return false;
		}

		public bool IsDailyTime()
		{
			if( this.views == WebPop.DAILY )
				return true;
			return false;
		}

		/// <summary>
		/// Compares the version strings by string order. For example, "1.4.0" gives true and
		/// "1.3.4" gives false.
		/// </summary>
		public bool HasNewVersion()
		{
			string curVersion = "1.3.4";

			// 신버전이 있는 경우 스킵
			if( this.version.CompareTo( curVersion ) > 0 )
				return true;
			else
				return false;
		}

		/// <summary>
		/// True when no version is set, when the rule is "below" and the item's version is above
		/// the current one, or when the rule is "above-eq" and the current one is at or above it.
		/// </summary>
		public bool IsSupportVersionBelow()
		{
			string curVersion = "1.3.4";

			if( this.version.Length == 0 ||
				(this.code == WebPop.BELOW && this.version.CompareTo( curVersion ) > 0 ) ||
				(this.code == WebPop.ABOVE_EQUAL && this.version.CompareTo( curVersion ) <= 0 ) )
				return true;
			return false;
		}

		/// <summary>
		/// An os of 0 matches every device. Otherwise it must equal the numeric device kind from
		/// PlatformInfo.
		/// </summary>
		public bool IsSupportOS()
		{
			int AndroidTag = (int)PlatformInfo.GetDeviceKind();

			if( this.os == 0 || this.os == AndroidTag )
				return true;
			return false;
		}

		/// <summary>
		/// Both ends of the window are inclusive.
		/// </summary>
		public bool IsValidDate()
		{
			long curTimeStamp = TimeUtil.GetTimeStamp( true );

			if( this.begin <= curTimeStamp && curTimeStamp <= this.end )
				return true;
			return false;
		}

		/// <summary>
		/// For example, target SALE, idx 5 and views DAILY give the key "SALE_5_DAILY".
		/// </summary>
		private string GetSettingName()
		{
			// setting Key target_idx_VIEWS
			string settingName = target + "_" + idx + "_" + views;

			return settingName;
		}

		/// <summary>
		/// For example, idx 5 at time 1000 gives "5_1000". Readers split on '_' and parse index 1
		/// as the time.
		/// </summary>
		private string GetSettingData( int now )
		{
			string settingData = string.Format( "{0}_{1}", idx, now ); // idx ~ currentTime
			return settingData;
		}

		public void SetPopupCheck()
		{
			string settingName = GetSettingName();
			int nowTime = (int)TimeUtil.GetTimeStamp( true );

			string settingData = GetSettingData( nowTime );

			Settings.Instance.SetSetting( settingName, settingData );
		}

		/// <summary>
		/// Storing a time of 0 makes GetPopupCheck return false and lets IsPopupAviable pass its
		/// 24-hour check.
		/// </summary>
		public void SetPopupAlways()
		{
			// 항상 표시되게 한다.
			string settingName = GetSettingName();
			string settingData = GetSettingData( 0 );

			Settings.Instance.SetSetting( settingName, settingData );
		}

		/// <summary>
		/// True once any positive time is stored, whether from SetPopupCheck or from the week-ahead
		/// time that IsPopupAviable writes. A value with fewer than two parts, or an unparsable
		/// time, leaves checkTime at 0.
		/// </summary>
		public bool GetPopupCheck()
		{		
			string settingName = GetSettingName();

			int checkTime = 0;

			string settingData = Settings.Instance.GetSettingString( settingName );
			string[] values = settingData.Split( '_' );
			if( null != values && values.Length > 1 )
			{
				int.TryParse( values[1], out checkTime );
			}

			if( checkTime > 0 )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Also writes to Settings for ONCE items, so calling it twice in a row gives true and then
		/// false. The stored time is seven days ahead, which makes compare negative. For example,
		/// at now 1000 it stores 605800, and the popup stays blocked until now passes 692200.
		/// </summary>
		public bool IsPopupAviable()
		{
			string settingName = GetSettingName();

			int nowTime = (int)TimeUtil.GetTimeStamp( true );
			int checkTime = 0;

			string settingData = Settings.Instance.GetSettingString( settingName );
			string[] values = settingData.Split( '_' );
			if( null != values && values.Length > 1 )
			{
				int.TryParse( values[1], out checkTime );
			}

			// 생성 되어 있고 24시간이 지나지 않았으면 패스
			int compare = nowTime - checkTime;

			if( checkTime > 0 && compare <= ONEDAY )
				return false;
			

			// 한번만 보기이면 1주일 대기
			if( IsOnceTime() )
			{
				int setTime = nowTime + WebItem.ONEDAY * 7;

				// 1주일 이후로 시간 설정 
				settingData = GetSettingData( setTime );
				Settings.Instance.SetSetting( settingName, settingData );
			}

			// 팝업 보여주기
			return true;
		}

		/// <summary>
		/// Parses the flat fields and the nested drive, drive.scheme and validated objects, and
		/// URL-unescapes resurl. It then checks the stored record under this item's key.
		/// </summary>
		public void SetJsonData( JsonData json )
		{
			this.idx = JsonWrapper.GetInt( json, "idx" );
			this.order_idx = JsonWrapper.GetInt( json, "order_idx" );
			this.os = JsonWrapper.GetInt( json, "os" );
			this.region = JsonWrapper.GetString( json, "region" );
			string rURL = JsonWrapper.GetString( json, "resurl" );
			this.resurl = WWW.UnEscapeURL( rURL );

			this.views = JsonWrapper.GetString( json, "views" );

			JsonData driveObj = JsonWrapper.GetObject( json, "drive" );
			this.target = JsonWrapper.GetString( driveObj, "target" );

			JsonData schemeObj = JsonWrapper.GetObject( driveObj, "scheme" );
			this.version = JsonWrapper.GetString( schemeObj, "version" );
			this.code = JsonWrapper.GetString( schemeObj, "code" );

			JsonData validObj = JsonWrapper.GetObject( json, "validated" );
			this.begin = JsonWrapper.GetInt( validObj, "begin" );
			this.end = JsonWrapper.GetInt( validObj, "end" );

			Settings setting = Settings.Instance;

			string nowSetting = GetSettingName(); //[target]_[idx]_[views]

			string settingData = Settings.Instance.GetSettingString( nowSetting );
			string[] values = settingData.Split( '_' );

			if( null != values && values.Length > 1 )
			{
				int oldIdx = 0;
				int checkTime = 0;

				int.TryParse( values[0], out oldIdx );
				int.TryParse( values[1], out checkTime );

				// For example, a stored "3_5000" read by an item with idx 7 is rewritten as "7_0".
				// An oldIdx of 0, or one that cannot be parsed, leaves the record as it is.
				if( oldIdx > 0 && 
					idx != oldIdx )
				{
					// idx가 다른데 팝업 시간만 있으면 새로 생성된 팝업이므로 지우기
					string settingNowTime = GetSettingData( 0 );
					setting.SetSetting( nowSetting, settingNowTime );
				}
			}
		}
	}

	/// <summary>
	/// Holds the parsed items. List exposes the same list instance, so items are added through it.
	/// </summary>
	public class WebPopData
	{
		public int records;
		public long quartz;

		private List<WebItem> list = new List<WebItem>();
		public List<WebItem> List
		{
			get { return list; }
		}

		public WebPopData()
		{
		}
	}
}
