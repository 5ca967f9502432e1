/*
 * Runs the bonus wheel sequence. Each extras entry of the spin data above -1 marks a wheel as
 * active (position 0 left, 1 right, 2 center) and holds the index of its prize in that wheel's
 * value table. Show dims the reels and init spins the first active wheel. Each DOTween spin ends
 * in spinend and showWheelCount, which credit the prize and count it up on a number display.
 * WheelWinOnComplete then spins the next active wheel or, after the last one, opens free-spin
 * popup 3. While the center wheel is idle, Update turns it slowly, and EndWheel resets the
 * visuals.
 */
namespace SytaTo.Slot {
    using DG.Tweening;
    using System.Collections.Generic;
    using UnityEngine;

    public class TCWheel : MonoBehaviour {
        /// <summary>
        /// Set in Start; every static entry point forwards to it.
        /// </summary>
        static TCWheel instance;

        public GameObject[] Wheel;
        public GameObject[] WheelCount;
        public GameObject[] WheelEffect;
        Transform _wheel;

        /// <summary>
        /// Per-wheel copy of the extras: -1 or below skips the wheel, and any other value indexes
        /// that wheel's value table.
        /// </summary>
        int[] ExtraValue;

        int currentWheelIndex = 0;
        int endWheelIndex = 0;

        /// <summary>
        /// Static counters built in Start; the 100 and 400 variants show the left and right top
        /// prizes on their own objects.
        /// </summary>
        public static BEImgNumber2 LeftWinText;
        public ImageFont LeftCountText;

        public static BEImgNumber2 Left100WinText;
        public ImageFont Left100CountText;

        public static BEImgNumber2 RightWinText;
        public ImageFont RightCountText;

        public static BEImgNumber2 Right400WinText;
        public ImageFont Right400CountText;

        public GameObject[] LeftWinCount;
        public GameObject[] RightWinCount;

        public AnimationCurve ac;
        public AnimationCurve ac1;

        /// <summary>
        /// Value tables are indexed by the extras entry, and index tables list values in segment
        /// order; for example, left value 50 sits at segment 6.
        /// </summary>
        int[] leftWheelValue = { 50, 65, 40, 75, 30, 100, 35, 70, 45, 60, 20 };
        int[] leftWheelIndexValue = { 100, 35, 70, 45, 60, 20, 50, 65, 40, 75, 30 };

        int[] rightWheelValue = { 200, 50, 400, 55, 150, 65, 100, 75, 70, 125, 60 };
        int[] rightWheelIndexValue = { 400, 55, 150, 65, 100, 75, 70, 125, 60, 200, 50 };


        /// <summary>
        /// On the center wheel, 10001, 2, 100, 200 and 400 each occupy two segments, so
        /// getSpinIndex picks one of them at random.
        /// </summary>
        int[] centerWheelValue = { 10001, 2, 100, 200, 10002, 125, 300, 250, 10001, 3, 400, 100, 10003, 2, 200, 400 };
        int[] centerWheelIndexValue = { 10001, 400, 200, 2, 10001, 100, 400, 3, 10003, 250, 300, 125, 10002, 200, 100, 2 };

        /// <summary>
        /// True from the start of the center wheel's spin until EndWheel; while it is false, Update
        /// turns the center wheel.
        /// </summary>
        bool isStartWheel = false;
        float wheelRotation = 0f;

        public GameObject jackpotDefaultEffect;

        public GameObject[] ParticleEffect;

        void Start() {
            instance = this;

            // Each counter uses thousands separators over 0..10000000000000 and names
            // WheelWinOnComplete on this object as its receiver.
            LeftWinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
            LeftWinText.AddUIText(LeftCountText);
            LeftWinText.SetReceiver(gameObject, "WheelWinOnComplete");

            Left100WinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
            Left100WinText.AddUIText(Left100CountText);
            Left100WinText.SetReceiver(gameObject, "WheelWinOnComplete");

            RightWinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
            RightWinText.AddUIText(RightCountText);
            RightWinText.SetReceiver(gameObject, "WheelWinOnComplete");

            Right400WinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
            Right400WinText.AddUIText(Right400CountText);
            Right400WinText.SetReceiver(gameObject, "WheelWinOnComplete");

            isStartWheel = false;

            for(int i = 0; i < WheelEffect.Length; i++) {
                WheelEffect[i].SetActive(false);
            }

            ParticleEffect[0].SetActive(false);
            ParticleEffect[1].SetActive(false);

            jackpotDefaultEffect.SetActive(false);
        }

        /// <summary>
        /// Turns 0.03 degrees per frame, so the speed follows the frame rate; wrapping past 360
        /// keeps the angle small.
        /// </summary>
        void Update() {
            if(!isStartWheel) {
                wheelRotation += 0.03f;
                if(wheelRotation > 360) {
                    wheelRotation = 0;
                }
                Wheel[2].GetComponent<Transform>().eulerAngles = new Vector3(0, 0, wheelRotation);
            }
        }


        public static void onWheelEffect() {
            instance._onWheelEffect();
        }

        void _onWheelEffect() {
            SpinData data = CGameManager.Instance.CurrentSpinData;
            // Only the side wheels 0 and 1 are checked, and an extra of 0 does not light its
            // effect because the test is above zero.
            for(int i = 0; i < 1 + 1; i++) {
                if(data.extras[i] > 0) {
                    WheelEffect[i].SetActive(true);
                }
            }
        }





        public static void Show() {
            instance._show();
        }

        public void _show() {
            (CGame.Instance as TCGames).setReelDimed(true);
            init();
        }

        public void init() {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            // Copies the extras as ints so they can serve as table indices.
            ExtraValue = new int[data.extras.Length];
            for(int i = 0; i < data.extras.Length; i++) {
                ExtraValue[i] = (int)data.extras[i];
            }

            LeftWinText.HideText();

            SoundPlayer.Instance.SoundPlayByName("WheelBGM");

            // Both ends are fixed before spinning: extras {3, -1, 5} give current 0 and end 2, so
            // the right wheel is skipped.
            currentWheelIndex = getCurrentWheelIndex();
            endWheelIndex = getEndtWheelIndex();

            for(int i = 0; i < WheelCount.Length; i++) {
                WheelCount[i].SetActive(false);
            }

            for(int i = 0; i < WheelEffect.Length; i++) {
                WheelEffect[i].SetActive(false);
            }

            for(int i = 0; i < LeftWinCount.Length; i++) {
                LeftWinCount[i].SetActive(false);
                RightWinCount[i].SetActive(false);
            }

            onSpin();
        }

        void onSpin() {
            _wheel = Wheel[currentWheelIndex].GetComponent<Transform>();
            float z = _wheel.rotation.z;

            if(z > 360f) {
                int t = (int)(z / 360f);
                z -= 360 * t;
            }

            for(int i = 0; i < LeftWinCount.Length; i++) {
                WheelEffect[i].SetActive(false);
                ParticleEffect[i].SetActive(false);
            }
            float eulerAngles = 0;
            float temp = 0;
            int index = getSpinIndex(ExtraValue[currentWheelIndex]);
            float w = 0;
            float rTarget = 0;
            float time = 0;
            (CSlot.Instance as TCSlot).playWheelSymbolAni(currentWheelIndex);

            AnimationCurve c;
            // Side wheels use 12 steps of 30 degrees (360 / 12 is integer division) plus a
            // 15-degree offset, dropped for the 100 or 400 prize. For left extra 0, value 50 sits
            // at segment 6, so rTarget = 30 * 6 + 15 = 195 and w = 1800 - 195 = 1605, negated
            // below.
            if(currentWheelIndex < 2) {
                eulerAngles = 360 / 12;
                temp = 15f;
                WheelEffect[currentWheelIndex].SetActive(true);
                ParticleEffect[currentWheelIndex].SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("WheelSpin0", 0, false);

                if(currentWheelIndex == 0 && leftWheelValue[ExtraValue[currentWheelIndex]] == 100) {
                    temp = 0;
                } else if(currentWheelIndex == 1 && rightWheelValue[ExtraValue[currentWheelIndex]] == 400) {
                    temp = 0;
                }

                time = 4.5f;

                rTarget = eulerAngles * index + temp;

                w = 5 * 360 - rTarget;

                c = ac;

            } else {
                // Center wheel: 16 steps of 22.5 degrees, three turns plus 26.3 degrees over 7
                // seconds. For extra 1, value 2 sits at segments 3 and 15; picking 3 gives w =
                // 1080 - 67.5 + 26.3 = 1038.8.
                SoundPlayer.Instance.SoundPlayByName("WheelSpin1", 0, false);
                jackpotDefaultEffect.SetActive(true);

                // Stops the idle turn in Update, which would otherwise overwrite the tweened angle
                // each frame.
                isStartWheel = true;
                c = ac1;
                eulerAngles = 360f / 16;

                temp = 26.3f;

                rTarget = eulerAngles * index;

                w = 3 * 360 - rTarget + temp;

                time = 7.0f;
            }

            // Side wheels turn the other way by targeting a negative angle.
            if(currentWheelIndex < 2) {
                w *= -1;
            }

            Vector3 v3EndValue = new Vector3(_wheel.rotation.x, _wheel.rotation.y, w);

            Sequence sequence = DOTween.Sequence();
            // FastBeyond360 keeps the full multi-turn distance instead of the shortest path, so
            // the wheel makes several revolutions before reaching w.
            sequence.Append(_wheel.DORotate(v3EndValue, time, RotateMode.FastBeyond360).SetEase(c).OnComplete(() => spinend()));
            sequence.Play();
        }

        /// <summary>
        /// First active wheel, or 0 when none is active.
        /// </summary>
        int getCurrentWheelIndex() {
            int index = 0;
            for(int i = 0; i < ExtraValue.Length; i++) {
                if(ExtraValue[i] > -1) {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Next active wheel after the current one; returns 0 when no later wheel is active.
        /// </summary>
        int getNextWheelIndex() {
            int index = 0;
            for(int i = currentWheelIndex + 1; i < ExtraValue.Length; i++) {
                if(ExtraValue[i] > -1) {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Last active wheel, or 0 when none is active.
        /// </summary>
        int getEndtWheelIndex() {
            int index = 0;
            for(int i = 0; i < ExtraValue.Length; i++) {
                if(ExtraValue[i] > -1) {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Looks up the prize value, collects every segment holding it and picks one at random. The
        /// value must appear in the index table; otherwise randIndex is empty and indexing it
        /// throws.
        /// </summary>
        int getSpinIndex(int value) {
            int index = -1;

            int[] wheelValues = null;
            int[] wheelIndexValues = null;

            List<int> randIndex = new List<int>();

            if(currentWheelIndex == 0) {
                wheelValues = leftWheelValue;
                wheelIndexValues = leftWheelIndexValue;
            } else if(currentWheelIndex == 1){
                wheelValues = rightWheelValue;
                wheelIndexValues = rightWheelIndexValue;
            } else {
                wheelValues = centerWheelValue;
                wheelIndexValues = centerWheelIndexValue;
            }

            for(int i = 0; i < wheelIndexValues.Length; i++) {
                if(wheelIndexValues[i] == wheelValues[value]) {
                    index = i;
                    randIndex.Add(i);
                }
            }

            index = randIndex[Random.Range(0, randIndex.Count)];

            return index;
        }


        /// <summary>
        /// Turns off the spin effects of the wheel that stopped and lights the center's effect when
        /// the center stopped, then shows the prize.
        /// </summary>
        void spinend() {
            if(currentWheelIndex < 2) {
                ParticleEffect[currentWheelIndex].SetActive(false);
                SoundPlayer.Instance.SoundStopByName("WheelSpin0");
            } else {
                SoundPlayer.Instance.SoundStopByName("WheelSpin1");
                WheelEffect[currentWheelIndex].SetActive(true);
            }
            SoundPlayer.Instance.SoundStopByName("WheelSpin0");
            SoundPlayer.Instance.SoundStopByName("WheelSpin1");
            showWheelCount();
        }

        void showWheelCount() {
            if(currentWheelIndex < 2) {
                GameObject obj = WheelCount[currentWheelIndex];
                obj.SetActive(true);
            }

            // Bet arrives as a string. Side prizes add bet * value to the total, so bet 100 on
            // value 65 adds 6500; the product is an int before the ulong cast.
            int bet = int.Parse(CGameManager.Instance.CurrentSpinData.bet);
            int value = 0;

            if(currentWheelIndex == 0) {
                value = leftWheelValue[ExtraValue[currentWheelIndex]];
                if(value == 100) { 
                    LeftWinCount[1].SetActive(true);
                    Left100WinText.ChangeTo((ulong)value, 1.0f);
                } else {
                    LeftWinCount[0].SetActive(true);
                    LeftWinText.ChangeTo((ulong)value, 1.0f);
                }
                CSlot.Instance.FreeSpinTotalWins += (ulong)(bet * value);
                SoundPlayer.Instance.SoundPlayByName("WheelWin0", 0, false);
            } else if(currentWheelIndex == 1) {
                value = rightWheelValue[ExtraValue[currentWheelIndex]];
                if(value == 400) {
                    RightWinCount[1].SetActive(true);
                    Right400WinText.ChangeTo((ulong)value, 1.0f);
                } else {
                    RightWinCount[0].SetActive(true);
                    RightWinText.ChangeTo((ulong)value, 1.0f);
                }
                SoundPlayer.Instance.SoundPlayByName("WheelWin0", 0, false);
                CSlot.Instance.FreeSpinTotalWins += (ulong)(bet * value);
            } else if(currentWheelIndex == 2) {
                // Saves the landed angle so the idle turn resumes from it after EndWheel.
                wheelRotation = Wheel[currentWheelIndex].GetComponent<Transform>().eulerAngles.z;

                value = centerWheelValue[ExtraValue[currentWheelIndex]];
                // The center result replaces the running total with the jackpot pay instead of
                // adding to it.
                CSlot.Instance.FreeSpinTotalWins = (CSlot.Instance as TCSlot).jackpotPay;

                // Without a jackpot, WheelWinOnComplete runs after one second from here; with one,
                // the animation for jackpotType is shown instead.
                if(!(CSlot.Instance as TCSlot).isJackpot) {
                    DOVirtual.DelayedCall(1f, () => WheelWinOnComplete());
                }

                if((CSlot.Instance as TCSlot).isJackpot) {
                    (CGame.Instance as TCGames).jackpotAni[(CSlot.Instance as TCSlot).jackpotType].SetActive(true);
                }

                SoundPlayer.Instance.SoundPlayByName("WheelWin1", 0, false);
            }

            // The last wheel reports jackpotPay with the flag set; earlier wheels report the
            // running total.
            if(currentWheelIndex == endWheelIndex) {
                (CGame.Instance as TCGames).WheelWinCount((CSlot.Instance as TCSlot).jackpotPay, true);
            } else {
				(CGame.Instance as TCGames).WheelWinCount(CSlot.Instance.FreeSpinTotalWins);
            }
        }

        public static void EndWheel() {
            instance._endWheel();
        }

        /// <summary>
        /// Hides counters, effects and texts, stops symbol animations and lets Update resume the
        /// idle turn.
        /// </summary>
        public void _endWheel() {
			for(int i = 0; i < WheelCount.Length; i++) {
                WheelCount[i].SetActive(false);
            }

            for(int i = 0; i < WheelEffect.Length; i++) {
                WheelEffect[i].SetActive(false);
            }

            CSlot.Instance.stopSymbolAni();

            jackpotDefaultEffect.SetActive(false);
            isStartWheel = false;

            RightWinText.HideText();
            LeftWinText.HideText();
            Left100WinText.HideText();
            Right400WinText.HideText();
        }

        
        /// <summary>
        /// On the last wheel, stops the wheel music and opens free-spin popup 3 after 1.7 seconds;
        /// otherwise it advances to the next active wheel and spins it after one second.
        /// </summary>
        public void WheelWinOnComplete() {
            SoundPlayer.Instance.SoundStopByName("WheelWin0");
            if(currentWheelIndex == endWheelIndex) {
                SoundPlayer.Instance.SoundStopByName("WheelBGM");

                DOVirtual.DelayedCall(1.7f, () => TCFreespin.Show(3));

            } else {
                SpinData data = CGameManager.Instance.CurrentSpinData;

                currentWheelIndex = getNextWheelIndex();

                DOVirtual.DelayedCall(1f, () => onSpin());
            }
        }
    }
}
