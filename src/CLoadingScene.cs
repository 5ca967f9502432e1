/*
 * Shows a loading screen with a text line and a progress bar, and picks its message in Start from
 * the game manager's GameKind and Place and from the loading type that was set. Start caches the
 * bar's full width and collapses the bar, after which SetProgressBar scales it. RequestAPI
 * registers LoadingCallback with the protocol manager and fires several requests. When that
 * callback reports success, the object is deactivated and the callback given to
 * SetCompleteCallback runs. Init can paint a slot's machine art from the scene manager's atlas.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SytaTo
{
    public class CLoadingScene : MonoBehaviour
    {
        public delegate void CompleteCallback();

        private const string LOG_TAG = "LoadingScene";

        CompleteCallback _completeCallback;
        LoadingSceneType _type;

        private Image _bg;

        private Text _loadingText;
        private int _loadingProgress;

        private GameObject _loadingBar;
        private GameObject _progressBar;
        private Image _progressImage;
        private Text _progressPercent;
        private RectTransform _progressBarRect;
        /// <summary>
        /// Full width of the bar image, read from its rect in Start and used as the 100% width by
        /// SetProgressBar.
        /// </summary>
        private float _progressBarWidth;

        private float _reqTime;
		private bool _reqProto;
		private bool _resWait;

        const string CANVAS_BG_URL = "https://cdn.example/images/canvas/loading_bg9.jpg";

        private GameObject _machine;

        const string GAMETIP_TEXT_01 = "TOUCH THE HELP BUTTON IF YOU’VE GOT ANY QUESTIONS.";
        const string GAMETIP_TEXT_02 = "THE 5TH TIMELY BONUS PROVIDES 5 TIMES THE BONUS COINS.";
        const string GAMETIP_TEXT_03 = "CONNECT WITH YOUR FACEBOOK ID FOR MORE BENEFITS.";
        const string GAMETIP_TEXT_04 = "INVITE YOUR FRIEND TO ENJOY THE GAME TOGETHER.";
        const string LOADING_TEXT_04 = "CASINO GRAND OPENING SOON.";
        const string LOADING_TEXT_05 = "TURNING ON THE SLOT MACHINES.";

        public void SetCompleteCallback(CompleteCallback callback)
        {
        	_completeCallback = callback;
        }

        public LoadingSceneType LoadingType { set { _type = value; } }

        void Start()
        {
            _loadingBar = ObjectUtil.Find(this.gameObject, "LoadingBar", true);
            _loadingBar.SetActive(true);
            _loadingText = ObjectUtil.Find(this.gameObject, "Text", true).GetComponent<Text>();
            _loadingText.gameObject.SetActive(true);
            _loadingText.text = string.Empty;

            _progressBar = ObjectUtil.Find(_loadingBar, "ProgressBar", true);
            _progressImage = ObjectUtil.Find(_progressBar, "Bar", true).GetComponent<Image>();
            _progressPercent = ObjectUtil.Find(_loadingBar, "Percent", true).GetComponent<Text>();
            _progressBarRect = _progressImage.GetComponent<RectTransform>();
            // The width must be read before the bar is collapsed below; reading it afterwards
            // would give the collapsed width.
            if (_progressBarWidth == 0)
            {
                _progressBarWidth = _progressBarRect.rect.width;
            }

            float x = 0;
            float y = _progressBarRect.rect.height;
            // Collapses the bar to zero width but keeps its height, so loading visibly starts
            // empty.
            _progressBarRect.sizeDelta = new Vector2(x, y);

            _loadingBar.SetActive(false);

            _progressPercent.text = "0%";
            _loadingProgress = 0;

            CGameManager gameManager = CGameManager.Instance;
            CSceneManager sceneManager = CSceneManager.Instance;

            _loadingBar.SetActive(true);
            // Branch order matters because the first matching case wins. A GameKind of 0 with
            // Place -1 shows the opening text with a full bar.
            if (gameManager.GameKind == 0 && gameManager.Place == -1)
            {
                _loadingText.text = LOADING_TEXT_04;
                
                SetProgressBar(1f);
            }
            else if (gameManager.GameKind > 0 && gameManager.Place == 0 || CSceneManager.Instance.IsUnlockSlotLoad)
            {
                // Because && binds tighter than ||, the condition above reads as (GameKind > 0 and
                // Place 0) or IsUnlockSlotLoad. The unlock flag alone therefore picks this case,
                // which leaves the bar at zero.
                _loadingText.text = LOADING_TEXT_05;
                _loadingProgress = 0;
            }
            else if (gameManager.GameKind == gameManager.Place && _type != LoadingSceneType.EnterLobbyFromSlot)
            {       
                // Reached when GameKind equals Place, except when entering the lobby from a slot.
                _loadingText.text = LOADING_TEXT_05;
                SetProgressBar(1f);
            }
            //Lobby-> slot
            else if (gameManager.GameKind == 0 && gameManager.Place > 0)
            {
                SetProgressBar(1f);
                // Unity's integer Random.Range excludes its upper bound, so this yields 1 to 4 and
                // each case picks one tip.
                switch (Random.Range(1, 5))
                {
                    case 1: _loadingText.text = GAMETIP_TEXT_01; break;
                    case 2: _loadingText.text = GAMETIP_TEXT_02; break;
                    case 3: _loadingText.text = GAMETIP_TEXT_03; break;
                    case 4: _loadingText.text = GAMETIP_TEXT_04; break;
                }
            }
        }

        /// <summary>
        /// Makes the machine image transparent, then looks up a sprite under a key such as
        /// "Stage_7" for kind 7. Only when the atlas holds that key does LoadImage restore full
        /// alpha, so a missing key leaves the image invisible.
        /// </summary>
        private void InitMachine(SlotData slot) {
            GameObject machineBG = ObjectUtil.Find(this.gameObject, "SlotMachine", true);
            if (machineBG == null)
            {
            	return;
            }

            Image mainImage = machineBG.GetComponent<Image>();
            Color32 c = mainImage.color;
            mainImage.color = new Color32(c.r, c.g, c.b, 0);

            string key = string.Format("Stage_{0}", slot.kind);
            if (CSceneManager.Instance.AtlasImage.ContainsKey(key))
            {
                LoadImage(mainImage, CSceneManager.Instance.AtlasImage[key]);
            }
            else
            {
                LoadImage(mainImage, null);
            }            
        }

        /// <summary>
        /// Sets the sprite as overrideSprite and raises alpha to 255. With a null sprite or target
        /// it does nothing, which keeps whatever alpha the caller set.
        /// </summary>
        private void LoadImage(Image target, Sprite texture)
        {
            if (texture != null && target != null)
            {
                Color32 c = target.color;
                target.color = new Color32(c.r, c.g, c.b, 255);
                target.overrideSprite = texture;
            }
        }

        /// <summary>
        /// Slot art is set only when a slot is passed, and the bar is shown only if Start has
        /// already found it.
        /// </summary>
        public void Init(SlotData slot = null)
        {
            if (slot != null)
            {
                InitMachine(slot);
            }

            if (_loadingBar != null)
            {
                _loadingBar.SetActive(true);
            }

        }

        //preloader는 첫 프리로더 체크
        public void RequestAPI(int preloader = 0)
        {
            CGameManager gameManager = CGameManager.Instance;
            CSceneManager sceneManager = CSceneManager.Instance;

            // The callback is registered before the requests go out, so their completion reaches
            // LoadingCallback.
            CProtocolManager.Instance.SetLoadingCallback(LoadingCallback);
            CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.TTLReply, null, null);
            CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.Mystery, null, null);
            CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.BingoGame, null, null);
            CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.Vault, null, null);
            CProtocolManager.Instance.RequestLoadingAPI(preloader);                          
        }

		void LoadingCallback(bool rv, string proto)
		{
			// A false result does nothing and leaves the loading screen up.
			if (rv)
			{
                this.gameObject.SetActive(false);
				if (_completeCallback != null)
				{
					_completeCallback();
				}

                // Logs the real time elapsed since _reqTime; this clock is not affected by the
                // time scale.
                float sec = Time.realtimeSinceStartup - _reqTime;
                AppLogEvent.Instance.InfoEvent(sec, true);
			}
		}

        void PlayLoadingText()
        {
        }

        public void SetProgressBar(float progress)
        {
            // Returns quietly if Start has not run yet and the references are still unset.
            if (_loadingBar == null || _progressBar == null)
            {
                return;
            }

            _loadingBar.SetActive(true);

            // Truncates rather than rounds: 0.999 gives 99, and 0.456 gives 45, shown as "45%".
            int number = (int)(progress * 100);
            if (number == 100)
            {
                _progressPercent.text = "100%";
            }
            else if (number == 0)
            {
                // The ### custom format prints nothing for zero, so 0 is written out explicitly.
                _progressPercent.text = "0%";
            }
            else
            {
                _progressPercent.text = string.Format("{0:###}%", number);
            }

            // Width scales linearly from the cached full width: with a width of 400 and progress
            // 0.5, x becomes 200. Progress above 1 makes the bar wider than full.
            float x = _progressBarWidth * progress;
            float y = _progressBarRect.rect.height;
            _progressBarRect.sizeDelta = new Vector2(x, y);
        }

        private float _deltaTime;
        void Update()
        {
            // Runs PlayLoadingText at most once every 0.2 s of scaled game time; _deltaTime holds
            // the next due time.
            if (Time.time > _deltaTime)
            {
                _deltaTime = Time.time + 0.2f;
                PlayLoadingText();
            }
        }
    }
}
