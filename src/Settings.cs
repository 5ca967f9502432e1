/*
 * Two types. Settings is a lazily created singleton that reads and writes PlayerPrefs under fixed
 * key names with per-key defaults. SharedData is a MonoBehaviour that, on Start, tunes input and
 * screen behaviour and caches the app's singleton managers for lookup. PlayerPrefs persists every
 * Settings value, so each getter returns the stored value or its default. Several methods take the
 * key itself as an argument, sharing one key space with the constants. Flags are stored as ints
 * rather than bools.
 */
using UnityEngine;
using System.Text;

namespace SytaTo
{
public class Settings
{
	const string LOG_TAG = "Settings";

	/// <summary>
	/// Key names in PlayerPrefs; changing a value here leaves data saved under the old name unread.
	/// </summary>
	public const string ASSETBUNDLE_VERSION = "AssetBundleVersion";
	public const string INSTALL_ONCE = "InstallOnce";
	public const string INSTALL_ONCE_NANI = "InstallOnce_Nani";

	public const string FACEBOOK_USER = "FacebookUser";
	public const string GUEST_ID = "GuestId";
	public const string USER_ID = "UserId";
	public const string USER_LEVEL = "UserLevel";
	public const string LAST_LOGIN = "LastLogin";
	public const string SESSION_ID = "SessionId";
	public const string PUSH_ID = "PushId";

	public const string PUSH_ENABLE = "PushEnable";
	public const string SOUND_EFFECT_ENABLE = "EffectEnable";
	public const string SOUND_BGM_ENABLE = "BGMEnable";
	public const string SOUND_EFFECT_VOLUME = "SoundVolume";
	public const string SOUND_BGM_VOLUME = "MusicVolume";
	public const string SOUND_INSTRUCTION_VOLUME = "ShowInstruction";
	public const string TOURNAMENT_ENABLE = "Tournament";

	public const string FREESPIN_INDEX = "FreespinIndex";
	public const char FILL_CHAR = '*';

	public const string ASSET_BUNDLE_META_VERSION = "";

	public const string RATEUS_STORE = "RateUsStore";

	public const string SLOT_PLAYED_LAST = "SlotPlayedLastLocation";

	public const string SLOT_PLAYED_KIND = "SlotPlayedLastKind";

	public const string BINGO_MAXDRAWS_NOTI = "BingoMaxDrawsNoti";

	/// <summary>
	/// Public and assignable, so other code can replace the object that Instance returns.
	/// </summary>
	public static  Settings _instance;

	/// <summary>
	/// Created on first access, which also runs Init; later accesses return the same object.
	/// </summary>
	public static Settings Instance {
        get {
            if (_instance != null)
                return _instance;

            if (_instance == null) {
                _instance = new Settings ();
                _instance.Init ();
            }

            return _instance;
        }
    }

    void Init ()
    {
		CheckPrefsLimit(100000, 1000000000);
    }

	public void CheckPrefsLimit(int byteIncrement = 100000, int upperLimitBytes = 1000000000)
	{
	}
	/// <summary>
	/// Determines whether bingo[Max Draws] is Notification.
	/// </summary>
	/// <returns><c>true</c> if this instance is bingo max draws noti; otherwise, <c>false</c>.</returns>
	public bool IsBingoMaxDrawsNoti(){
		// A missing key reads as 0, so with nothing stored the difference is the whole current
		// timestamp.
		int prevDrawTime = PlayerPrefs.GetInt(BINGO_MAXDRAWS_NOTI,0);
		// Truncated to int so it matches the int stored in PlayerPrefs.
		int nowDrawTime = (int)SytaTo.TimeUtil.GetTimeStamp(true);

		int timeDefference = nowDrawTime - prevDrawTime;


		// 현재 시간과 마지막 드로잉시간의 차가 24시간(23:20).
		if (timeDefference >= 83600) {
			PlayerPrefs.SetInt(BINGO_MAXDRAWS_NOTI, nowDrawTime);
			return true;
		}

		return false;

	}

	/// <summary>
	/// install once.
	/// </summary>
	public void SetInstallOnce_Nani()
	{
		// Stored as 1; GetInstallOnce_Nani returns 0 until this has run.
		PlayerPrefs.SetInt(INSTALL_ONCE_NANI, 1);
	}

	public int GetInstallOnce_Nani()
	{
		return PlayerPrefs.GetInt (INSTALL_ONCE_NANI, 0);
	}

	/// <summary>
	/// install once.
	/// </summary>
	public void SetInstallOnce()
	{
		PlayerPrefs.SetInt(INSTALL_ONCE, 1);
	}

	public int GetInstallOnce()
	{
		return PlayerPrefs.GetInt (INSTALL_ONCE, 0);
	}

	/// <summary>
	/// asset bundle version.
	/// </summary>
	public void SetAssetBundleVersion(int version)
	{
		PlayerPrefs.SetInt(ASSETBUNDLE_VERSION, version);
	}

	public int GetAssetBundleVersion()
	{
		// 0 when no version was ever stored.
		return PlayerPrefs.GetInt (ASSETBUNDLE_VERSION, 0);
	}

	/// <summary>
	/// The slot name itself is the PlayerPrefs key, so slot names must differ from the other keys
	/// this class uses.
	/// </summary>
	public void SetLastSlotGameTime(string slotName){
		int nowDrawTime = (int)SytaTo.TimeUtil.GetTimeStamp(true);
		PlayerPrefs.SetInt (slotName, nowDrawTime);
	}
	/// <summary>
	/// Returns 0 for a slot never recorded.
	/// </summary>
	public int GetLastSlotGameTime(string slotName){
		return PlayerPrefs.GetInt (slotName, 0);
	}

	/// <summary>
	/// 2장 이상 new인 슬롯을 플레이 할 경우 저장 (슬롯의 신작신 표시를 위해서)
	/// </summary>
	/// <param name="location">Location.</param>
	public void SetLastSlotStageLocation(int location)
	{
		PlayerPrefs.SetInt(SLOT_PLAYED_LAST, location);
	}

	public int GetLastSlotStageLocation()
	{
		return PlayerPrefs.GetInt (SLOT_PLAYED_LAST, 0);
	}



	public void SetLastSlotKind(int kind)
	{
		PlayerPrefs.SetInt(SLOT_PLAYED_KIND, kind);
	}

	public int GetLastSlotKind()
	{
		return PlayerPrefs.GetInt (SLOT_PLAYED_KIND, 0);
	}



	/// <summary>
	/// 설정.
	/// </summary>
	/// <param name="name">Name.</param>
	public bool HasSetting(string name)
	{
		// Tells a missing key apart from one stored with the getter default, which GetSettingInt,
		// GetSettingFloat and GetSettingString cannot do.
		return PlayerPrefs.HasKey (name);
	}
	public void SetSetting(string name, int val)
	{
		PlayerPrefs.SetInt (name, val);
	}

	public void SetSetting(string name, float val)
	{
		PlayerPrefs.SetFloat (name, val);
	}

	public void SetSetting(string name, string val)
	{
		PlayerPrefs.SetString (name, val);
	}

	/// <summary>
	/// Missing keys read as 0 here, 0 for floats and the empty string for strings.
	/// </summary>
	public int GetSettingInt(string name)
	{
		return PlayerPrefs.GetInt (name, 0);
	}

	public float GetSettingFloat(string name)
	{
		return PlayerPrefs.GetFloat (name, 0);
	}

	public string GetSettingString(string name)
	{
		return PlayerPrefs.GetString (name, string.Empty);
	}

	/// <summary>
	/// store 계정의 rateus
	/// </summary>
	public void SetRateUsStore(int active)
	{
		PlayerPrefs.SetInt (RATEUS_STORE, active);
	}

	public int GetRateUsStore()
	{
		// Uses the PlayerPrefs overload without a default, which returns 0 for a missing key.
		return PlayerPrefs.GetInt (RATEUS_STORE);
	}

	/// <summary>
	/// session id.
	/// </summary>
	public void SetSessionId(string userId, string sessId)
	{
		// The user id is the key, so each user keeps a separate session id and an unknown user
		// reads as empty.
		PlayerPrefs.SetString (userId, sessId);
	}

	public string GetSessionId(string userId)
	{
		return PlayerPrefs.GetString (userId, string.Empty);
	}

	/// <summary>
	/// Stores 0 when called without an argument.
	/// </summary>
	public void SetLastLogin(int time = 0)
	{
		PlayerPrefs.SetInt (LAST_LOGIN, time);
	}

	public int GetLastLogin()
	{
		return PlayerPrefs.GetInt (LAST_LOGIN, 0);
	}

	/// <summary>
	/// facebook user.
	/// </summary>
	public void SetFacebookUser(int fbuser)
	{
		PlayerPrefs.SetInt (FACEBOOK_USER, fbuser);
	}

	public int GetFacebookUser()
	{
		return PlayerPrefs.GetInt (FACEBOOK_USER, 0);
	}

	/// <summary>
	/// guest id.
	/// </summary>
	public void SetGuestId(string id)
	{
		PlayerPrefs.SetString (GUEST_ID, id);
	}

	public string GetGuestId()
	{
		// Missing guest and user ids read as the string "0", not as empty.
		return PlayerPrefs.GetString(GUEST_ID, "0");
	}

	/// <summary>
	/// user id.
	/// </summary>
	public void SetUserId(string id)
	{
		PlayerPrefs.SetString (USER_ID, id);
	}

	public string GetUserId()
	{
		return PlayerPrefs.GetString (USER_ID, "0");
	}

	/// <summary>
	/// push id.
	/// </summary>
	public void SetPushId(string id)
	{
		PlayerPrefs.SetString (PUSH_ID, id);
	}

	public string GetPushId()
	{
		// No default given, so a missing push id reads as the empty string.
		return PlayerPrefs.GetString (PUSH_ID);
	}

	public void SetUserLevel(int level)
	{
		PlayerPrefs.SetInt (USER_LEVEL, level);
	}

	public int GetUserLevel()
	{
		return PlayerPrefs.GetInt (USER_LEVEL, 0);
	}

	/// <summary>
	/// push.
	/// </summary>
	public void SetPushEnable(int onoff)
	{
		PlayerPrefs.SetInt (PUSH_ENABLE, onoff);
	}

	public int GetPushEnable()
	{
		// Push, sound and tournament switches default to 1 (on) until set.
		return PlayerPrefs.GetInt (PUSH_ENABLE, 1);
	}

	/// <summary>
	/// sound effect.
	/// </summary>
	public void SetSoundEffectEnable(int onoff)
	{
		PlayerPrefs.SetInt (SOUND_EFFECT_ENABLE, onoff);
	}

	public int GetSoundEffectEnable()
	{
		return PlayerPrefs.GetInt (SOUND_EFFECT_ENABLE, 1);
	}

	/// <summary>
	/// sound bgm.
	/// </summary>
	public void SetSoundBGMEnable(int onoff)
	{
		PlayerPrefs.SetInt (SOUND_BGM_ENABLE, onoff);
	}

	public int GetSoundBGMEnable()
	{
		return PlayerPrefs.GetInt (SOUND_BGM_ENABLE, 1);
	}

	/// <summary>
	/// sound bgm volume.
	/// </summary>
	public void SetSoundBGMVolume(int volume)
	{
		PlayerPrefs.SetInt (SOUND_BGM_VOLUME, volume);
	}

	public int GetSoundBGMVolume()
	{
		// Volumes default to 100 when unset.
		return PlayerPrefs.GetInt (SOUND_BGM_VOLUME, 100);
	}

	/// <summary>
	/// sound effect volume.
	/// </summary>
	public void SetSoundEffectVolume(int volume)
	{
		PlayerPrefs.SetInt (SOUND_EFFECT_VOLUME, volume);
	}

	public int GetSoundEffectVolume()
	{
		return PlayerPrefs.GetInt (SOUND_EFFECT_VOLUME, 100);
	}

	/// <summary>
	/// show instruction.
	/// </summary>
	public void SetSoundShowInstruction(int show)
	{
		// Stored under the "ShowInstruction" key and, like the volumes, defaults to 100.
		PlayerPrefs.SetInt (SOUND_INSTRUCTION_VOLUME, show);
	}

	public int GetSoundShowInstruction()
	{
		return PlayerPrefs.GetInt (SOUND_INSTRUCTION_VOLUME, 100);
	}

	/// <summary>
	/// tourney notification.
	/// </summary>
	public void SetTourneyEnable(int onoff)
	{
		PlayerPrefs.SetInt (TOURNAMENT_ENABLE, onoff);
	}

	public int GetTourneyEnable()
	{
		return PlayerPrefs.GetInt (TOURNAMENT_ENABLE, 1);
	}
}

/// <summary>
/// Holds references to the app-wide manager singletons, captured in Start and exposed through
/// read-only properties; the properties return null until Start has run.
/// </summary>
public class SharedData : MonoBehaviour {

	FacebookManager _facebookManager;
	CPushManager _pushManager;
	CLoginManager _loginManager;
	CGameManager _gameManager;
	CStoreManager _storeManager;
	CSceneManager _sceneManager;
	CProtocolManager _protocolManager;
	FireBaseManager _firebaseManager;
	AppsFlyerManager _appsManager;

	public FacebookManager FacebookManager { get { return _facebookManager; } }

	public CPushManager PushManager { get { return _pushManager; } }

	public CLoginManager LobinManager { get { return _loginManager; } }

	public CGameManager GameManager { get { return _gameManager; } }

	public CStoreManager StoreManager { get { return _storeManager; } }

	public CProtocolManager ProtocolManager { get { return _protocolManager; } }

	public FireBaseManager FirebaseManager { get { return _firebaseManager; } }

	void Init()
	{
		int POINT_THRESHOLD_INCHES = 6;

		//이 공식은 다를 수 있음.
		int DEFAULT_SCREEN_DPI = 210;

		int pixelDragThreshold = 0;

		// Integer math: 6 * dpi / 210 gives 12 at 420 dpi and 4 at 160 dpi, and a Screen.dpi of 0
		// gives 0.
		pixelDragThreshold = POINT_THRESHOLD_INCHES * (int)Screen.dpi / DEFAULT_SCREEN_DPI;

		UnityEngine.EventSystems.EventSystem eventSystem = GetComponent<UnityEngine.EventSystems.EventSystem> ();

		// Applied only when an EventSystem sits on the same GameObject.
		if(eventSystem)
		{
			eventSystem.pixelDragThreshold = pixelDragThreshold;
		}



		Logger.Log ("SharedData::Init","Awake");
		// Each manager is read once from its Instance property, in this order; the properties
		// above return these cached values.
		_facebookManager = FacebookManager.Instance;
		_pushManager = CPushManager.Instance;
		_loginManager = CLoginManager.Instance;
		_gameManager = CGameManager.Instance;

		_storeManager = CStoreManager.Instance;
		_sceneManager = CSceneManager.Instance;
		_protocolManager = CProtocolManager.Instance;
		_firebaseManager = FireBaseManager.Instance;
		_appsManager = AppsFlyerManager.Instance;



		// Disables multi-touch input; a sleepTimeout of -1 (SleepTimeout.NeverSleep) keeps the
		// screen from dimming while the app runs.
		Input.multiTouchEnabled = false;
		Screen.sleepTimeout = -1;
	}

	// Use this for initialization
	void Start () {
		// Init runs in Start, so code running before this Start sees null manager properties.
		Init ();
	}

	void OnDestory()
	{
		_facebookManager = null;
		_pushManager = null;
		_loginManager = null;
		_gameManager = null;
		_storeManager = null;
		_sceneManager = null;
		_protocolManager = null;
	}
}

}
