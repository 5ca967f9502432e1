/*
 * Builds CProtocol requests for the slot and tournament server endpoints, each sent as an HTTP
 * POST with a Hashtable of form parameters. Every factory method passes its table through
 * SetCommonParam, which adds the store id, the current game kind as slot id, and a guest flag.
 * Methods that take a Hashtable add to the caller's own table and send it. The others build a new
 * table from GameUser, CGameManager and, for betting, the CSlot singleton.
 */
using System.Collections;

using BestHTTP;

namespace SytaTo.Slot
{
	/// <summary>
	/// Protocol.
	/// 
	/// </summary>
	public class CSlotProtocol
	{
		/*
		 * URL이 /slot 이면 슬롯을 의미합니다.
		 * URL에 Game을 의미하는 문자열을 사용할 수 없습니다.( Slot, Bacarrat 등 )
		 */
		public const string API_SLOT_ENTER				= "/slot/enter.php";



		public const string API_SLOT_SPIN				= "/slot/spin.php";	

		public const string API_SLOT_PAYTABLE			= "/slot/paytable";	

		public const string API_SLOT_BET				= "/slot/bet.php";

		public const string API_SLOT_CHOICE				= "/slot/choice.php";

		public const string API_SLOT_NEXT				= "/slot/next.php";
		public const string API_SLOT_TOURNEY_LIST		= "/tourney/list.php";
		public const string API_SLOT_TOURNEY_JOIN		= "/tourney/join.php";
		

		/// <summary>
		/// Hashtable.Add throws ArgumentException when a key already exists. A table passed in must
		/// therefore not already hold storeid, slotid or guest, and must not go through this method
		/// twice.
		/// </summary>
		private static void SetCommonParam(Hashtable param)
		{
			GameUser user = GameUser.Instance;
			param.Add("storeid", 2);
			param.Add("slotid", CGameManager.Instance.GameKind);
			param.Add("guest", user.IsGuest() ? 1 : 0);
		}
		
		// 슬롯 들어가기.
		public static CProtocol SlotEnter(int kind = -1)
		{
			// A zero or negative kind, including the default -1, falls back to the current game
			// kind, so SlotEnter() enters the game already selected in CGameManager.
			if(kind <= 0)
			{
				kind = CGameManager.Instance.GameKind;
			}
			Hashtable param = new Hashtable();
			param.Add("proto", "enter");
			param.Add("userid", GameUser.Instance.Id);
			param.Add("kind", kind.ToString());
			SetCommonParam(param);

			return new CProtocol(API_SLOT_ENTER, HTTPMethods.Post, param);
		}

		// 슬롯 스핀 요청.
		public static CProtocol Spin(Hashtable reqParams)
		{
			SetCommonParam(reqParams);
			return new CProtocol(API_SLOT_SPIN, HTTPMethods.Post, reqParams);
		}

		// 슬롯 페이테이블 요청
		public static CProtocol Paytable(Hashtable reqParams)
		{
			SetCommonParam(reqParams);
			return new CProtocol(API_SLOT_PAYTABLE, HTTPMethods.Post, reqParams);
		}

		// 슬롯 베팅요청
		public static CProtocol SlotBet()
		{
			Hashtable param = new Hashtable();
			param.Add("proto", "bet");
			param.Add("userid", GameUser.Instance.Id);
			param.Add("kind", CGameManager.Instance.GameKind.ToString());
			param.Add("chan", CGameManager.Instance.BetchansIndex);
			// The bet amount comes from RealBet on the CSlot singleton, so that component must
			// exist when this is called.
			param.Add("bet", SingletonMonoBehaviour<CSlot>.Instance.RealBet.ToString());
			SetCommonParam(param);
			return new CProtocol(API_SLOT_BET, HTTPMethods.Post, param);
		}

		// 프리스핀시 리스핀 선택에 대한 요청.
		public static CProtocol Choice(Hashtable reqParams)
		{
			SetCommonParam(reqParams);
			return new CProtocol(API_SLOT_CHOICE, HTTPMethods.Post, reqParams);
		}

		// 프리스핀 3번쨰 이후에 스핀에 대한 요청
		public static CProtocol Next(Hashtable reqParams)
		{
			SetCommonParam(reqParams);
			return new CProtocol(API_SLOT_NEXT, HTTPMethods.Post, reqParams);
		}

		// 슬롯 토너먼트
		public static CProtocol TourneyList()
		{
			Hashtable param = new Hashtable();
			param.Add("proto", "list");
			param.Add("userid", GameUser.Instance.Id);
			SetCommonParam(param);
			return new CProtocol(API_SLOT_TOURNEY_LIST, HTTPMethods.Post, param);
		}

		public static CProtocol TourneyJoin(Hashtable reqParams)
		{
			SetCommonParam(reqParams);
			return new CProtocol(API_SLOT_TOURNEY_JOIN, HTTPMethods.Post, reqParams);
		}
	}
}
