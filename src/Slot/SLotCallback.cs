/*
 * Drives a slot machine's spin sounds and button UI and supplies colours for pay lines.
 * CSlotCallbacks listens to CSlot's static events while it is enabled: at spin start it refreshes
 * the pay table, hides matched lines, and plays a randomly chosen reel sound from the variants
 * SoundPlayer reports. CSpinButton polls the CSlot and CGame singletons every frame to show or
 * hide the spin and stop buttons and set whether they can be clicked. LineColor builds its colour
 * table on first use and maps any line index onto it by wrapping.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using App.Protocols;

namespace SytaTo.Slot
{
    public class CSlotCallbacks : MonoBehaviour
    {
        [HideInInspector]
        public CSlot slot;

        void OnEnable()
        {
            // The singleton is fetched before the handlers are subscribed, because OnSpinBegin and
            // OnSpinBeginSound dereference slot.
            slot = SingletonMonoBehaviour<CSlot>.Instance;

            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnEffectStart += OnEffectStart;
        }
      
        void OnDisable()
        {
            // This mirrors OnEnable. Without it, the static events would keep calling a component
            // that is disabled or destroyed.
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnEffectStart -= OnEffectStart;
        }

        private void OnEffectStart()
        {
        }

        private void OnSpinBegin()
        {
            slot.CheckPayTable();
            slot.MatchLineHide();
        }

        private void OnSpinBeginSound()
        {

            SpinData data = CGameManager.Instance.CurrentSpinData;
            // Variant 1 is always assumed to exist, and one is added to cnt for each of variants 2
            // and 3 that SoundPlayer finds.
            var cnt = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
            {
                ++cnt;
            }

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
            {
                ++cnt;
            }

            // The integer overload of Random.Range excludes its maximum. With cnt 3, rnd is 0, 1
            // or 2, giving the suffixes 1 to 3.
            var rnd = UnityEngine.Random.Range(0, cnt);

            // The spinning sound starts only when there is no spin data, on a normal spin (neither
            // free spin nor choice), or on the spin that ends free spins. Ongoing free or choice
            // spins do not restart it.
            if(data == null || (data != null && ((!data.isFreeSpin && !data.isChoice) || data.isEndFreeSpin)))
            {
                if(cnt > 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (rnd + 1), 0f, true);
                    // The chosen name is stored on the slot so that other code can refer to the
                    // variant that is playing.
                    slot.reelSpinSoundName = "Reel_Spin_On" + (rnd + 1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            // The start sound is picked the same way as the spinning sound but plays on every
            // spin, whatever the free-spin state, and passes false where the spinning sound passes
            // true.
            var cnt2 = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                ++cnt2;
            }

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                ++cnt2;
            }

            rnd = UnityEngine.Random.Range(0, cnt2);
            if (cnt2 > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (rnd + 1), 0f, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
            }
        }
    }

	internal class CSpinButton : SingletonMonoBehaviour<CSpinButton>
    {
        public Button stop;
        public Button spin;
        public Button freespin;

        void Awake () {
        }

        // Use this for initialization
        void Start () {
            // Initial state: only the spin button is visible.
            spin.gameObject.SetActive (true);
            stop.gameObject.SetActive (false);
            freespin.gameObject.SetActive(false);
            // The free-spin button routes to the same CGame call as the stop button.
            freespin.onClick.AddListener(() => FreespinBtnClick());
            stop.onClick.AddListener (() => StopBtnClick ());
        }


        // Update is called once per frame
        void Update () {
            // The branches are tested in order and the first match wins. For example, InSpin with
            // InResult shows stop enabled, and InSpin without InResult disables both buttons but
            // keeps their visibility. If no branch matches, the buttons stay as they were.
            if (SingletonMonoBehaviour<CSlot>.Instance.InSpin && SingletonMonoBehaviour<CSlot>.Instance.InResult) {
                spin.gameObject.SetActive (false);
                stop.gameObject.SetActive (true);
                interactable (true);
            } else if (!SingletonMonoBehaviour<CSlot>.Instance.InResult && SingletonMonoBehaviour<CSlot>.Instance.Spinable() && !SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin()) {
                spin.gameObject.SetActive (true);
                stop.gameObject.SetActive (false);
            } else if (SingletonMonoBehaviour<CSlot>.Instance.InSpin && !SingletonMonoBehaviour<CSlot>.Instance.InResult) {
                interactable (false);
            } else if (SingletonMonoBehaviour<CSlot>.Instance.Spinable () && SingletonMonoBehaviour<CSlot>.Instance.InResult && !SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin()) {
                spin.gameObject.SetActive (true);
                stop.gameObject.SetActive (false);
                interactable (true);
            }
        }

        public void FreespinBtnClick()
        {
            SingletonMonoBehaviour<CGame>.Instance.StopBtnClick();
        }

        public void setReelStop()
        {
            SingletonMonoBehaviour<CSlot>.Instance.ReelSnap();
        }

        public void StopBtnClick()
        {
            SingletonMonoBehaviour<CGame>.Instance.StopBtnClick();
        }

        public void interactable(bool bEnable)
        {
            spin.interactable = bEnable;
            stop.interactable = bEnable;
        }
	}

	internal class LineColor
	{
        /// <summary>
        /// This stays null until getlength or color first runs _init.
        /// </summary>
        static int[] _cols;
        public static int getlength()
        {
            if (_cols == null) _init();
            return _cols.Length;
        }
        public static Color32 color(int line)
        {
            if (_cols == null) _init();

            return ToColor(_cols[line % _cols.Length]);
        }
	
        static void _init()
        {
            _cols = new int[]
            { 
                getColor(0xff,0x00,0x00),
                getColor(0x00,0x00,0xff),
                getColor(0x00,0x4b,0x84),
                getColor(0xfc,0x99,0x99),
                getColor(0xff,0x00,0xff),

                getColor(0xfb,0xa5,0x04),
                getColor(0x80,0x00,0x5f),
                getColor(0x00,0xaa,0x00),
                getColor(0xff,0xe5,0x00),
                getColor(0xaa,0x00,0x00),

                getColor(0x00,0xff,0xff),
            
                getColor(0xaa,0xaa,0x00),
                getColor(0x00,0xb2,0xeb),
                getColor(0x00,0xff,0x00),
                getColor(0xc6,0xc6,0xc6),

                getColor(0x5b,0xa4,0x90),
                getColor(0xf5,0x00,0x5d),
                getColor(0x00,0x83,0xd2),
                getColor(0x00,0xd9,0x6d),
                getColor(0xfd,0xff,0x9f),

                getColor(0x81,0x00,0x86),
                getColor(0xff,0xbb,0x72),
                getColor(0xb2,0x3f,0xff),
                getColor(0xa5,0xa2,0xd9),
                getColor(0xbd,0xff,0x00),
                getColor(0xce,0x77,0xf7),
                getColor(0xa3,0x90,0x04),
                getColor(0x84,0x8b,0xc1),
                getColor(0x73,0x9e,0xf4),
                getColor(0x6c,0x1d,0x91),
            };
        }

        public static int getColor(int r, int g, int b, int a = 0xff)
        {
            // Packs the channels as 0xAARRGGBB, so (0xfc,0x99,0x99) becomes 0xFFFC9999. The
            // default alpha sets the sign bit, which makes the int negative.
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static Color32 ToColor(int HexVal)
        {
            // Only the RGB bytes are read; the packed alpha is ignored and 255 is always used.
            byte R = (byte)((HexVal >> 16) & 0xFF);
            byte G = (byte)((HexVal >> 8) & 0xFF);
            byte B = (byte)((HexVal) & 0xFF);
            return new Color32(R, G, B, 255);
        }
	}
}
