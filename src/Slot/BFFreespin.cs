/*
 * Drives the free-spin popup: the start popup (type 8), the extra-spins popup (type 9) and the
 * total-win result for any other type. It also drives a "Missing" animation. A static instance,
 * set in Start, lets static wrappers such as Show, onEndResult and setVisible reach it, so those
 * must not run before Start. Start and extra popups close themselves after fLife seconds through
 * Update, which calls Hide. Hide reports the type back to CGame.OnEffectHide and either starts the
 * free spins (type 8) or restores the default frame (type 4).
 */
using UnityEngine;
using System;

namespace SytaTo.Slot
{
    public class BFFreespin : MonoBehaviour
    {
        private static BFFreespin instance = null;
        public Animator BonusAni;
        public GameObject[] freeSpinCnt;
        public GameObject[] extraSpinCnt;
        /// <summary>
        /// Last popup type shown; Hide branches on it and passes it to CGame.OnEffectHide.
        /// </summary>
        int Type = -1;
        static ImageFont _curCount;
        static ImageFont _totalCount;

        /// <summary>
        /// fAge grows every frame, and init resets it, so the auto-hide measures time since the
        /// popup opened.
        /// </summary>
        float fAge = 0f;
        float fLife = 4f;

        ImageFont ScoreText;

        /// <summary>
        /// Set only for types 8 and 9; the result popup and the "Missing" animation stay open until
        /// something else closes them.
        /// </summary>
        bool isShow;

        public BFFreespin Instance
        {
            get { return instance; }
        }
        public static void SetFreeSpinCount()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            // Shows the count as one-based, e.g. freeindx 0 of freespin 8 displays 1 and 8.
            _curCount.text = string.Format("{0}", mdata.freeindx + 1);
            _totalCount.text = string.Format("{0}", mdata.freespin);
        }

        void Start()
        {
            // Everything static in this class goes through this field, so it must be assigned
            // before any static call.
            instance = this;
            isShow = false;
            BonusAni = ObjectUtil.Find(gameObject, "MainTitle", true).GetComponent<Animator>();
            _curCount = ObjectUtil.Find(gameObject, "CurrentFont", true).GetComponent<ImageFont>();
            _totalCount = ObjectUtil.Find(gameObject, "TotalFont", true).GetComponent<ImageFont>();
            ScoreText = ObjectUtil.Find(gameObject, "Font", true).GetComponent<ImageFont>();
            ScoreText.text = "10000";
        }

        void Update()
        {
            fAge += Time.deltaTime;

            if (fAge > fLife && isShow)
            {
                Hide();
            }
        }


        public void init(int type)
        {
            fAge = 0f;
            Type = type;
            gameObject.SetActive(true);

            SpinData mdata = CGameManager.Instance.CurrentSpinData;

            if (Type == 8)
            {

                // All count images are hidden first so only the one matching the awarded count
                // stays visible.
                for (int i = 0; i < freeSpinCnt.Length; i++)
                {
                    freeSpinCnt[i].SetActive(false);
                }

                // 8 awarded spins select image 1 and 15 select image 2; any other count falls to
                // image 3.
                if (mdata.freespin == 8)
                {

                    freeSpinCnt[1].SetActive(true);
                }
                else if (mdata.freespin == 15)
                {

                    freeSpinCnt[2].SetActive(true);
                }
                else
                {

                    freeSpinCnt[3].SetActive(true);
                }
                isShow = true;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);
                BonusAni.SetTrigger("Start");

                // Unlike SetFreeSpinCount, the current count here shows freeindx without adding
                // one.
                _curCount.text = string.Format("{0}", mdata.freeindx);
                _totalCount.text = string.Format("{0}", mdata.freespin);
            }
            else if (Type == 9)
            {
                isShow = true;
                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0f, false);
                for (int i = 0; i < extraSpinCnt.Length; i++)
                {
                    extraSpinCnt[i].SetActive(false);
                }

                // Extra spins map 5, 8 and 15 to images 0, 1 and 2, and any other count to image
                // 3.
                if (mdata.rependingcnt == 5)
                {
                    extraSpinCnt[0].SetActive(true);
                }
                else if (mdata.rependingcnt == 8)
                {
                    extraSpinCnt[1].SetActive(true);
                }
                else if (mdata.rependingcnt == 15)
                {
                    extraSpinCnt[2].SetActive(true);
                }
                else
                {
                    extraSpinCnt[3].SetActive(true);
                }
                BonusAni.SetTrigger("Extra");
            }
            else
            {
                // Any other type is the result popup: the free-game music stops and the stored
                // free-spin index is removed from PlayerPrefs.
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                if (PlayerPrefs.HasKey("FreespinIndex"))
                    PlayerPrefs.DeleteKey("FreespinIndex");
                // A positive total shows the "Cong" animation with the amount formatted with
                // thousands separators, e.g. 12345 as 12,345; zero shows "Completed".
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    BonusAni.SetTrigger("Cong");
                    string format = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(format);

                }
                else
                {
                    BonusAni.SetTrigger("Completed");
                }
            }
        }

        public static void onEndResult(int type)
        {
            instance._onendResult(type);
        }

        public void _onendResult(int type)
        {
            // Sets Type before Hide, so the animation-driven close (type 4) restores the base-game
            // frame.
            Type = type;
            BonusAni.SetTrigger("Default");
            Hide();
        }

        public void _show(int type)
        {
            // Clears the flag so Update cannot auto-hide the popup between the request and init
            // resetting the timer.
            isShow = false;
            init(type);
        }

        public void missingFreeSpin()
        {
            isShow = false;
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            BonusAni.SetTrigger("Missing");
        }

        public void Hide()
        {
            isShow = false;
            // Reports the closing type to CGame so it can release the effect; for type 8 that path
            // also requests the next spin.
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

            if (Type == 8)
            {
                SpinData mdata = CGameManager.Instance.CurrentSpinData;
                // The first free spin is shown as 1 of the awarded total before StartFreeSpin
                // runs.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + mdata.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
            }
            else if (Type == 4)
            {
                // Type 4 leaves free-spin mode visually by hiding the bottom animation and
                // switching back to the default frame.
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
            }
        }


        public static void Show(int type)
        {
            instance._show(type);
        }

        public static void MissingFreeSpinShow()
        {
            instance.missingFreeSpin();
        }

        public static void setVisible(bool value)
        {
            instance._setVisible(value);
        }
        public void _setVisible(bool value)
        {
            this.gameObject.SetActive(value);
        }
    }
}
