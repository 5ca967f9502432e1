/*
 * Drives the free-spin popup through one static instance. Show(8) opens the intro with the awarded
 * spin count, and any other type shows the total-win result. Only the type-8 intro closes itself,
 * once fAge passes fLife in Update; other types close through onEndResult. Hide reports the type
 * to the game: type 8 starts the free spins, and type 4 restores the default frame and stops the
 * free-game music.
 */
namespace SytaTo.Slot {
    using UnityEngine;
    using UnityEngine.UI;

    public class RSFreespin : MonoBehaviour {
        /// <summary>
        /// Set in Start; the static entry points dereference it, so Start must have run first.
        /// </summary>
        static RSFreespin instance;

        public Animator BonusAni;
        private ImageFont ScoreText;

        /// <summary>
        /// Seconds since the last init. Update hides the popup once this exceeds fLife while isShow
        /// is set, for example after 3 seconds for the type-8 intro.
        /// </summary>
        float fAge;
        float fLife = 4;
        int Type = -1;

        public GameObject[] FreeCnt;

        bool isShow;
        
        void Start() {
            instance = this;
            ScoreText = ObjectUtil.Find(gameObject, "CreditValue", true).GetComponent<ImageFont>();
            BonusAni = ObjectUtil.Find(gameObject, "Title", true).GetComponent<Animator>();
            BonusAni.SetTrigger("Default");
            isShow = false;
        }

        void Update() {
            fAge += Time.deltaTime;
            if(fAge > fLife && isShow) {
                Hide();
            }
        }

        public static void Show(int type) {
            instance._show(type);
        }

        public static void setFreeSpinTitle(int type) {
            instance._setFreeSpinTitle(type);
        }

        public static void onEndResult(int type) {
            instance._onendResult(type);
        }

        public void _setFreeSpinTitle(int type) {
            // Clearing isShow stops the Update timer from hiding the popup while a title animation
            // plays.
            isShow = false;

            if(type == 0) {
                BonusAni.SetTrigger("FreeDefault");
            } else if(type == 1) {
                BonusAni.SetTrigger("FreeDefault02");
            } else if(type == 2) {
                BonusAni.SetTrigger("FreeIntro");
            }
        }

        public void _onendResult(int type) {
            Type = type;
            Hide();
        }

        public void _show(int type) {
            init(type);
        }

        public void init(int type) {
            fAge = 0;
            Type = type;
            gameObject.SetActive(true);

            SpinData sd = CGameManager.Instance.CurrentSpinData;
            // Only this branch sets isShow, so only the intro closes itself on the timer.
            if(Type == 8) {
                isShow = true;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup");
                SoundPlayer.Instance.SoundStopByName("ScatterAlert");
                fLife = 3f;
                FreeCnt[0].SetActive(false);
                FreeCnt[1].SetActive(false);
                FreeCnt[2].SetActive(false);

                // Exactly one count graphic is shown: 7 spins picks the first, 12 the second, and
                // any other count the third.
                if(sd.freespin == 7) {
                    FreeCnt[0].SetActive(true);
                }else if(sd.freespin == 12) {
                    FreeCnt[1].SetActive(true);
                } else {
                    FreeCnt[2].SetActive(true);
                }

                BonusAni.SetTrigger("FreeStart");
                (CGame.Instance as RSGames).setReelBG(false);

                CSlot.Instance.FreeSpinFrame.SetActive(true);
                CSlot.Instance.DefaultFrame.SetActive(false);
			}else {
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
				SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");

                if(PlayerPrefs.HasKey("FreespinIndex")) {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                BonusAni.SetTrigger("FreeResult");

                // Thousands separators, so 1234567 is shown as 1,234,567.
                string sFormat = "#,##0";
                ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(sFormat);
            }
        }
        public void Hide() {
            isShow = false;
            CGame.Instance.OnEffectHide(Type);
            // Seeds the bottom info with spin 1 of the total, for example "1/12", before the free
            // spins start.
            if(Type == 8) {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                CBottomUI.Instance.InfoText.text = "1/" + sd.freespin;
                CBottomUI.Instance.AnimationShow();
                CSlot.Instance.StartFreeSpin();
            }
            else if(Type == 4) {
                BonusAni.SetTrigger("Default");
                CBottomUI.Instance.AnimationHide();
                CSlot.Instance.DefaultFrame.SetActive(true);
                CSlot.Instance.FreeSpinFrame.SetActive(false);
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
            }

        }
    }
}
