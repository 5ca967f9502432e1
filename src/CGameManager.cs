/*
 * Holds the slot game's shared state in a single lazily built instance: URLs, keys, the slot list,
 * lobby and event data, and the queues that carry spin results and effect names to the slot scene.
 * Spin results enter through addSpinData and are taken one at a time by nextSpinData. nextSpinData
 * runs calcSpinData, which totals pays, carries free-spin winnings forward, flags multiplier and
 * bet range changes, pushes level and xp into GameUser, and unlocks the slot for a new level.
 * Effect names are queued by AddEffect and drained by NextEffect, which reports "EffectEnd" once
 * the queue is empty. ClearAll resets session, spin and lobby state, and ClearSpinData resets only
 * spin snapshots and both queues.
 */
using System.Collections;
using System.Security;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.JSON;
using DG.Tweening;
using LitJson;

namespace SytaTo{
	public class CGameManager
	{
		public enum BigwinType { NORMAL = 0 } // SpinData.isBigwin above it is a big win (AS)
		#region Singleton Method

		private const string LOG_TAG = "GameManager";

		private static CGameManager _instance = null;
		/// <summary>
		/// Init runs right after construction, so both queues exist for any caller that reaches the
		/// object through this property.
		/// </summary>
		public static CGameManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CGameManager();
					_instance.Init();
				}

				return _instance;
			}
		}


		private CGameManager()
		{ }
		#endregion
		private void Init()
		{
			_spinDataQue = new Queue<SpinData>();
			_effectQue = new Queue<string>();
		}

		private ConfigData _config = new ConfigData();
		public ConfigData Configure
		{
			get { return _config; }
			set { _config = value; }
		}
		private string _cdnURL;
		private string _appURL = "https://slots-app.example";
		private int _appid;
		/// <summary>
		/// Last value handed out by NextEffect, so CurrentEffect can repeat it; it stays empty
		/// until NextEffect is first called.
		/// </summary>
		string _curEffectQue = String.Empty;

		private Queue<SpinData> _spinDataQue;
		private Queue<string> _effectQue;

		private int _gameKind = -1;
		private int _tourneyId = 0;

		private SpinData _endSpinData = new SpinData();
		private TimeBonusData _timebonusData = new TimeBonusData();
		private MissSpinData _missSpin = new MissSpinData();
		private TourneyData _tourneyData = null;
		private TourneyList _tourneyList = null;
		private VipData _vipData = new VipData();
		private VipGradeData _vipGradeData = new VipGradeData();
		private DailySpinData _dailySpinData = new DailySpinData();
		private DailyStampData _dailyStampData = new DailyStampData();
		
		private long _slotInitTotalBet = 0;
		private int _keepSlotCount = Int32.MaxValue;
		private int _place = -1;
		private int _slotStageLocation = 0;
		/// <summary>
		/// A null value means no spin has been consumed yet. calcSpinData then takes the level from
		/// GameUser, never flags a multiplier change, and skips the free-spin, bet range and unlock
		/// steps.
		/// </summary>
		private SpinData _lastSpinData = null;
		private SpinData _currentSpinData = null;

		private PayLines _paylines;

		private int[] _dailySpinWheelFreeData;
		private int[] _dailySpinWheelPurchaseData;

		private long _slotBet = 0;
		private int _slotPayline = 0;
		private bool _initSlotGame = false;

		private string _sessionKey = "SESSION_KEY_PLACEHOLDER";
		private string _dataKey = "DATA_KEY_PLACEHOLDER";

		private int _assetVersion;
		private bool _assetVersionUpdate;
		private long _assetVersionUpateTime;
		private bool _openToAll;
		private int _betchansIndex = -1;

		MultiSortedDictionary<int, LobbyStage> _lobbyStage = new MultiSortedDictionary<int, LobbyStage>();
		List<LobbyEvent> _lobbyEventUrl = new List<LobbyEvent>();
		SlotOpenToAll _slotOpenToAll = new SlotOpenToAll();
		Dictionary<int, SlotData> _slotList = new Dictionary<int, SlotData>();
		LobbyMysteryMission _mysterySlotList = new LobbyMysteryMission();
		BingoGameData _bingoGameData = new BingoGameData();
		VaultData _vaultData = new VaultData();
		private JsonData _slotListJson;
		private JsonData _slotBetJson;
		private int _unLockBetIndex = -1;

		private bool _ttlReplyNew;
		List<TTLData> _ttlReplyList = new List<TTLData>();
		private string _slotDebugStr = String.Empty;

		private WebPopData _webpopData = new WebPopData();

		private string _landingBGUrl;

		private bool _mysteryOpenInSlot = false;
		private int _mysteryOpenInSlotId = 0;
		private int[] _levelBetRange;

		//### Property ###
		public string UserId
		{
			get {return GameUser.Instance.Id;}
		}
		public string  CDN_URL
		{
			get {return _cdnURL;}
			set {_cdnURL = value;}
		}
		public string APP_URL
		{
			get {return _appURL;}
			set {_appURL = value;}
		}

		public int APP_ID
		{
			get { return _appid;}
			set { _appid = value;}
		}
		public string TTL_SUBMIT_URL { get; set; }
		public string TTL_REPLY_URL { get; set; }

		public int GameKind
		{
			get { return _gameKind;}
			set	{ _gameKind = value;}
		}

		public int TourneyId
		{
			get { return _tourneyId;}
			set	{ _tourneyId = value;}
		}

		public string SlotDebugStr
		{
			get {  return _slotDebugStr; }
			set {  _slotDebugStr = value; }
		}

		public long SlotBet
		{
			get { return _slotBet;}
			set {_slotBet = value;}
		}

		public long SlotInitTotalBet
		{
			get { return _slotInitTotalBet;}
			set {_slotInitTotalBet = value;}
		}

		public int UnlockBetIndex
		{
			get { return _unLockBetIndex;}
			set {_unLockBetIndex = value;}
		}

		public int SlotStageLocation
		{
			get { return _slotStageLocation; }
			set { _slotStageLocation = value; }
		}

		/// <summary>
		/// Unlike the SlotStageLocation setter, this also stores the value through Settings.
		/// </summary>
		public void SetSlotStageLocation(int location)
		{
			this._slotStageLocation = location;
			Settings.Instance.SetLastSlotStageLocation(location);
		}

		public int SlotPayLine
		{
			get {return _slotPayline;}
			set {_slotPayline = value;}
		}

		public PayLines Paylines
		{
			get {return _paylines;}
			set {_paylines = value;}
		}

		public int AssetBundleVersion
		{
			get {return _assetVersion;}
			set {_assetVersion = value;}
		}

		//업데이트유무, 업데이트 시간
		public bool AssetBundleVersionUpdate
		{
			get {return _assetVersionUpdate;}
			set {_assetVersionUpdate = value;}
		}
		public long AssetBundleVersionUpdateTime
		{
			get {return _assetVersionUpateTime;}
			set {_assetVersionUpateTime = value;}
		}

		public bool OpenToAll
		{
			get {return _openToAll;}
			set {_openToAll = value;}
		}

		public int BetchansIndex
		{
			get {return _betchansIndex;}
			set {_betchansIndex = value;}
		}

		public bool InitSlotGame
		{
			get {return _initSlotGame;}
			set {_initSlotGame = value;}
		}

		public string SessionKey
		{
			get {return _sessionKey;}
			set {_sessionKey = value;}
		}

		public string DataKey
		{
			get { return _dataKey;}
			set { _dataKey = value; }
		}

		public int KeepSlotsCount
		{
			get { return _keepSlotCount; }
			set { _keepSlotCount = value; }
		}

		public int Place
		{
			get { return _place; }
			set { _place = value; }
		}

		public SpinData LastSpinData
		{
			get {return _lastSpinData;}
			set {_lastSpinData = value;}
		}

		public SpinData CurrentSpinData
		{
			get {return _currentSpinData;}
			set {_currentSpinData = value;}
		}

		public SpinData EndSpinData
		{
			get {return _endSpinData;}
			set {_endSpinData = value;}
		}

		public TimeBonusData TimebonusData
		{
			get {return _timebonusData;}
			set {_timebonusData = value;}
		}

		public MissSpinData MissSpindata
		{
			get {return _missSpin;}
			set {_missSpin = value;}
		}

		public TourneyData TourneyData
		{
			get {return _tourneyData;}
			set {_tourneyData = value;}
		}

		public TourneyList TourneyList
		{
			get {return _tourneyList;}
			set {_tourneyList = value;}
		}

		public VipData VipData
		{
			get {return _vipData;}
			set {_vipData= value;}
		}

		public VipGradeData VipGradeData
		{
			get {return _vipGradeData;}
			set {_vipGradeData= value;}
		}

		public DailySpinData DailySpinData
		{
			get {return _dailySpinData;}
			set {_dailySpinData= value;}
		}

		public DailyStampData DailyStampData
		{
			get {return _dailyStampData;}
			set {_dailyStampData = value;}
		}

		//일일 무료스핀 전시패턴
		public int[] DailySpinWheelFreeData
		{
			get {return _dailySpinWheelFreeData;}
			set {_dailySpinWheelFreeData= value;}
		}

		//일일 유료스핀 전시패턴
		public int[] DailySpinWheelPurchaseData
		{
			get {return _dailySpinWheelPurchaseData;}
			set {_dailySpinWheelPurchaseData= value;}
		}

		//로비 스테이지 목록
		public MultiSortedDictionary<int, LobbyStage> LobbyStage
		{
			get {return _lobbyStage;}
		}

		//로비 이벤트페이지 URL
		public List<LobbyEvent> LobbyEventUrl
		{
			get
			{
				return _lobbyEventUrl;
			}
		}

		public SlotOpenToAll LobbySlotOpenToAll
		{
			get
			{
				return _slotOpenToAll;
			}
		}

		public Dictionary<int, SlotData> SlotList
		{
			get
			{
				return _slotList;
			}
		}

		public LobbyMysteryMission MysterySlotList
		{
			get
			{
				return _mysterySlotList;
			}
		}

		public BingoGameData BingoGameData
		{
			get
			{
				return _bingoGameData;
			}
		}

		public VaultData VaultData
		{
			get
			{
				return _vaultData;
			}
		}

		public JsonData SlotListJson
		{
			get
			{
				return _slotListJson;
			}

			set
			{
				_slotListJson = value;
			}
		}
		public JsonData SlotBetJson
		{
			get
			{
				return _slotBetJson;
			}

			set
			{
				_slotBetJson = value;
			}
		}

		public List<TTLData> TTLReplyList
		{
			get
			{
				return _ttlReplyList;
			}
		}

		public bool TTLReplyNew
		{
			get
			{
				return _ttlReplyNew;
			}
			set
			{
				_ttlReplyNew = value;
			}
		}

		public WebPopData WebPopData
		{
			get
			{
				return this._webpopData;
			}
			set
			{
				this._webpopData = value;
			}
		}

		public string LandingBGUrl
		{
			get
			{
				return this._landingBGUrl;
			}
			set
			{
				this._landingBGUrl = value;
			}
		}

		public bool MysteryOpenInSlot
		{
			get {return this._mysteryOpenInSlot;}
			set {this._mysteryOpenInSlot = value;}
		}

		public int MysteryOpenInSlotId
		{
			get {return this._mysteryOpenInSlotId;}
			set {this._mysteryOpenInSlotId = value;}
		}

		public int[] LevelBetRange
		{
			get {return this._levelBetRange;}
			set {this._levelBetRange = value;}
		}

		/// <summary>
		/// Linear scan that returns the first mystery slot with a matching id, or null.
		/// </summary>
		public LobbyMysterySlot GetMysterySlotInfo(int slotid)
		{
			for(int i =0; i < _mysterySlotList.slots.Count; i++)
			{
				LobbyMysterySlot slot = _mysterySlotList.slots[i];
				if(slot.slotid == slotid)
				{
					return slot;
				}
			}
			return null;
		}

		/// <summary>
		/// Insert-or-replace, so each kind keeps a single entry and the newest SlotData wins.
		/// </summary>
		public void AddSlotInfo(int kind, SlotData slot)
		{
			if (_slotList.ContainsKey(kind))
			{
				_slotList[kind] = slot;	
			}
			else
			{
				_slotList.Add(kind, slot);
			}
		}

		public SlotData GetSlotInfo(int kind)
		{
			if (_slotList.ContainsKey(kind))
			{
				return _slotList[kind];
			}

			return null;
		}

		/// <summary>
		/// Returns the first non-null slot whose scene equals the name, in dictionary enumeration
		/// order; null when none matches.
		/// </summary>
		public SlotData GetSlotInfo(string scenename)
		{
			var dic = Instance.SlotList ;
			foreach(KeyValuePair<int, SlotData> v in dic)  
			{
				SlotData sd = v.Value;
				if(sd == null)
					continue;
				
				if(sd.scene == scenename)
				{
					return sd;
				}
			}	
			return null;
		}

		/// <summary>
		/// The result starts at 1, so an empty list or one whose kinds are all 1 or below yields 1;
		/// kinds 3, 7 and 5 yield 7.
		/// </summary>
		public int GetMaxSlotKind()  
		{
			int maxKind = 1;
			var dic = Instance.SlotList ;
			foreach(KeyValuePair<int, SlotData> v in dic)  
			{
				SlotData sd = v.Value;
				if(sd == null)
					continue;
				
				if(sd.kind > maxKind)
				{
					maxKind = sd.kind;
				}
			}	
			return maxKind;
		}

		public SlotData GetSlotInfoFromAssetBundle(string assetBundle)
		{
			var dic = Instance.SlotList ;
			foreach(KeyValuePair<int, SlotData> v in dic)  
			{
				SlotData sd = v.Value;
				if(sd == null)
					continue;
				
				if(sd.assetBundle == assetBundle)
				{
					return sd;
				}
			}	
			return null;
		}

		/// <summary>
		/// Relocks every slot and clears its open-to-all flag. A slot with the badge "comingsoon"
		/// ends as COMINGSOON rather than LOCK, because its state is overwritten after the LOCK
		/// assignment.
		/// </summary>
		public void ClearSlotUnlockInfo()
		{
			var dic = Instance.SlotList ;
			foreach(KeyValuePair<int, SlotData> v in dic)  
			{
				SlotData sd = v.Value;
				if(sd == null)
					continue;
				
				sd.slock = true;
				sd.slotState = SlotState.LOCK;
				sd.isopentoall = false;
				if(sd.badge == "comingsoon")
				{
					sd.slotState = SlotState.COMINGSOON;
				}
			}	
		}

		public JsonData LoadSlotListJson()
		{
			return _slotListJson;
		}

		public JsonData LoadSlotBetJson()
		{
			return _slotBetJson;
		}	

		/// <summary>
		/// Resets the kind to 0 and both keys to their initial strings, nulls all three spin
		/// snapshots, clears the user and both queues, and empties lobby stages and mystery slots.
		/// Slot list, config and URLs are kept.
		/// </summary>
		public void ClearAll()
		{
			_gameKind = 0;
			_tourneyId = 0;
			_sessionKey = "SESSION_KEY_PLACEHOLDER";
			_dataKey = "DATA_KEY_PLACEHOLDER";
			_lastSpinData = null;
			_currentSpinData = null;
			_endSpinData = null;

			GameUser.Instance.Clear();
			_spinDataQue.Clear();
			_effectQue.Clear();

			_lobbyStage.Clear();
			// Each mystery slot's mission list is emptied before the slot list itself is cleared.
			for(int i = 0; i < _mysterySlotList.slots.Count; i++)
			{
				_mysterySlotList.slots[i].mission.Clear();
			}
			_mysterySlotList.slots.Clear();
		}

		/// <summary>
		/// Snapshots become new empty SpinData objects rather than null. On the next nextSpinData
		/// call, the empty current object moves into _lastSpinData, so calcSpinData takes its
		/// non-null branches.
		/// </summary>
		public void ClearSpinData()
		{
			_spinDataQue.Clear();
			_endSpinData = new SpinData();
			_currentSpinData = new SpinData();
			_lastSpinData = new SpinData();

			_effectQue.Clear();
		}

		public void AddEffect(string effect)
		{
			_effectQue.Enqueue(effect);
		}

		/// <summary>
		/// Records whatever it returns. When the queue is empty it returns and records "EffectEnd",
		/// so CurrentEffect afterwards also reports "EffectEnd".
		/// </summary>
		public string NextEffect()
		{
			if(_effectQue.Count > 0)
			{
				return _curEffectQue = _effectQue.Dequeue();
			}
			return _curEffectQue = "EffectEnd";	// 이펙트 종료 알림
		}

		public string CurrentEffect()
		{
			return _curEffectQue;
		}

		public int CountEffect()
		{
			return _effectQue.Count;
		}

		public void ClearEffect()
		{
			_effectQue.Clear();
		}

		/// <summary>
		/// Queues the spin and copies its bet into SlotBet: bet "5000" sets 5000, while a null or
		/// non-numeric bet leaves SlotBet unchanged. The payline count is copied only when Paylines
		/// is set.
		/// </summary>
		public void addSpinData(SpinData data)
		{
			_spinDataQue.Enqueue(data);

			long result =0;
			if (long.TryParse(data.bet, out result))
			{
				_slotBet = result;
			}

			if(_paylines != null)
					_slotPayline = _paylines.payline;
		}

		/// <summary>
		/// The previous current spin is promoted to last before dequeuing, because calcSpinData
		/// compares the new spin against it. Queue.Dequeue throws on an empty queue, so each call
		/// needs a spin queued earlier by addSpinData.
		/// </summary>
		public SpinData nextSpinData()
		{
			if(_currentSpinData != null)
			{
				_lastSpinData = _currentSpinData;
			}

			_currentSpinData = _spinDataQue.Dequeue();
			calcSpinData();

			return _currentSpinData;
		}

		/// <summary>
		/// Keeps the current spin as the end snapshot; does nothing before the first spin is
		/// consumed.
		/// </summary>
		public void setEndSpinData()
		{
			if(_currentSpinData != null)
			{
				_endSpinData = _currentSpinData;
			}
		}

		/// <summary>
		/// Derives display fields on the just-dequeued spin and updates GameUser. It runs once per
		/// spin from nextSpinData; totals are added to the existing values, so a second run on the
		/// same object would double them.
		/// </summary>
		private void calcSpinData()
		{
			if(_currentSpinData.pays != null)
			{
				// Line pays are added onto totalPay and oriPay: pays of 100 and 250 add 350.
				for(int i = 0; i < _currentSpinData.pays.Length; i++)
				{
					_currentSpinData.totalPay += _currentSpinData.pays[i].pay;
					_currentSpinData.oriPay += _currentSpinData.pays[i].oripay;
				}
			}

			// During free spins, freespinPay starts as this spin's total; the previous free spin's
			// pay is added further down.
			if(_currentSpinData.freespin > 0)	//freespin 일때
			{
				_currentSpinData.freespinPay = _currentSpinData.totalPay;
			}

			//레벨, 승수 체크
			int lastLevel = 0;
			if(_lastSpinData == null)	// 슬롯 최초 접속시에는 로비에서 원하는 정보를 저장해놓고 비교 스핀, 레벨 받아온다.
			{
				lastLevel = GameUser.Instance.Level;
			}
			else
			{
				lastLevel = _lastSpinData.level;
			}
			
			//배승 변동 체크
			if(_lastSpinData == null)
			{
				_currentSpinData.isChangeMultiplier = false;
			}
			else if (_lastSpinData != null && _lastSpinData.multiplier < 1)
			{
				_lastSpinData.multiplier = GameUser.Instance.Multiplier;

				if ((int)GameUser.Instance.Multiplier != (int)_currentSpinData.multiplier)
				{
					_currentSpinData.isChangeMultiplier = true;
				}
					
			}
			else if((int)_lastSpinData.multiplier != (int)_currentSpinData.multiplier)
			{
				_currentSpinData.isChangeMultiplier = true;
			}

			// Only a positive multiplier is copied to GameUser, so a zero or negative value leaves
			// the user's multiplier as it was.
			if(_currentSpinData.multiplier > 0)
			{
				GameUser.Instance.Multiplier = _currentSpinData.multiplier;
			}

			//Levelup 레벨,경험치,보상 정보 세팅. response 값이 null 일수도 있음.
			if(_currentSpinData.nextxp > 0)
			{
				GameUser.Instance.Xp = _currentSpinData.xp;
				GameUser.Instance.XpNext = _currentSpinData.nextxp;
				GameUser.Instance.Level = _currentSpinData.level;
			}

			// A positive reward marks a level-up; otherwise Levelup is explicitly reset to false.
			if(_currentSpinData.reward > 0)
			{
				_currentSpinData.Levelup = true;
				GameUser.Instance.LevelReward = _currentSpinData.nextreward;
			}
			else
			{
				_currentSpinData.Levelup = false;
			}

			// Everything below needs a previous spin to compare with.
			if(_lastSpinData == null) return;
			
			//프리스핀 재시작 정보 처리
			if(_currentSpinData.freespin > 0 && _currentSpinData.freespin > _lastSpinData.freespin &&
				!_currentSpinData.initFreeSpin && !_currentSpinData.isChoice)
			{
				_currentSpinData.isReinitFreeSpin = true;
				_currentSpinData.rependingcnt = _currentSpinData.freespin - _lastSpinData.freespin;
			}
			else
			{
				_currentSpinData.isReinitFreeSpin = false;
				_currentSpinData.rependingcnt = 0;
			}

			// Accumulates free-spin winnings across consecutive free spins: a previous freespinPay
			// of 400 plus this spin's 150 gives 550.
			if(_currentSpinData.freespin > 0 && _lastSpinData.freespin > 0)
			{
				_currentSpinData.freespinPay += _lastSpinData.freespinPay;
			}

			//레벨업 베팅구간 변경확인
			if (_currentSpinData.Levelup && _currentSpinData.level < LevelBetRange.Length && 
				LevelBetRange[_currentSpinData.level-1] != LevelBetRange[_currentSpinData.level])
			{
				_currentSpinData.isChangeBetRange = true;
			}

			//새로운 슬롯 잠금해제, 다음 잠금해제 슬롯 이미지 캐싱
			if (_currentSpinData.Levelup)
			{
				CacheUnlockImage();

				var dic = _slotList;
				foreach(KeyValuePair<int, SlotData> keyVal in dic)  
				{
					SlotData data = keyVal.Value;
					if(data == null)
						continue;

					if(data.level == GameUser.Instance.Level && data.slock && !data.iscomingsoon)
					{
						data.slock = false;
						data.slotState = SlotState.UNLOCK;
						// Mystery slots are reported through MysteryKind and all others through
						// UnLockKind.
						if(!data.ismystery)
						{
							_currentSpinData.UnLockKind = data.kind;
						}
						else
						{
							_currentSpinData.MysteryKind = data.kind;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Finds the first locked slot one level above the user and starts loading its unlock image
		/// into an Image on a new GameObject. Slot kind 12 requests CDN_URL +
		/// "/images/slotlock/Unlock_12.png" with LoadNormalImage's defaults.
		/// </summary>
		public void CacheUnlockImage()
		{
			var dic = _slotList;
			foreach(KeyValuePair<int, SlotData> keyVal in dic)  
			{
				SlotData data = keyVal.Value;
				if(data == null)
					continue;

				if(data.level == GameUser.Instance.Level + 1 && data.slock)
				{
					var b = new GameObject();
					Image image =  b.AddComponent<Image>();
					CImageManager.Instance.LoadNormalImage( Instance.CDN_URL + "/images/slotlock/Unlock_"  + data.kind + ".png", image.GetComponent<Image>(), LoadImage);
					break;
				}
			} //foreach

		}

		private void LoadImage(string url, Image target, Texture2D texture)
		{
		}

		public GameUser GetMe()
		{
			return GameUser.Instance;
		}
	}
}
