/*
 * Shows a bet selection popup for one slot machine. Start sets the level locks on the play
 * buttons. Init fills in the slot's stage image and each button's total bet, and clears any
 * selection glow. Buttons are found by child names "01" to "04" under "Bet", and the number i in a
 * name maps to the reversed index 4 - i in Paylines.initbets. Pressing a play button re-runs
 * SetBetValues to highlight it, stores the chosen bet index in CGameManager, passes the formatted
 * total bet to the registered callback and disables the close button.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CInitBetLayer : CPopupLayer
    {
        public delegate void LoadingActiveCallback(string totalbet);
        /// <summary>
        /// Set through SetButtonClickCallback and may stay null. When a play button is pressed it
        /// receives the formatted total bet string.
        /// </summary>
        private LoadingActiveCallback OnButtonClickCallback;

        private List<GameObject> _slotList = null;
        private GameObject _machine = null;
        private string _totalBet = null;

        void Start()
        {
            InitPlayButton();
        }

        public void SetButtonClickCallback(LoadingActiveCallback callback)
        {
            OnButtonClickCallback = callback;
        }

        protected override void OnHide()
        {
        }

        public void Init(int kind)
        {
            SlotData slot = CGameManager.Instance.GetSlotInfo(kind);
            // An unknown slot kind leaves the popup untouched.
            if (slot == null) return;

            if (_btnClose != null)
            {
                // Turns closing back on, because OnButtonPlay disables the close button after a
                // pick.
                _btnClose.enabled = true;
            }

            SetBetValues(slot, true);
            InitMachine(slot);
            // Clears glows left from an earlier pick, because SetBetValues with btnActive true
            // never switches one off.
            BTEffectClear();
        }

        private void BTEffectClear()
        {
            GameObject bet = ObjectUtil.Find(gameObject, "Bet", true);

            // Checks children "01" to "05" and skips any that are missing.
            for(int i=1; i<=5; i++)
            {
                string name = string.Format("0{0}", i);
                GameObject target = ObjectUtil.Find(bet, name, true);
                if (target == null) continue;

                GameObject btnEff = ObjectUtil.Find(target, "BTEFF", true);
                if(btnEff != null)
                {
                    btnEff.SetActive(false);
                }
            }

        }

        private void InitMachine(SlotData slot)
        {
            GameObject machine = ObjectUtil.Find(gameObject, "Machine", true);
            Image image = machine.GetComponent<Image>();
            Color32 c = image.color;
            // The machine image starts fully transparent. LoadImage restores full alpha only when
            // an atlas sprite is found, so with no sprite the image stays invisible.
            image.color = new Color32(c.r, c.g, c.b, 0);

            // Sprites are keyed by slot kind, e.g. kind 12 looks up "Stage_12" in the scene atlas.
            string key = string.Format("Stage_{0}", slot.kind);
            if(CSceneManager.Instance.AtlasImage.ContainsKey(key))
            {
                LoadImage(image, CSceneManager.Instance.AtlasImage[key]);
            }
            else
            {
                LoadImage(image, null);
            }
        }

        private void LoadImage(Image target, Sprite texture)
        {
            if (texture != null)
            {
                Color32 c = target.color;
                target.color = new Color32(c.r, c.g, c.b, 255);
                target.overrideSprite = texture;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        // 레벨제한 체크
        private bool IsOpenUnlockLevel(GameObject bet, Button btn, int level)
        {
            GameUser user = GameUser.Instance;

            // This is the level last saved to Settings, which CLevelUpLayer updates when it is
            // shown. The bet whose unlock level equals it gets the New marker.
            int lastLevel = Settings.Instance.GetUserLevel();
            ImageFont uLevel = ObjectUtil.Find(btn.gameObject, "UnlockLevel", true).GetComponent<ImageFont>();
            uLevel.text = level.ToString();

            // Below the required level the button is disabled and the New marker is left as it
            // was.
            if(user.Level < level)
            {
                btn.interactable = false;

                return false;
            }

            btn.interactable = true;
            GameObject effectNew = ObjectUtil.Find(bet, "New", true);
            effectNew.SetActive(false);

            // Marks the bet that unlocks at the saved level, except when the user is at level 1.
            if (level == lastLevel && user.Level > 1)
            {
                effectNew.SetActive(true);
            }

            return true;
        }

        private void InitPlayButton()
        {
            GameObject bet = ObjectUtil.Find(gameObject, "Bet", true);

            for (int i = 1; i <= 4; i++)
            {
                string name = string.Format("0{0}", i);
                GameObject go = ObjectUtil.Find(bet, name, true);
                if (go == null) continue;

                Button btn = ObjectUtil.Find(go, "BT_Play", true).GetComponent<Button>();

                // 레벨제한
                bool isOpen = true;

                // The order is reversed: button 01 reads initbets[3] and 04 reads initbets[0], so
                // the array needs at least four entries.
                int beti = CGameManager.Instance.Paylines.initbets[4 - i];

                if (i == 1)
                {
                    // Only the first three buttons get a level check; button 04 keeps isOpen true.
                    isOpen = IsOpenUnlockLevel(go, btn, getLockLevel(beti));
                }
                else if (i == 2)
                {
                    isOpen = IsOpenUnlockLevel(go, btn, getLockLevel(beti));
                }
                else if (i == 3)
                {
                    isOpen = IsOpenUnlockLevel(go, btn, getLockLevel(beti));
                }
                else
                {
                }

                if (isOpen)
                {
                    btn.interactable = true;
                }
            }
        }

        /// <summary>
        /// Uses the first index in LevelBetRange that holds the bet value as the unlock level. A
        /// value that is not in the array gives 0.
        /// </summary>
        private int getLockLevel(int point)
        {
            for(int i=0; i<CGameManager.Instance.LevelBetRange.Length; i++)
            {
                if (CGameManager.Instance.LevelBetRange[i] == point)
                {
                    return i;
                }

            }

            return 0;
        }

        private void SetBetValues(SlotData slot, bool btnActive, int selectIndex = -1)
        {
            if (slot == null)
                return;

            GameObject bet = ObjectUtil.Find(gameObject, "Bet", true);

            for (int i=1; i<=4; ++i)
            {
                string name = string.Format("0{0}", i);
                GameObject go = ObjectUtil.Find(bet, name, true);
                if (go == null) continue;

                ImageFont value = ObjectUtil.Find(go, "BetValue", true).GetComponent<ImageFont>();
                value.text = GetTotalBet(i, slot);

                Button btn = ObjectUtil.Find(go, "BT_Play", true).GetComponent<Button>();
                // Only the pressed button, passed in as selectIndex with btnActive false, has its
                // glow switched on. The other glows keep their current state.
                if (!btnActive && (i == selectIndex))
                {
                    ObjectUtil.Find(go, "BTEFF", true).SetActive(true);
                }
                // Runtime listeners are cleared before adding one, because OnButtonPlay calls this
                // method again; each button keeps a single listener.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => OnButtonPlay(go, btn, slot));
            }
        }

        private string GetTotalBet(int index, SlotData slot)
        {
            string value = "0";
            int beti = CGameManager.Instance.Paylines.initbets[4 - index];
            // beti is a flat index into a table with five columns. For example, 7 gives row 1 and
            // column 2, so the total shown is payline times betchans[1][2].
            int row = beti / 5;
            int column = beti % 5;

            value = string.Format("{0:##,##0}", (CGameManager.Instance.Paylines.payline * CGameManager.Instance.Paylines.betchans[row][column]));

            return value;
        }

        private void OnButtonPlay(GameObject obj, Button btn, SlotData slot)
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            int index = 0;
            // The parent's name, e.g. "03", parses to 3. A name that is not a number hides the
            // popup instead.
            if (int.TryParse(obj.name, out index))
            {
                SetBetValues(slot, false, index);

                _totalBet = GetTotalBet(index, slot);

                // Saved in the same reversed order that GetTotalBet uses, so index 3 stores 1.
                CGameManager.Instance.BetchansIndex = 4 - index;

                if (OnButtonClickCallback != null)
                {
                    OnButtonClickCallback(_totalBet);
                }

                // Closing stays disabled after a bet is picked until Init enables it again.
                CloseButton.enabled = false;
            }
            else
            {
                Hide(false);
            }
        }
    }
}
