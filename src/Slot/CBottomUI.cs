/*
 * Drives the slot screen's bottom bar. On Start it wires the bet, spin, pay-table, max-bet,
 * auto-spin, skip and mystery controls to CGame or CSlot, and finds four line objects by name. It
 * also shows the free-spin panel if the current spin still has free games. Every frame CheckScreen
 * compares the screen aspect ratio with the last one seen. Only when the ratio changes does it
 * show the lines up to SCREEN_RATIO_3_2 and hide them above it. MysteryEvent and MysteryEventClick
 * swap which of the two mystery buttons is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class CBottomUI : SingletonMonoBehaviour<CBottomUI>
    {
        public Text textTotalBet;
        public Text textTotalWin;
        public Button btnBetPlus;
        public Button btnBetMinus;
        public Button btnSpin;
        public Button btnPayTable;
        public Button btnMaxBet;
        public Toggle ToggleAutoSpin;

        public GameObject FreeSpinInfo;
        public Button btnSkip;
        public GameObject LevelUp;
        public Button btnMystery;
        public Button btnMysteryEvent;
        private CGame cg;

        public ImageFont InfoText;
        /// <summary>
        /// Starts at 0, so the first CheckScreen call applies visibility unless the ratio itself is
        /// 0. The line fields it relies on are set in Start, which Unity runs before this
        /// component's first Update.
        /// </summary>
        private float _aspectRatio;
        GameObject line01;
        GameObject line02;
        GameObject line03;
        GameObject line04;

        void Update()
        {
            CheckScreen();
        }

        public void CheckScreen()
        {
            float screenAspectRatio = SystemUtil.GetScreenAspectRatio();
            if (_aspectRatio != screenAspectRatio)
            {
                _aspectRatio = screenAspectRatio;

                // The first three ranges together cover everything up to SCREEN_RATIO_3_2 and show
                // the lines. The last two cover everything above it and hide them.
                if (screenAspectRatio <= SystemUtil.SCREEN_RATIO_16_9)
                {
                    setDisPlayLine(true);
                }
                else if ((SystemUtil.SCREEN_RATIO_16_9 < screenAspectRatio) && (screenAspectRatio <= SystemUtil.SCREEN_RATIO_16_10))
                {
                    setDisPlayLine(true);
                }
                else if ((SystemUtil.SCREEN_RATIO_16_10 < screenAspectRatio) && (screenAspectRatio <= SystemUtil.SCREEN_RATIO_3_2))
                {
                    setDisPlayLine(true);
                }
                else if ((SystemUtil.SCREEN_RATIO_3_2 < screenAspectRatio) && (screenAspectRatio <= SystemUtil.SCREEN_RATIO_4_3))
                {
                    setDisPlayLine(false);
                }
                else
                {
                    setDisPlayLine(false);
                }
            }
        }

        void setDisPlayLine(bool visible)
        {
            line01.SetActive(visible);
            line02.SetActive(visible);
            line03.SetActive(visible);
            line04.SetActive(visible);
        }

        // Use this for initialization
        void Start()
        {

            cg = CGame.Instance;
            btnBetPlus.onClick.AddListener(cg.OnButtonBetPlus);
            btnBetMinus.onClick.AddListener(cg.OnButtonBetMinus);

            btnSpin.onClick.AddListener(cg.OnButtonSpin);
            btnPayTable.onClick.AddListener(cg.OnButtonPayTable);
            btnMaxBet.onClick.AddListener(cg.OnMaxBet);
            ToggleAutoSpin.onValueChanged.AddListener(cg.setAutoSpin);
            btnSkip.onClick.AddListener(SkipBtnClick);
            btnMystery.onClick.AddListener(cg.ShowMystery);
            LevelUp.SetActive(false);
            // Restores the free-spin panel when the bar starts mid free-spin. The panel is shown
            // only when spin data exists and freegame is above zero.
            SpinData spin = CGameManager.Instance.CurrentSpinData;
            if (spin != null)
            {
                if (spin.freegame > 0)
                {
                    AnimationShow();
                }
            }
            btnSkip.gameObject.SetActive(false);



            // Overwrites any value assigned in the inspector with the Button on child "01" under
            // "ButtonMystery", then adds its listener.
            btnMysteryEvent = ObjectUtil.Find(ObjectUtil.Find(gameObject, "ButtonMystery", true), "01", true).GetComponent<Button>();
            btnMysteryEvent.onClick.AddListener(MysteryEventClick);


            line01 = ObjectUtil.Find(gameObject, "Line01", true);
            line02 = ObjectUtil.Find(gameObject, "Line02", true);
            line03 = ObjectUtil.Find(gameObject, "Line03", true);
            line04 = ObjectUtil.Find(gameObject, "Line04", true);




            cg.isInit = -1;

            UnityEngine.Animator animator = gameObject.GetComponent<UnityEngine.Animator>();
            animator.enabled = false;
        }

        /// <summary>
        /// Opens the mystery view through CGame, then switches back to the regular mystery button.
        /// This is the reverse of what MysteryEvent sets.
        /// </summary>
        public void MysteryEventClick()
        {
            SingletonMonoBehaviour<CGame>.Instance.ShowMystery();

            btnMysteryEvent.gameObject.SetActive(false);
            btnMystery.gameObject.SetActive(true);
        }
        /// <summary>
        /// 미스테리 이벤트 버튼을 보여준다.
        /// </summary>
        /// <param name="slotKind"></param>
        public void MysteryEvent(int slotKind)
        {
            // mysterEventKind starts at 0, so a call with 0 does nothing. Repeating the current
            // kind is also ignored, even after MysteryEventClick has hidden the event button. For
            // example, MysteryEvent(5) shows the button, a click hides it, and a second
            // MysteryEvent(5) leaves it hidden.
            if (mysterEventKind == slotKind) return;
            mysterEventKind = slotKind;

            btnMysteryEvent.gameObject.SetActive(true);
            btnMystery.gameObject.SetActive(false);
        }

        int mysterEventKind = 0;
        public void AnimationHide()
        {

            FreeSpinInfo.SetActive(false);

        }

        public void AnimationShow()
        {

            FreeSpinInfo.SetActive(true);
        }

        /// <summary>
        /// Reports activeSelf, so it is true whenever the panel itself is switched on, even when a
        /// parent is inactive.
        /// </summary>
        public bool IsFreeSpinInfo()
        {
            return FreeSpinInfo.activeSelf;
        }

        public void SkipBtnShow()
        {
            btnSkip.gameObject.SetActive(true);
        }

        public void SkipBtnHide()
        {
            btnSkip.gameObject.SetActive(false);
        }

        public void SkipBtnClick()
        {
            SingletonMonoBehaviour<CSlot>.Instance.SkipClick();
        }

    }
}
