using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using DG.Tweening;
#if UNITY_FACEBOOK
using Facebook.Unity;
#endif

namespace SytaTo
{
    public class CLoginScene : MonoBehaviour
    {
        private const string LOG_TAG = "LoginScene";

        private GameObject _login;
        private Image _bg;
        private GameObject _loginBar;
        private Button _btnGuest;
        private Button _btnFacebook;

        private GameObject _loadingBar;
        private Text _loadingText;
        private string _curLoadingText = string.Empty;
        private GameObject _progressBar;
        private Image _progressImage;
        private Text _progressPercent;
        private RectTransform _progressBarRect;
        private float _progressBarWidth;
        // 2017 04 28 Error Layer 오류시 한군데로 모아두기 용
        private GameObject _popUI;
        private CMaintenanceLayer _maintenanceLayer;
        private CUpdateAppLayer _updateAppLayer;
        private CConnectLostLayer _connLostLayer;
        private CConnectProblemLayer _connProblemLayer;
        private CConnectFailLayer _connWaitLayer;
        private CExitAppLayer _exitAppLayer;

        private GameObject _waitSpinner;

        private bool _isLogin = false;
        private int _loginErrorCount = 0;
        private bool _isFacebook = false;
        private bool _isLoginStart = false;

        private const string ASSET_ALL_DOWNLOAD = "asset_all_download";
        private AssetBundleMeta _target = null;
        private AssetBundleMeta _target2 = null;
        private int _loadingProgress = 0;
        private int _initCount = 0;
        private List<string> _downloadFileList;
        private int _downloadFileIndex = 0;
        private float _totalProgress;
        private float _curProgress;
        private bool _initMetaFileFirst = false;
        private bool _downloadDone = false;
        private bool _replaceLobby = false;

        private const string CANVAS_BG_URL = "https://assets.example/images/canvas/loading_bg9.jpg";
        private const string LOADING_TEXT_01 = "TICKETING YOUR RIDE TO LAS VEGAS.";
        private const string LOADING_TEXT_02 = "THE PLANE TO LAS VEGAS IS DEPARTING SOON.";
        private const string LOADING_TEXT_03 = "WE HAVE ARRIVED AT LAS VEGAS.";
        private const string LOADING_TEXT_04 = "CASINO GRAND OPENING SOON.";

        private float _deltaTime = 0.0f;

        #region Network Check
        private float _startTime = 0.0f;
        private float _endTime = 0.0f;
        #endregion
        #region Loading ProgressBar
        private float _progressBarTime = 0.0f;
        #endregion
        #region DelegateEvent
        private void OnEnable()
        {
            HttpPool2.ShowConnectProblemPopup += ShowConnectProblemPopup;
            HttpPool2.ShowConnectLostPopup += ShowConnectLostPopup;

            HttpPool2.HideResponseDelay += HideResponseDelayPopup;
            HttpPool2.ShowResponseDelay += ShowResponseDelayPopup;
        }
        private void OnDisable()
        {
            HttpPool2.ShowConnectProblemPopup -= ShowConnectProblemPopup;
            HttpPool2.ShowConnectLostPopup -= ShowConnectLostPopup;

            HttpPool2.HideResponseDelay -= HideResponseDelayPopup;
            HttpPool2.ShowResponseDelay -= ShowResponseDelayPopup;
        }
        #endregion
        #region Utility(Option)
        /// <summary>
        /// 2017.06.20  Application.absoluteURL = 런타임 시점에 url 읽어오기(Web)
        /// </summary>
        private void InitApplicationLunchingURL()
        {
            string url = null;
            url = Application.absoluteURL;
            if (!string.IsNullOrEmpty(url))
            {
                //utf-8 decoding....
                string decodedUrl = WWW.UnEscapeURL(url);
                int appUrlEndIndex;
                //get appURL
                appUrlEndIndex = decodedUrl.IndexOf("?");
                if (appUrlEndIndex != -1)
                {
                    CGameManager.Instance.APP_URL = decodedUrl.Substring(0, appUrlEndIndex - 1);
                }
                else
                {
                    appUrlEndIndex = decodedUrl.LastIndexOf("/");
                    if (appUrlEndIndex != -1)
                    {
                        CGameManager.Instance.APP_URL = decodedUrl.Substring(0, appUrlEndIndex);
                    }
                }
                //getparameters
                Dictionary<string, string> parameters = StringUtil.ParseURLParameter(url);
                if (parameters != null && parameters.Count > 0)
                {
                    GameUser.Instance.SetAppLink(parameters);

                    foreach (var param in parameters)
                    {
                        if (param.Key == "reward_cat")
                        {
                            GameUser.Instance.RewardPopupEnable = true;
                            break;
                        }

                    }
                }
            }
        }
        #endregion

        #region Unity LifeCycle Event
        void Start()
        {
            // AppLog Event Send
            AppLogEvent.Instance.AppInitEvent();
            // GameUser Appliction URL...(2017.06.20)
            InitApplicationLunchingURL();
            // LoadingIcon Scene
            CSceneManager.Instance.CreateLoadingLayer(LoadingSceneType.EnterLobbyFromLogin);
            CSceneManager.Instance.ShowLoadingLayer(false);
            CGameManager.Instance.ClearAll();
            GameUser.Instance.Clear();
            GiftManager.Instance.Clear();

            CGameManager.Instance.GameKind = -1;
            CGameManager.Instance.Place = -1;

            CLoginManager.Instance.Init();

            _loginErrorCount = 0;
            _downloadFileList = new List<string>();
            _downloadFileIndex = 0;

            _login = GameObject.Find("Canvas");

            _loadingBar = ObjectUtil.Find(_login, "LoadingBar");
            _loadingText = ObjectUtil.Find(_loadingBar, "Text").GetComponent<Text>();
            _loadingText.text = string.Empty;
            GameObject curBar = ObjectUtil.Find(_loadingBar, "Percent");
            Text p0 = curBar.GetComponent<Text>();
            _progressPercent = ObjectUtil.Find(_loadingBar, "Percent").GetComponent<Text>();
            _progressPercent.text = "0%";
            _progressBar = ObjectUtil.Find(_loadingBar, "ProgressBar");
            _progressImage = ObjectUtil.Find(_progressBar, "Bar").GetComponent<Image>();
            _progressBarRect = _progressImage.GetComponent<RectTransform>();
            if (_progressBarWidth == 0)
                _progressBarWidth = _progressBarRect.rect.width;
            var width = 0;
            var height = _progressBarRect.rect.height;
            _progressBarRect.sizeDelta = new Vector2(width, height);

            _loginBar = ObjectUtil.Find(this.gameObject, "LoginBar");

            _btnGuest = ObjectUtil.Find(_login, "BT_Guest").GetComponent<Button>();
            _btnGuest.gameObject.AddComponent<RaycastFilter>();
            _btnFacebook = ObjectUtil.Find(_login, "BT_Facebook").GetComponent<Button>();
            _btnFacebook.gameObject.AddComponent<RaycastFilter>();

            _btnGuest.onClick.AddListener(onButtonGuest);
            _btnFacebook.onClick.AddListener(onButtonFacebook);

            InitButtonState();

            _popUI = ObjectUtil.Find(_login, "PopUI");
            _waitSpinner = CSceneManager.Instance.CreatePrefab(_popUI, "topframe", "SpinnerWait", true);
            _waitSpinner.transform.SetAsFirstSibling();
            _waitSpinner.SetActive(false);

            var conn1 = CPopupManager.Instance.CreatePrefab(_popUI, "commonpop", "ConnectFail");
            _connWaitLayer = conn1.AddComponent<CConnectFailLayer>();
            conn1.transform.SetAsFirstSibling();

            _initCount = 0;
            _downloadDone = false;
            _replaceLobby = false;
            _totalProgress = 0.0f;
            _curProgress = 0.0f;
            _loadingBar.SetActive(false);
            AssetBundleManager.Instance.SetCallback(NormalCallback, DelayCallback, ProblemCallback);

            CWebProtocolParser.LoadSlotListFromJson();

            if (GameUser.Instance.IsFBMerge)
            {
                AutoLoginMobile();
            }
            else
            {
                // AOS - LoginBar(Token Access, User)
                InitButtonState();
                // EditorScene일 경우 처리방안
                AutoLoginCheck();
            }
        }

        private void LoadImage(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        void Update()
        {
            /// AndroidExit
            if (Application.platform == RuntimePlatform.Android)
            {
                if (_target == null && _target2 == null)
                {
                    if (Input.GetKey(KeyCode.Escape))
                    {
                        CreateAndroidExitLayer();
                        if (_exitAppLayer.isActive() == false)
                        {
                            _exitAppLayer.Show(_popUI);
                        }
                    }
                }
            }
            if (Time.time > _deltaTime)
            {
                _deltaTime = Time.time + 0.2f;
                if (_isLoginStart || _isLogin)
                    PlayLoadingText();
            }

            DownloadCheck();

            if (_downloadDone)
            {
                if (_replaceLobby == false)
                {
                    _downloadDone = false;
                    _replaceLobby = true;
                    SetProgressBar(100, true);
                    _waitSpinner.SetActive(true);
                    /// ReplaceLobbyScene....
                    CSceneManager.Instance.ReplaceLobbyScene(null);
                }
            }
        }

        private void DownloadCheck()
        {
            if (_target != null)
            {
                SetProgressBar(_target.progress);
                if (_target.IsDownloaded())
                {
                    HideResponseDelayPopup();

                    if (_target.GetState() == DownloadState.ERROR)
                    {
                        _target = null;
                        _downloadFileIndex = 0;
                        _target = GetNextAssetBundle();
                    }
                    else
                    {
                        _target = null;

                        if (_downloadFileIndex < _downloadFileList.Count)
                        {
                            SetProgressBar(1, true);
                            _target = GetNextAssetBundle();
                        }
                        else
                        {
                            SetProgressBar(100, true);
                            _endTime = Time.realtimeSinceStartup - _startTime;
                            AppLogEvent.Instance.LoadEvent(_endTime, true);
                            _downloadDone = true;
                        }
                    }
                }
                else if (_target.GetState() == DownloadState.ERROR)
                {
                    _target = null;
                    _downloadFileIndex = 0;
                    _target = GetNextAssetBundle();
                }
            }
        }

        private void PlayLoadingText()
        {
        }
        private void SetProgressBar(float progress, bool _complete = false)
        {
            int _progress = (int)progress;
            #region ProgressBar
            if (Time.time > _progressBarTime && _downloadFileList.Count > 0)
            {
                _progressBarTime = Time.time + 0.001f;
                if (_complete)
                {
                    _totalProgress = (float)_downloadFileIndex / _downloadFileList.Count;
                    _curProgress = _totalProgress;
                    if (_progress == 100)
                        _progressPercent.text = "100%";
                }
                else
                {
                    _totalProgress = (_downloadFileIndex - 1) + progress;
                    _curProgress = _totalProgress / _downloadFileList.Count;
                    if (_progress == 0)
                        _progressPercent.text = "0%";
                }

                int _curProgressIntValue = (int)(_curProgress * 100);
                if (_curProgressIntValue > 0)
                {
                    _progressPercent.text = $"{_curProgressIntValue:###}%";
                }

                /// 로딩 Progress BarWidth...(width * _curProgress)
                var width = _progressBarWidth * _curProgress;
                var height = _progressBarRect.rect.height;
                _progressBarRect.sizeDelta = new Vector2(width, height);

                #region LodingText
                if (_curProgressIntValue >= 0 && _curProgressIntValue <= 25)
                {
                    _loadingText.text = LOADING_TEXT_01;
                }
                else if (_curProgressIntValue > 25 && _curProgressIntValue <= 50)
                {
                    _loadingText.text = LOADING_TEXT_02;
                }
                else if (_curProgressIntValue > 50 && _curProgressIntValue <= 75)
                {
                    _loadingText.text = LOADING_TEXT_03;
                }
                else if (_curProgressIntValue > 75 && _curProgressIntValue <= 100)
                {
                    _loadingText.text = LOADING_TEXT_04;
                }
                #endregion
            }
            #endregion

            if (_progress == 100)
            {
                _progressPercent.text = "99%";
                var width = _progressBarWidth * 1;
                var height = _progressBarRect.rect.height;
                _progressBarRect.sizeDelta = new Vector2(width, height);
                _loadingText.text = LOADING_TEXT_04;
            }
        }

        private bool IsDownloadFileExist()
        {
            for (int i = 0; i < _downloadFileList.Count; ++i)
            {
                string key = _downloadFileList[i];
                AssetBundleMeta meta = AssetBundleManager.Instance.GetMeta(key);
                if (meta == null)
                {
                    return true;
                }

                if (meta.IsDownloaded() == false)
                {
                    return true;
                }
            }

            return false;
        }

        private AssetBundleMeta GetNextAssetBundle()
        {
            if (_downloadFileIndex < _downloadFileList.Count)
            {
                string key = _downloadFileList[_downloadFileIndex++];
                return AssetBundleManager.Instance.Download(key, true);
            }

            return null;
        }

        private void CheckDownloadFile()
        {
            if (GameUser.Instance.IsEnableReward())
            {
                CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.Reward);
            }

            _progressPercent.text = "0%";
            _startTime = Time.realtimeSinceStartup;
            SetProgressBar(100, true);
            _waitSpinner.SetActive(true);
            CSceneManager.Instance.ReplaceLobbyScene(null);
        }
        #endregion

        private void onAuthorizedComplete(bool authorized)
        {
            if (authorized)
            {
                _isLogin = true;
                _loginBar.SetActive(false);
                _loadingBar.SetActive(true);

                GameUser User = GameUser.Instance;
                if (User.UpdateVersionForce)
                {
                    CreateUpdateCheckLayer();
                    _updateAppLayer.Show(_popUI);
                }
                else
                {
                    int store = (int)PlatformInfo.GetDeviceKind();
                    Version supportVersion;
                    if(store == User.UpdateStoreId && Version.TryParse(User.SupportVersion, out supportVersion) && supportVersion > new Version("1.3.4"))
                    {
                        CreateUpdateCheckLayer();
                        _updateAppLayer.Show(_popUI);
                    }
                    else
                    {
                        StartCoroutine(Initialize(DownloadMetaCallback));
                    }
                }
            }
            else
            {
                _isLogin = false;
                _isLoginStart = false;
                InitButtonState();

                _loginBar.SetActive(true);
                _loadingBar.SetActive(false);

                if (CLoginManager.Instance.State == CLoginManager.LoginState.appupdate)
                {
                    CreateUpdateCheckLayer();
                    _updateAppLayer.Show(_popUI);
                }
                else if (CLoginManager.Instance.State == CLoginManager.LoginState.maintenance)
                {
                    CreateMaintenanceLayer();
                    _maintenanceLayer.Show(_popUI);
                }
                else if (CLoginManager.Instance.State == CLoginManager.LoginState.login_duplicate_user)
                {
                    ShowConnectLostPopup();
                }
                else if (CLoginManager.Instance.State == CLoginManager.LoginState.login_failed)
                {
                    ShowConnectProblemPopup();
                }
                else
                {
                    ++_loginErrorCount;
                    if (CLoginManager.Instance.State == CLoginManager.LoginState.login_facebook_error)
                    {
                        // WebView가 호출되어 인증페이지 출력, LoginState--login_facebook_error
                        // 이 과정은 패스(즉 Error로 간주하지 않기 위한 방편)..
                        // Login Layer Show가 호출되었다는 것....
                    }
                    else
                    {
                        ShowConnectProblemPopup();
                    }
                }
            }
        }
        private void CreateMaintenanceLayer()
        {
            if (_maintenanceLayer == null)
            {
                var obj = CSceneManager.Instance.CreatePrefab(_popUI, "commonpop", "MainTenance");
                _maintenanceLayer = obj.AddComponent<CMaintenanceLayer>();
                _maintenanceLayer.Init(_popUI);
            }
        }
        private void CreateUpdateCheckLayer()
        {
            if (_updateAppLayer == null)
            {
                var obj = CSceneManager.Instance.CreatePrefab(_popUI, "commonpop", "UpdateCheck");
                _updateAppLayer = obj.AddComponent<CUpdateAppLayer>();
            }
        }
        private void CreateConnLostLayer()
        {
            if (_connLostLayer == null)
            {
                var obj = CSceneManager.Instance.CreatePrefab(_popUI, "commonpop", "ConnectLost");
                _connLostLayer = obj.AddComponent<CConnectLostLayer>();
                _connLostLayer.SetCloseCallback(OnCloseNetworkPopupCallback);
            }
        }
        private void CreateConnProblemLayer()
        {
            if (_connProblemLayer == null)
            {
                var obj = CSceneManager.Instance.CreatePrefab(_popUI, "commonpop", "ConnectProblem");
                _connProblemLayer = obj.AddComponent<CConnectProblemLayer>();
                _connProblemLayer.SetCloseCallback(OnCloseNetworkPopupCallback);
            }
        }

        public void ShowConnectLostPopup()
        {
            CreateConnLostLayer();
            if (_connLostLayer.isActive() == false)
            {
                _connLostLayer.Show(_popUI);
            }
        }
        public void ShowConnectProblemPopup()
        {
            CreateConnProblemLayer();
            if (_connProblemLayer.isActive() == false)
            {
                _connProblemLayer.Show(_popUI);
            }
        }
        private void OnCloseNetworkPopupCallback()
        {
            InitButtonState();
            bool xMeta = IsExistPlatformMeta();
            if (!xMeta)
            {
                _initCount = 0;
                _initMetaFileFirst = false;
                _downloadDone = false;
                _replaceLobby = false;
                StartCoroutine(Initialize(DownloadMetaCallback));
            }
            else
            {
                DownloadMetaCallback(true);
            }
        }

        private bool IsExistPlatformMeta()
        {
            string platform = Utility.GetPlatformName();
            var platformMeta = AssetBundleManager.Instance.GetMeta(platform);
            if (platformMeta != null && platformMeta.IsDownloaded())
            {
                return true;
            }
            return false;
        }

        private void DownloadMetaCallback(bool result)
        {
            if (result)
            {
                _endTime = Time.realtimeSinceStartup - _startTime;
                AppLogEvent.Instance.AppMetaEvent(_endTime, true);
                CWebProtocolParser.LoadSlotListFromJson();
                CheckDownloadFile();
            }
            else
            {
                if (_initCount >= 2)
                    ShowConnectProblemPopup();
                else
                {
                    ++_initCount;
                    StartCoroutine(Initialize(DownloadMetaCallback));
                }
            }
        }

        protected IEnumerator Initialize(Action<bool> callback)
        {
            if (_initMetaFileFirst)
            {
                yield return new WaitForSeconds(1.0f);
            }

            /// Meta File Load....
            _initMetaFileFirst = true;
            _startTime = Time.realtimeSinceStartup;

            AssetBundleMeta meta = null;

            bool force = false;
            string url = Utility.GetPlatformName();

            int vcache = CGameManager.Instance.AssetBundleVersion;

            int assetversion = Settings.Instance.GetAssetBundleVersion();
            if (vcache > assetversion)
            {
                force = true;
                CGameManager.Instance.AssetBundleVersionUpdate = true;
                CGameManager.Instance.AssetBundleVersionUpdateTime = TimeUtil.GetTimeStamp(true);
            }

            Uri cdnURL = new Uri(CGameManager.Instance.CDN_URL);
            AssetBundleManager.HOST = cdnURL.Host;
            if (cdnURL.AbsolutePath.Length > 1)
            {
                AssetBundleManager.URL_BASE = string.Format("{0}/AssetBundles/", cdnURL.AbsolutePath);
            }
            else
            {
                AssetBundleManager.URL_BASE = string.Format("{0}AssetBundles/", cdnURL.AbsolutePath);

            }
            meta = AssetBundleManager.Instance.Download(url, true, force);

            while (meta != null)
            {
                if (meta.IsDownloaded() || meta.GetState() == DownloadState.ERROR)
                {
                    break;
                }

                yield return null;
            }

            if (meta != null && meta.IsDownloaded())
            {
                Settings.Instance.SetAssetBundleVersion(vcache);
                if (callback != null)
                    callback(true);
            }
            else
            {
                if (callback != null)
                    callback(false);
            }

            yield break;
        }

        #region LoginState_AutoLogin

        private void SetButtonEnable(bool active)
        {
            _btnGuest.enabled = active;
            _btnFacebook.enabled = active;
        }

        IEnumerator ShowPushNotificationPopup()
        {
            yield return new WaitForSeconds(0.5f);
            CPushManager push = CPushManager.Instance;
        }

        // 로딩없이 들어오는 처음 화면 
        private void InitButtonState()
        {
            // PC
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {

            }
            else
            {
                // 모바일 
                if (Settings.Instance.GetLastLogin() > 0 ||    // 앱에서 SNS연동 했는지 안했는지 체크 (LoginToken)
                    GameUser.Instance.IsFBMerge) // 앱을 최초 실행했을때 기 가입유저일 경우 
                {
                    _loginBar.SetActive(false);
                }
                else
                {
                    _loginBar.SetActive(true);
                }
            }
            SetButtonEnable(true);
            StartCoroutine(ShowPushNotificationPopup());

        }

        private void InitLoginState()
        {
            _loginErrorCount = 0;
            _loadingProgress = 0;
            _downloadFileIndex = 0;
            _totalProgress = 0;
            _curProgress = 0;
            SetButtonEnable(false);
            CLoginManager.Instance.Init();
            _isLoginStart = true;

            _loginBar.SetActive(false);
            _loadingBar.SetActive(true);
            PlayLoadingText();
        }
        public void onButtonGuest()
        {
            AppLogEvent.Instance.LoginGuestEvent();

            InitLoginState();
            _isFacebook = false;
            CLoginManager.Instance.Login(_isFacebook, onAuthorizedComplete);
        }

        public void onButtonFacebook()
        {
            AppLogEvent.Instance.LoginFacebookEvent();

            InitLoginState();
            _isFacebook = true;

            CLoginManager.Instance.Login(_isFacebook, onAuthorizedComplete);
        }

        #region Check Login
        // Mobile
        private void AutoLoginMobile()
        {
            int facebook_device = Settings.Instance.GetFacebookUser();
            if (GameUser.Instance.IsFBMerge)
                facebook_device = 1;

            if (facebook_device == 1)
                _isFacebook = true;
            else
                _isFacebook = false;

            InitLoginState();
            CLoginManager.Instance.Login(_isFacebook, onAuthorizedComplete);
        }
        // Window Editor
        private void AutoLoginFacebook()
        {
            InitLoginState();
            _isFacebook = true;
            CLoginManager.Instance.Login(_isFacebook, onAuthorizedComplete);
        }
        // Check
        private void AutoLoginCheck()
        {
            // Window Eidtor : AutoLoginFacebook
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                AutoLoginFacebook();
            }
            else
            {
                // Android : Store
                if (Settings.Instance.GetLastLogin() > 0 ||
                    GameUser.Instance.IsFBMerge)
                {

                    AutoLoginMobile();
                }
                else
                {
                    _isLoginStart = false;
                }
            }
        }
        #endregion
        #endregion
        #region Android Exit
        private void CreateAndroidExitLayer()
        {
            if(_exitAppLayer == null)
            {
                var obj = CSceneManager.Instance.CreatePrefab(_popUI, "commonpop", "AndroidExit");
                _exitAppLayer = obj.AddComponent<CExitAppLayer>();
                obj.name = "AndroidExit";
                obj.SetActive(false);
            }
        }
        #endregion
        #region Response Network Error Popup...
        public void HideResponseDelayPopup()
        {
            if (_connWaitLayer.isActive())
            {
                _connWaitLayer.Hide();
            }
        }
        public void ShowResponseDelayPopup()
        {
            if (_connWaitLayer.isActive() == false)
            {
                _connWaitLayer.Show(_popUI);
            }
        }
        public void NormalCallback()
        {
            HideResponseDelayPopup();
        }

        public void DelayCallback()
        {
            ShowResponseDelayPopup();
        }

        public void ProblemCallback()
        {
            HideResponseDelayPopup();
            ShowConnectProblemPopup();
        }
        #endregion
    }
}
