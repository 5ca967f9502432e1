/*
 * Drives the settings popup. Start fills in the player's ID, wires the buttons and toggles to
 * their handlers, and builds either the guest or the signed-in profile section before marking the
 * layer initialized. Toggle handlers persist the push, sound-effect and music choices and send
 * analytics events, while the link buttons play a click sound and open external pages. Turning
 * push off is not stored at once: it opens a notice popup and only commits when that popup reports
 * back through OnClosedPushNoticeLayer. Buttons that lead to other popups hide this layer and
 * create the next one under the scene's PopUI root.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace SytaTo
{
public class CSettingLayer : CPopupLayer
{
    public delegate void OnEventEntryCallback(PointerEventData data);

    /// <summary>
    /// Stays false while Start runs, so toggle callbacks fired when InitToggles sets isOn can tell
    /// setup from a user change. OnPushEnableChanged relies on it to skip the push-off notice
    /// during setup.
    /// </summary>
    private bool _initialize;

    private Toggle _fullScreen;
    /// <summary>
    /// Holds Screen.fullScreen as read in OnPointerDown before it is flipped, that is, the mode the
    /// screen is leaving. UpdateFullScreenUI uses it to pick which icon to show.
    /// </summary>
    private bool _isFullMode;

    private GameObject _fsOn;
    private GameObject _fsOff;

    // Use this for initialization
    void Start () {
        _initialize = false;

        GameObject objectAppID = ObjectUtil.Find(this.gameObject, "AppID");
        Text txtID = ObjectUtil.Find(objectAppID, "Text").GetComponent<Text>();
        txtID.text = GameUser.Instance.Id;

        InitButtons();
        InitToggles();

		InitMobile();

        // Set last, so any handler triggered inside the Init calls above still sees false.
        _initialize = true;
    }

    private void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, OnEventEntryCallback call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        // The listener receives BaseEventData and casts it to PointerEventData, so it suits
        // pointer event types; an entry for a non-pointer event would throw InvalidCastException
        // when fired.
        entry.callback.AddListener(
            delegate(BaseEventData data){
            call((PointerEventData)data);
            }
        );
        trigger.triggers.Add(entry);
    }

    public override void OnButtonClose()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        // When GameKind is positive the close event is logged with 1 and that kind, otherwise with
        // 0 and 0. The full-screen log in UpdateFullScreenUI uses the same rule.
        if (CGameManager.Instance.GameKind > 0)
            AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "setting", "window", "close");
        else
            AppLogEvent.Instance.SendLogEvent(0, 0, "setting", "window", "close");

        Hide(false);
    }

    private void InitToggles()
    {
        Toggle pushToggle = ObjectUtil.Find(this.gameObject, "PushToggle").GetComponent<Toggle>();
        // The listener is attached before isOn is assigned, so if the stored value differs from
        // the toggle's current state the handler fires here during Start, with _initialize still
        // false.
        pushToggle.onValueChanged.AddListener(OnPushEnableChanged);
        // Stored flags are ints and only 1 counts as on, so any other stored value leaves the
        // toggle off.
        pushToggle.isOn = Settings.Instance.GetPushEnable()==1?true:false;

        Toggle soundToggle = ObjectUtil.Find(this.gameObject, "SoundToggle").GetComponent<Toggle>();
        soundToggle.onValueChanged.AddListener(OnSoundEffectEnableChanged);
        soundToggle.isOn = Settings.Instance.GetSoundEffectEnable()==1?true:false;

        Toggle musicToggle = ObjectUtil.Find(this.gameObject, "BGMToggle").GetComponent<Toggle>();
        musicToggle.onValueChanged.AddListener(OnSoundBGMEnableChanged);
        musicToggle.isOn = Settings.Instance.GetSoundBGMEnable()==1?true:false;
    }

    private void InitButtons()
    {
        Button needBtn = ObjectUtil.Find(this.gameObject, "NeedBT").GetComponent<Button>();
        needBtn.onClick.AddListener(OnButtonNeed);

        Button appPageBtn = ObjectUtil.Find(this.gameObject, "AppPageBT").GetComponent<Button>();
        appPageBtn.onClick.AddListener(OnButtonAppPage);

        Button termsBtn = ObjectUtil.Find(this.gameObject, "TermsofServiceBT").GetComponent<Button>();
        termsBtn.onClick.AddListener(OnButtonTerms);

        Button privacyBtn = ObjectUtil.Find(this.gameObject, "PrivacyPolicyBT").GetComponent<Button>();
        privacyBtn.onClick.AddListener(OnButtonPrivacy);

        Button rateUSBtn = ObjectUtil.Find(this.gameObject, "RateUSBT").GetComponent<Button>();
        rateUSBtn.onClick.AddListener(OnButtonRateus);

        Button updateBtn = ObjectUtil.Find(this.gameObject, "UpdateBT").GetComponent<Button>();
        updateBtn.onClick.AddListener(OnButtonUpdate);

        GameObject newBadge = ObjectUtil.Find(updateBtn.gameObject, "New");
        newBadge.SetActive(false);
        Text version = ObjectUtil.Find(updateBtn.gameObject, "Version").GetComponent<Text>();
        // Numeric comparison of each dot-separated part, so "1.10.0" is newer than "1.3.4".
        Version supportVersion;
        // A null or malformed SupportVersion fails TryParse and falls to the else branch. For
        // example, 1.3.5 shows the New badge and enables the button, while 1.3.4 or 1.3 does not,
        // since a missing build part compares lower.
        if (Version.TryParse(GameUser.Instance.SupportVersion, out supportVersion) && supportVersion > new Version("1.3.4"))
        {
            newBadge.SetActive(true);
            updateBtn.interactable = true;
            version.text = GameUser.Instance.SupportVersion;
        }
        else
        {
            updateBtn.interactable = false;
            version.text = "1.3.4";
        }
        // Called in both branches, after this layer's own badge state is set.
        CTopScene.Instance.RefreshNewVersionBadge();
        
		GameObject copyBtn = ObjectUtil.Find(this.gameObject, "CopyBT");
		GameObject balloon = ObjectUtil.Find(copyBtn, "TextBalloon");
        // The copy confirmation balloon starts hidden; OnButtonCopyId shows it for two seconds.
        balloon.SetActive(false);

        Button cpBtn = copyBtn.GetComponent<Button>();
        cpBtn.onClick.AddListener(OnButtonCopyId);
    }

    private void OnButtonCopyId()
    {
        GameObject copyBtn = ObjectUtil.Find(this.gameObject, "CopyBT");
        GameObject balloon = ObjectUtil.Find(copyBtn, "TextBalloon");
        // Uses the Android JNI bridge: the current activity is taken from UnityPlayer, and the
        // clipboard call is posted to that activity's UI thread through runOnUiThread.
        var commonClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = commonClass.GetStatic<AndroidJavaObject>("currentActivity");
        var SDKAPI = new AndroidJavaClass("com.lantavex.sytatoslots.MainActivity");
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                if(SDKAPI != null)
                {
                    SDKAPI.CallStatic("CopyTextToClipBoard", GameUser.Instance.Id);
                }
            }));

        // The balloon is shown right away, without waiting for the posted clipboard call to run.
        balloon.SetActive(true);
        // DOTween's DelayedCall hides it after 2 seconds, and each click schedules its own hide.
        DOVirtual.DelayedCall(2.0f, ()=>{
            balloon.SetActive(false);
        });
    }
    
    private void OnButtonUpdate()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        // Update and Rate Us open the same store listing.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.lantavex.sytatoslots");
    }

    private void OnButtonRateus()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.lantavex.sytatoslots");
    }

    private void OnButtonNeed()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        // This layer is hidden before the support popup is created. Init is called before Show, so
        // the popup's SEND controls are set up when it appears.
        Hide(true);

        CSupportLayer supportLayer = CPopupManager.Instance.CreateSupportPopup(CTopScene.Instance.PopUI, false);
        supportLayer.Init(CSupportLayer.SupportType.SEND);
        supportLayer.Show(CTopScene.Instance.PopUI, true);
    }

    private void OnButtonAppPage()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        AppLogEvent.Instance.ActionSettingAppPage();

        Application.OpenURL("https://social.example/slotspage");
    }

    private void OnButtonTerms()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        AppLogEvent.Instance.ActionSettingsTerms();

        Application.OpenURL("https://legal.example/service/terms.php");
    }

    private void OnButtonPrivacy()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
        AppLogEvent.Instance.ActionSettingsPrivacy();

        Application.OpenURL("https://legal.example/service/privacy.php");
    }

	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Swaps the on and off icons based on _isFullMode. When the screen was full before the flip,
    /// the off icon is shown and a full_screen click is logged with the same GameKind rule as
    /// OnButtonClose.
    /// </summary>
    private void UpdateFullScreenUI()
    {
        if (_isFullMode)
        {
            _fsOn.SetActive(false);
            _fsOff.SetActive(true);

            if (CGameManager.Instance.GameKind > 0)
                AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "setting", "full_screen", "clicked");
            else
                AppLogEvent.Instance.SendLogEvent(0, 0, "setting", "full_screen", "clicked");
        }
        else
        {
            _fsOn.SetActive(true);
            _fsOff.SetActive(false);
        }
    }

    private void OnButtonFullScreen()
    {
        UpdateFullScreenUI();
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Reads the current mode first and then sets the opposite, so _isFullMode keeps the
        // pre-click value.
        _isFullMode = Screen.fullScreen;
        if (_isFullMode)
            Screen.fullScreen = false;
        else
            Screen.fullScreen = true;
    }

    private void InitMobile()
    {
        string _userId = GameUser.Instance.Id;
        string _profileUrl = GameUser.Instance.PictureUrl;
        bool isGuest = GameUser.Instance.IsGuest();

        GameObject userObj = ObjectUtil.Find(this.gameObject, "User");
        GameObject guestObj = ObjectUtil.Find(this.gameObject, "Guest");
        // Guests see only a connect button that opens sign-in; signed-in users see their picture,
        // their name and a sign-out button.
        if (isGuest == true)
        {
            userObj.SetActive(false);
            guestObj.SetActive(true);

            Button connectBtn = ObjectUtil.Find(guestObj, "ConnectBtn").GetComponent<Button>();
            connectBtn.onClick.AddListener(OnButtonFBConnect);
        }
        else
        {
            userObj.SetActive(true);
            guestObj.SetActive(false);

            // profile
            GameObject profileText = ObjectUtil.Find(userObj, "Profile");
            GameObject mask = ObjectUtil.Find(profileText, "Mask");
            Image profileImage = ObjectUtil.Find(mask, "ProfileImage").GetComponent<Image>();
            // The picture is requested by user ID, with LoadImage as the callback that applies it
            // to profileImage.
            CImageManager.Instance.LoadFriendImage(_userId, profileImage, LoadImage);

            // name
            Text nameText = ObjectUtil.Find(userObj, "Name").GetComponent<Text>();
            nameText.text = GameUser.Instance.Name;

            Button signOutBtn = ObjectUtil.Find(userObj, "BT_Signout").GetComponent<Button>();
            signOutBtn.onClick.AddListener(OnButtonSignOut);
        }
    }

    /// <summary>
    /// Builds the same profile picture and name as the signed-in branch of InitMobile, but under a
    /// Frame object and with no guest handling.
    /// </summary>
    private void InitWebGL()
    {
        string _userId = GameUser.Instance.Id;
        string _profileUrl = GameUser.Instance.PictureUrl;

        GameObject frame = ObjectUtil.Find(this.gameObject, "Frame");

        // profile
        GameObject profileText = ObjectUtil.Find(frame, "Profile");
        GameObject mask = ObjectUtil.Find(profileText, "Mask");
        Image profileImage = ObjectUtil.Find(mask, "ProfileImage").GetComponent<Image>();
        CImageManager.Instance.LoadFriendImage(_userId, profileImage, LoadImage);

        // name
        Text nameText = ObjectUtil.Find(profileText, "Name").GetComponent<Text>();
        nameText.text = GameUser.Instance.Name;
    }

    private void LoadImage(string url, Image target, Texture2D texture)
    {
        // A null texture leaves the current image as it is. Otherwise a sprite spanning the whole
        // texture with a centred pivot replaces what the Image shows through overrideSprite,
        // leaving its sprite field unchanged.
        if(texture!=null)
            target.overrideSprite = Sprite.Create( texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f,0.5f) );
    }

    public void OnButtonSignOut()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        Hide(true);
        CSignOutLayer signOutLayer = CPopupManager.Instance.CreateSignOutPopup(CTopScene.Instance.PopUI, false);
        signOutLayer.Show(CTopScene.Instance.PopUI, true);
    }

    public void OnButtonFBConnect()
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        Hide(true);
        CSignInLayer signInLayer = CPopupManager.Instance.CreateSignInPopup(CTopScene.Instance.PopUI, false);
        signInLayer.Show(CTopScene.Instance.PopUI, true);
    }

    public void OnPushEnableChanged(bool isOn)
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        // Turning push on commits immediately, including during Start when the toggle is set from
        // a stored 1.
        if(isOn == true)
        {
            Settings.Instance.SetPushEnable(1);
            CPushManager.Instance.RegisterPushDevice();
            CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserUpdate);

            AppLogEvent.Instance.ActionSettingsPush(1);
        }
        else if(_initialize == true)
        {
            CloseButton.enabled = false;

            // single push cancel notice
            CPushNoticeLayer pushNoticeLayer = CPopupManager.Instance.CreatePushNoticePopup(CTopScene.Instance.PopUI, true);
            pushNoticeLayer.SetParentLayer(this);
            // The notice's plain close uses this layer's close callback from the base class, while
            // its more callback reports the user's choice.
            pushNoticeLayer.SetCloseCallback(GetCloseCallback());
            pushNoticeLayer.SetMoreCallback(OnClosedPushNoticeLayer);
            pushNoticeLayer.Show(CTopScene.Instance.PopUI, false);
        }
    }

    private void OnClosedPushNoticeLayer(bool turnon)
    {
        CloseButton.enabled = true;

        if (turnon == true)
        {
            Toggle pushToggle = ObjectUtil.Find(this.gameObject, "PushToggle").GetComponent<Toggle>();
            // Setting isOn back to true fires OnPushEnableChanged(true) through the listener,
            // which stores 1 and registers the device again.
            pushToggle.isOn = true;
        }
        else
        {
            // Declining push is persisted as 0 and sent to the server only here.
            Settings.Instance.SetPushEnable(0);
            CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserUpdate);

            AppLogEvent.Instance.ActionSettingsPush(0);
        }
    }

    public void OnSoundEffectEnableChanged(bool isOn)
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        if(isOn == true)
        {
            SoundPlayer.Instance.SetEffectEnable(1);
        }
        else
        {
            SoundPlayer.Instance.SetEffectEnable(0);
        }

        // Logs 1 for on and 0 for off; the music toggle below follows the same pattern.
        AppLogEvent.Instance.ActionSettingsEffects(isOn==true?1:0);
    }

    public void OnSoundBGMEnableChanged(bool isOn)
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        if(isOn == true)
        {
            SoundPlayer.Instance.SetBGMEnable(1);
        }
        else
        {
            SoundPlayer.Instance.SetBGMEnable(0);
        }

        AppLogEvent.Instance.ActionSettingsBGM(isOn==true?1:0);
    }

    public void OnSoundTourneyEnableChanged(bool isOn)
    {
        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

        if(isOn == true)
        {
            // Unlike push, the tourney flag is stored through Settings without a server request or
            // analytics event.
            Settings.Instance.SetTourneyEnable(1);
        }
        else
        {
            Settings.Instance.SetTourneyEnable(0);
        }
    }
}

}
