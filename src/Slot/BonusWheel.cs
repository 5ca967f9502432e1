/*
 * Runs the bonus wheel round. Show plays the scatter effects, and two seconds later init resets
 * the wheel and panels, queues the intro sounds and then ReadyWheel arms the spin. StartWheel can
 * be reached from the start button, the Space key, a 60-second timeout or ClickSpin. It matches
 * the free-spin win divided by the bet against the wheel values and runs DoSpin toward that slot.
 * Update then steps WheelState: when the spin ends it shows the result once, and five seconds
 * later Hide closes the wheel and calls CGame's OnEffectHide for DFWHEEL.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class BonusWheel : MonoBehaviour {

        /// <summary>
        /// Start assigns this, and the static Show, getWheelState and ClickSpin calls all go
        /// through it, so Start has to have run before any of them.
        /// </summary>
        private static BonusWheel instance;
        public GameObject wheel;
        public GameObject pin;
        public GameObject startBG;
        public GameObject endBG;
        public GameObject start_endBG;

        public ImageFont ScoreNum;
        public ImageFont TotalBet;

        public GameObject mask;
        Animator anim;

        public GameObject bgIntro;

        /// <summary>
        /// fAge counts seconds spent in Result and hides the wheel once it passes fLife.
        /// startWheelAge counts seconds spent in Ready and spins the wheel by itself once it passes
        /// startWheelLife.
        /// </summary>
        private float fAge = 0f;
        private float fLife = 5f;
        private float startWheelAge = 0f;
        private float startWheelLife = 60f;
        /// <summary>
        /// DoSpin scales maxAngle by this curve's value at the normalized spin time.
        /// </summary>
        public AnimationCurve ac;

        /// <summary>
        /// Win-to-bet ratios in slot order. _StartWheel matches FreeSpinTotalWins / RealBet against
        /// them, and the matching index sets the final angle.
        /// </summary>
        int[] wheelarr = new int[22]{1000,40,100,50,200,20,400,25,100,75,
            60,30,500,50,100,40,250,75,125,30,150,25};
        /// <summary>
        /// init does not reset this, so a ratio with no match reuses the previous round's slot, or
        /// -1 before any match.
        /// </summary>
        private int arrPos = -1;

        private int WheelState = -1;
        private enum WheelType
        {
            None = -1,
            Ready = 0,
            Spin = 1,
            SpinEnd = 2,
            Result = 3
        }

        float speed = 360f / 22f;

        void Start()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        void Update()
        {
            if (WheelState == (int)WheelType.SpinEnd)
            {
                WheelState = (int)WheelType.Result;
                ShowResult();
            }
            else if (WheelState == (int)WheelType.Result)
            {
                fAge += Time.deltaTime;
                if (fAge > fLife)
                {
                    Hide();
                }
            }
            else if (WheelState == (int)WheelType.Ready)
            {
                startWheelAge += Time.deltaTime;
                if (startWheelAge > startWheelLife)
                {
                    StartWheel();
                }
                else if (Input.GetKeyUp(KeyCode.Space))
                {
                    StartWheel();
                }
            }
        }

        /// <summary>
        /// Rotates from the current angle by the curve-scaled maxAngle, then sets exactly
        /// startAngle + maxAngle so the wheel rests on the target whatever the last sample was.
        /// Setting SpinEnd lets Update show the result.
        /// </summary>
        IEnumerator DoSpin(float time, float maxAngle)
        {
            SoundPlayer.Instance.SoundPlayByName("WheelSpin", 0f, true);
            if (startBG.activeSelf)
            {
                startBG.SetActive(false);
            }
            float timer = 0;
            float startAngle = wheel.transform.eulerAngles.z;
            while (timer < time)
            {
                float angle = ac.Evaluate(timer / time) * maxAngle;
                wheel.transform.eulerAngles = new Vector3(0, 0, angle + startAngle);
                timer += Time.deltaTime;
                yield return new WaitForSeconds(0.01f);
            }

            wheel.transform.eulerAngles = new Vector3(0, 0, maxAngle + startAngle);

            WheelState = (int)WheelType.SpinEnd;
        }

        public void _StartWheel()
        {
            // Example: a 200 win on a bet of 1 gives 200, found at index 4, so maxAngle is -1080 +
            // 4 × 16.36 ≈ -1014.5, three negative turns less four slots.
            int winTotal = System.Convert.ToInt32(CSlot.Instance.FreeSpinTotalWins / CSlot.Instance.RealBet);
            for (int i = 0; i < wheelarr.Length; ++i)
            {
                if (wheelarr[i] == winTotal)
                {
                    arrPos = i;
                    break;
                }
            }
            WheelState = (int)WheelType.Spin;
            StartCoroutine(DoSpin(5.5f, -360f * 3 + arrPos * speed));
        }

        public void ShowResult()
        {
            // Wheel 관련 사운드 완료
            SoundPlayer.Instance.SoundStopByName("WheelSpin");
            SoundPlayer.Instance.SoundPlayByName("WheelWin");
            StartCoroutine(WheelCompleteSound());

            // anim is fetched in init, so the round must have passed through init before the
            // result is shown.
            anim.enabled = true;

            endBG.SetActive(true);
            start_endBG.SetActive(true);

            string m_stringFormat = "#,##0";
            ScoreNum.text = CSlot.Instance.FreeSpinTotalWins.ToString(m_stringFormat);
            // The field named TotalBet shows the win-to-bet ratio, the same quotient used to pick
            // the slot.
            TotalBet.text = (CSlot.Instance.FreeSpinTotalWins / CSlot.Instance.RealBet).ToString(m_stringFormat);
        }

        IEnumerator WheelCompleteSound()
        {
            yield return new WaitForSeconds(1f);
            SoundPlayer.Instance.SoundPlayByName("WheelComplete");
        }

        public void Hide()
        {
            bgIntro.SetActive(false);
            gameObject.SetActive(false);

            CGame.Instance.OnEffectHide((int)CEffect.EffectID.DFWHEEL);
        }

        public void init()
        {
            // Zeroing the angle makes DoSpin's startAngle 0, so arrPos * speed is measured from
            // slot 0.
            wheel.transform.eulerAngles = new Vector3(0, 0, 0);

            CBottomUI.Instance.AnimationHide();
            
            fAge = 0f;
            startWheelAge = 0;
            WheelState = (int)WheelType.None;

            anim = mask.GetComponent("Animator") as Animator;
            anim.StopPlayback();
            anim.enabled = false;
            transform.localPosition = new Vector3(0, 0, 0);
            gameObject.SetActive(true);
            startBG.SetActive(true);
            start_endBG.SetActive(false);
            endBG.SetActive(false);

            DOVirtual.DelayedCall(1f, IntroSound);
            DOVirtual.DelayedCall(2f, ReadyWheel);
        }

        public void IntroSound()    // 초기 인트로 뜨면 사운드 재생부분
        {
            SoundPlayer.Instance.SoundPlayByName("WheelIntro");                       // 인트로,드럼 사운드는 재생하고
            SoundPlayer.Instance.SoundPlayByName("WheelReady",1f,true);               // 레디는 무한재생
        }

        private void _Show()
        {
            CSlot.Instance.ScatterAlertSound();
            CSlot.Instance.ShowScatterPayLine();

            bgIntro.SetActive(false);
            
            DOVirtual.DelayedCall(2f, init);
        }

        public void ReadyWheel()
        {
            WheelState = (int)WheelType.Ready;
            // This pairs with the RemoveListener in StartWheel, so listeners do not pile up across
            // rounds.
            ObjectUtil.Find(startBG, "BT", true).GetComponent<Button>().onClick.AddListener(StartWheel);
        }

        public void StartWheel()    // Wheel 스핀 시작할 때
        {
            // Removing the listener first stops another button press from calling StartWheel
            // during this round.
            ObjectUtil.Find(startBG, "BT", true).GetComponent<Button>().onClick.RemoveListener(StartWheel);
            bgIntro.SetActive(true);
            SoundPlayer.Instance.SoundPlayByName("WheelButton");
            SoundPlayer.Instance.SoundStopByName("WheelReady");
            instance._StartWheel();
        }

        public static void Show()
        {
            instance._Show();
        }

        public static int getWheelState()
        {
            return instance._getWheelState();
        }

        private int _getWheelState()
        {
            return WheelState;
        }

        public static void ClickSpin()
        {
            instance.StartWheel();
        }
    }
}
