/*
 * Holds one spin response: symbols (syms), pays, free-game state, payouts, level progress and
 * lobby change flags, with the raw JSON kept in m_json. GetLevelInfo, GetMysteryInfo and
 * GetEventStatusInfo read optional sections of a response and forward them to
 * CGameManager.Instance, raising the isChange flags for the caller to check. Computed properties
 * derive the free-game mode from freegame and the win tier from totalPay measured against
 * CSlot.Instance.TotalBet.
 */
using LitJson;
using UnityEngine;
using SytaTo.Slot;

namespace SytaTo
{
	public class SpinData 
	{
		public JsonData 	m_json;

		public int 			retcode;
		public int 			chan = -1;
		public string 		bet = "0";
		public int 			numwheel;
		public string 		rep = string.Empty;
		public int 			timestamp;
		public int 			progn;
		public int 			freeindx;
		public long	 		coin; 

		public bool			isChangeBetRange = false;
		public int 			freespin = 0;

		public bool  		isChangeTimeBonus = false;

		public int 			jackpot;
		/// <summary>
		/// freegame holds one of these three codes. isFreeSpin, isChoice and isWheel compare
		/// against them, so any other value makes all three false.
		/// </summary>
		public static readonly int PLAYER_FREEGAME_FREESPIN           = 1;
		public static readonly int PLAYER_FREEGAME_CHOICE             = 2;
		public static readonly int PLAYER_FREEGAME_WHEEL              = 3;
		public enum SYMBOL { NORMAL = 0x8000, JET = 512, BUTTERFLY = 4096 } // GD's blank and scatter, BP's scatter
		public const int WIN_BIG = 4, ENDOF_FREE_GAME = 3, WIN_FREE_GAME = 8; // GD's effect slots (GD2: 4, EFFECT_MISS, EFFECT_START_FREESPIN)

		public int			fivekind;
		public int			kind;
		public int[] 		freewheel = new int[0];
		// BP's other effect slots (BPGame.OnEffectShow), beside GD's above
		public const int BONUS_START = 1, WIN_JACKPOT = 5, BONUS_MORE_FREE_GAME = 6;
		// BF's multiplier wilds (the codes from P_2WILD up to P_JACKPOT) and its jackpot scatter
		public const int P_2WILD = 2048, P_3WILD = 4096, P_6WILD = 8192, P_10WILD = 16384, P_JACKPOT = 32768;
		public enum BigWinType { None = 0, Big = 1, Super = 2, Epic = 3, Jackpot = 4 } // BigwinType's tiers as CEffect reads them
		public int 			freekind;
	    public ulong        freespinPay;
		public ulong 		totalPay;
		public ulong 		oriPay;

		public int 			symn;
		public int[] 		syms = new int[0];
		public long[] 		progs = new long[0];

		public long[] 		extras = new long[0];

		public int 			freegame; 
		public int 			line;

		//level
		public ulong 		xp;
		public ulong 		nextxp;
		public long 		nextreward;
		public ulong 		reward;
		public int 			level;
		public bool 		Levelup;

		//open new slot
		public int 			UnLockKind;
		public int 			MysteryKind;

		public int 			rependingcnt;
		public int 			respin;
		public int 			lob;

		public string 		progressive = "0";
		public PayData[] 	pays = new PayData[0];

		//debug
		public string 		debugStr = string.Empty;

		public string 		earn = "0";

		public double 		multiplier;
		public bool			isChangeMultiplier = false;

		public string 		version = string.Empty;
		public string 		gauge = string.Empty;
		public string 		lastearn = string.Empty;
		public string 		totwin = string.Empty;

		//Lobby
		public bool 		isChangeMystery = false;
		public bool 		isChangeBingo = false;
		public bool 		isReinitFreeSpin = false;

		public SpinData()
		{
		}

		/// <summary>
		/// Only stores the JSON; no field is parsed here.
		/// </summary>
		public SpinData(JsonData json)
		{
			m_json = json;
		}

		public void GetLevelInfo(JsonData json)
		{
			// Reset first, so the flag reports only a change seen in this response.
			this.isChangeTimeBonus = false; 

			JsonData levelinfo = JsonWrapper.GetObject(json, "level_info");
			if (levelinfo != null)
			{
				xp = JsonWrapper.GetULong(levelinfo, "xp");
				level = JsonWrapper.GetInt(levelinfo, "level");
				// These two values arrive as strings and are parsed, so a non-numeric value throws
				// instead of falling back to a default.
				nextxp = ulong.Parse(JsonWrapper.GetString(levelinfo, "next_xp"));
				nextreward = long.Parse(JsonWrapper.GetString(levelinfo, "next_reward"));
				reward = JsonWrapper.GetULong(levelinfo, "reward");
			}

			JsonData catalog = JsonWrapper.GetObject(json, "level_catalog");
			if (catalog != null)
			{
				JsonData oldCatalog = JsonWrapper.GetObject(catalog, "old");
				JsonData newCatalog = JsonWrapper.GetObject(catalog, "new");
				// A time-bonus change is flagged only when both the old and new catalogs exist and
				// their "hourly" strings differ.
				if (oldCatalog != null && newCatalog != null)
				{
					JsonData old = JsonWrapper.GetObject(oldCatalog, "catalog");
					JsonData news = JsonWrapper.GetObject(newCatalog, "catalog");

					if(JsonWrapper.GetString(old, "hourly") != JsonWrapper.GetString(news, "hourly"))
					{
						isChangeTimeBonus = true;
					}
				}

			}

			JsonData vaultJson = JsonWrapper.GetObject(json, "vault");

			if( vaultJson != null)
			{
				CGameManager.Instance.VaultData.SetJsonData(vaultJson);
			}
		}

		/// <summary>
		/// Only slots that move from not completed to completed raise isChangeMystery; ids that are
		/// already completed or unknown to CGameManager change nothing.
		/// </summary>
		public void GetMysteryInfo(JsonData json)
		{
			JsonData mysteryJson =  JsonWrapper.GetObject(json, "mystery");
			if(mysteryJson != null)
			{
				JsonData completedJson = JsonWrapper.GetArray(mysteryJson, "completed");
				if(completedJson != null)
				{
					// mystery 데이터가 이미 setting 되어 있어야 정상 동작
					for(int i=0; i < completedJson.Count; i++)
					{
						int slotid = (int)completedJson[i];

						LobbyMysterySlot mission = CGameManager.Instance.GetMysterySlotInfo( slotid );

						if(mission != null)
						{
							if( mission.iscompleted == false)
							{
                                mission.iscompleted = true;
                                this.isChangeMystery = true;
								mission.isprizewait = true; // client 에서는 completed 으로 처리해 주지만 prizewait 으로 설정되어 변경될때까지 Notification을 띄워준다.
							}
						}
					} 
				}
			}
		}

		/// <summary>
		/// Any bingo section is passed to the shared BingoGameData and flagged; nothing in this
		/// class clears the flag again.
		/// </summary>
		public void GetEventStatusInfo(JsonData json)
		{
			JsonData bingoJson =  JsonWrapper.GetObject(json, "bingo");
			if(bingoJson != null)
			{
				BingoGameData bingoData = CGameManager.Instance.BingoGameData;
				bingoData.SetProgressData(bingoJson);
				this.isChangeBingo = true;
			}
		}

		/// <summary>
		/// Returns the tier as an int matching BigWinType, testing from the highest multiple of
		/// TotalBet down. Example: with a bet of 100, a totalPay of 3500 fails the 2,000,000 and
		/// 5,000 thresholds but passes 3,000, giving 2 (Super). With a TotalBet of 0 every
		/// threshold is 0, so any pay returns 4.
		/// </summary>
		public int isBigwin
		{
			get
			{
				float bet = (float) Slot.CSlot.Instance.TotalBet;

				if (this.totalPay >= (bet * 20000))
				{
					return 4;
				}
				else if (this.totalPay >= (bet * 50))
				{
					return 3;
				}
				else if (this.totalPay >= (bet * 30))
				{
					return 2;
				}
				else if (this.totalPay >= (bet * 10))
				{
					return 1;
				}

				return 0;
			}
		}
		public bool isChoice
		{ 
			get
			{
				return (this.freegame == PLAYER_FREEGAME_CHOICE);
			}

			set
			{
			}
		}

		public bool isWheel
		{ 
			get
			{
				return (this.freegame == PLAYER_FREEGAME_WHEEL);
			}

			set
			{
			}
		}

		/// <summary>
		/// Derived from isFreeSpin and freeindx. Like the other mode properties, its setter
		/// discards the assigned value.
		/// </summary>
		public bool initFreeSpin
		{
			get
			{
				if(isFreeSpin && freeindx == 0){
					return true;
				}
				return false;
			}
			set
			{
			}
		}

		public bool isFreeSpin
		{ 
			get
			{
				return (this.freegame == PLAYER_FREEGAME_FREESPIN);
			}
			set
			{
			}
		}

		/// <summary>
		/// True once freeindx has reached freespin during a free spin. For example, freespin 10
		/// with freeindx 10 gives true, and freeindx 9 gives false.
		/// </summary>
		public bool isEndFreeSpin
		{ 
			get
			{
				return (this.isFreeSpin && this.freespin == this.freeindx);
			}
			set
			{
			}
		}

		/// <summary>
		/// Prints syms five per row and reads syms[0] through syms[symn-1], so symn must not exceed
		/// syms.Length; every element of pays must be non-null.
		/// </summary>
		public override string ToString()
		{
			string info = "================================\n";
			info += "Symbols = ";
			for (int i=0; i < symn; ++i)
			{
				if (i % 5 == 0) info += "\n";
				info += syms[i] + ", ";
			}

			info += "\n";
			info += "coin = " + coin + ", \n";
			info += "freespin = " + freespin + ", \n";
			info += "freeindx = " + freeindx + ", \n";
			info += "freegame = " + freegame + ", \n";
			info += "numwheel = " + numwheel + ", \n";
			info += "totalPay = " + totalPay + ", \n";
			info += "oriPay   = " + oriPay + ", \n";

			if (freewheel != null)
			{
				info += "freewheel = [";
				for(int j=0; j < freewheel.Length; ++j)
					info += freewheel[j] + ", \n";
				info += "] \n";
			}

			if (pays != null)
			{
				info += "Pays : \n";
				for(int j=0; j < pays.Length; ++j)
					info += pays[j].ToString() + ", \n";
			}

			if (extras != null)
			{
				info += "extras : \n";
				for(int j=0; j < extras.Length; ++j)
					info += extras[j] + ", \n";
			}

			info += "jackpot : " + this.jackpot + "\n";
			info += "gauge : " + this.gauge + "\n";
			info += "respin : " + this.respin + "\n";

			info += "================================\n";

			return info;
		}
	}
}
