/*
 * Runs the daily spin wheel popup in one of two modes, chosen from the shared DailySpinData when
 * the layer is initialised. In free mode the spin button asks the server to claim a spin, the
 * reply names the prize, the wheel turns to that prize's slot, and then a result layer is shown.
 * In purchase mode a store purchase is followed by a server payment call that returns a list of
 * payouts, and the wheel spins once per bought spin (one or four), counting each payout into a
 * prize panel before showing the total and the result layer. DOTween sequences chain these steps
 * by delay, while _requestSpin and _buyFlag block repeated taps during server or store calls.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using DG.Tweening;

using SytaTo;
using LitJson;

namespace SytaTo
{
	public class CDailySpinLayer : CPopupLayer
	{
        /// <summary>
        /// The numeric values are passed as an int to the result layer's Init, so Free must stay 0
        /// and Purchase 1.
        /// </summary>
        enum SpinType
        {
            Free = 0,
            Purchase = 1,
        }
        /// <summary>
        /// Holds the text fields of one purchase prize panel: up to four per-spin payouts and their
        /// total. Fields whose objects are missing stay null and are skipped by Clear.
        /// </summary>
        public class PrizeTextUI
        {
            public GameObject score;
            public Text spinFirstBonus;           // 1st
            public Text bonusSecondBonus;         // 2nd
            public Text bonusThirdBonus;          // 3rd
            public Text bonusfourthBonus;         // 4th
            public Text totalBonus;

            public void Clear()
            {
                if (spinFirstBonus != null)
                {
                    spinFirstBonus.text = "0";
                }
                if (bonusSecondBonus != null)
                {
                    bonusSecondBonus.text = "0";
                }
                if (bonusThirdBonus != null)
                {
                    bonusThirdBonus.text = "0";
                }
                if (bonusfourthBonus != null)
                {
                    bonusfourthBonus.text = "0";
                }
                if (totalBonus != null)
                {
                    totalBonus.text = "0";
                }

            }

        }

        /// <summary>
        /// Wheel prize values after setShuffle. Slot i is drawn in the wheel child named with i + 1
        /// in two digits, so the array order must match the slot order on the wheel.
        /// </summary>
        int[] _wheelFree;
        int[] _wheelPurcahse;

        GameObject _lobbyPop;

        GameObject _freeLayer;
        GameObject _purchaseLayer;
        GameObject _mysteryLayer;
        GameObject _spinBtn;
        GameObject _goodluckText;
        GameObject _titleBG;

        RectTransform _wheel;
        RectTransform _wheelPin;
        GameObject _result; // 결과창 (모조리 숨기고 팝업만 출력한다)
        CDailySpinResultLayer _resultLayer;
        SpinType _spinType;

        GameObject _purchaseBtn;
        ImageFontNonPool _spinLeft;

        /// <summary>
        /// Payout of the purchased spin now in progress, and the running sum of payouts shown in
        /// the total field.
        /// </summary>
        int _paySpinbonus = 0;
        int _paySpinTotal = 0;
        /// <summary>
        /// _spinLeftIndex is the next position to read in _payspins.wheel_pays. _spinLeftCount is
        /// the number of purchased spins not yet started.
        /// </summary>
        int _spinLeftIndex = 0;
        int _spinLeftCount = 0;

        GameObject _prizeSpin1;
        GameObject _prizeSpin4;
        PrizeTextUI _prizeSpin1Text = new PrizeTextUI();
        PrizeTextUI _prizeSpin4Text = new PrizeTextUI();

        /// <summary>
        /// Permutation of slot positions 0 to 13 used by setShuffle: position sidx on the wheel
        /// takes the source entry whose index is shuffledata[sidx].
        /// </summary>
        int[] shuffledata = {
        9, 3, 13, 1,  7, 11,  2,  8,
        5,  12, 0, 6, 10, 4};

        string _productId = string.Empty;
        /// <summary>
        /// _buyFlag blocks a second purchase tap until the store answers. _requestSpin blocks a
        /// second spin tap until the server answers.
        /// </summary>
        bool _buyFlag = false;
        PaymentDailySpin _payspins;
        string _buyProductId;
        string _buyRequestId;

        bool _requestSpin = false;
        long _requestTime = 0;

        Animator _animator;
        Animator _multiplier;

        /// <summary>
        /// _spinMultiplier is the user's multiplier read in OnInit. _fspinMultiplier is the value
        /// tweened from its current value to the bar progress, not the multiplier itself.
        /// </summary>
        double _spinMultiplier = 0;
        double _fspinMultiplier = 0;

        Image _MultiplierBar;
        GameObject _multiplierParticle;

        Text _multiTime;
        /// <summary>
        /// Time.time after which the remaining multiplier time is redrawn. It starts at 0, so the
        /// first frame always redraws.
        /// </summary>
        float _multiTimeCheck;

        AnimationCurve _spinWheelCurve;
        public GameObject LobbyPop
        {
            set
            {
                _lobbyPop = value;
            }
        }

        public AnimationCurve AnimCurveDailySpin
        {
            set
            {
                _spinWheelCurve = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Registers the system UI layers with the payment checker so it has somewhere to show
            // purchase progress and results, then creates the holder for the server's purchase
            // reply.
            CTopScene topScene = CTopScene.Instance;
            CPaymentCheck.Instance.SetPurchaseResultLayer(topScene.SysUI, topScene.purchaseWaitingLayer);

            _payspins = new PaymentDailySpin();
        }

        // Update is called once per frame
        void Update()
        {
            // Refreshes the countdown text no more than once per second rather than every frame.
            if(Time.time > _multiTimeCheck)
            {
                _multiTimeCheck = Time.time + 1.0f;

                if(_multiTime != null)
                {
                    _multiTime.text = TimeUtil.GetLeftTime(GameUser.Instance.MultiplierRemain);
                }
            }
        }

        protected override void OnInit()
        {
            // The multiplier is read before InitWheel and SetDailyWheelData, which both depend on
            // the current user state.
            _spinMultiplier = GameUser.Instance.Multiplier;
            // InitWheel must run first. It sets _spinType and every layer, wheel and animator
            // field that base setup, SetCloseClickListerner and SetDailyWheelData read.
            InitWheel();
            base.OnInit();

            SetDailyWheelData();
        }

        protected override void OnShow()
        {
            // Replaces the lobby music with the looping spin background track at half volume.
            // OnHide stops it and restores the music.
            SoundPlayer.Instance.MusicStop();
            SoundPlayer.Instance.SoundPlayByName("SpinNow_BGM", 0.5f, true);
            CloseButton.enabled = true;
        }

        /// <summary>
        /// Fills the multiplier bar to progress (0 to 1) and moves its particle along a 500-unit
        /// track centred on zero. For example, progress 0.5 gives y = 250 - 250 = 0 and progress 1
        /// gives y = 250.
        /// </summary>
        void UpdateMultiplierBar(float progress)
        {
            _MultiplierBar.fillAmount = progress;

            float posY = 0f;
            posY = (500.0f * progress) - 250f;
            var local = _multiplierParticle.transform.localPosition;
            local.y = posY;
            _multiplierParticle.transform.localPosition = local;

            if (_multiplierParticle.activeSelf == false)
            {
                _multiplierParticle.SetActive(true);
            }

        }

        void EndMultiplierBar()
        {

        }

        /// <summary>
        /// Plays the opening animations. The multiplier bar and badge are animated only in the free
        /// layout, where _multiplier is found; then the wheel turns to its starting angle.
        /// </summary>
        protected void SetDailyWheelData()
        {
            if (_multiplier != null)
            {
                float progress = 0;

                // Maps the whole multiplier to a bar step: 10 and above gives 1.0, 5 gives 0.6, 3
                // gives 0.4, 2 gives 0.2, and below 2 gives 0.
                if (_spinMultiplier >= 10.0f) progress = 1.000f;
                else if (_spinMultiplier >= 5.0f) progress = 0.6f;
                else if (_spinMultiplier >= 3.0f) progress = 0.4f;
                else if (_spinMultiplier >= 2.0f) progress = 0.2f;
                else if (_spinMultiplier > 1.0f) progress = 0.0f;
                else progress = 0.0f;

                // Adds a fifth of the fractional part on top of the step. For example, 3.5 gives
                // 0.4 + 0.5 * 0.2 = 0.5, and 12.5 gives 1.0 + 0.1, which is then clamped to 1.0.
                progress += (float)((_spinMultiplier - (int)_spinMultiplier) * 0.2f);

                if (progress > 1.0f) progress = 1.0f;

                // Waits 2 seconds, then fills the bar over 1 second, redrawing it on each tween
                // update.
                DOTween.To(() => _fspinMultiplier, x => _fspinMultiplier = x, progress, 1.0f)
                    .OnUpdate(() => { UpdateMultiplierBar((float)_fspinMultiplier); })
                    .OnComplete(() => { EndMultiplierBar(); })
                    .SetDelay(2.0f);

                // Resets all badge animator parameters to 0 so that only the one set below after 1
                // second is nonzero.
                _multiplier.SetInteger("1x", 0);
                _multiplier.SetInteger("2x", 0);
                _multiplier.SetInteger("3x", 0);
                _multiplier.SetInteger("5x", 0);
                _multiplier.SetInteger("10x", 0);

                DOVirtual.DelayedCall(1.0f, () =>
                {
                    // The badge parameter is named from the truncated multiplier. For example, 3.5
                    // sets "3x" to 3. The multiplier sound follows 1 second later.
                    int value = (int)_spinMultiplier;
                    string anima = string.Format("{0}x", value);
                    _multiplier.SetInteger(anima, value);

                    DOVirtual.DelayedCall(1.0f, () =>
                    {
                        SoundPlayer.Instance.SoundPlayByName("DailySpinMultiplier");
                    }
                    );
                }
                );
            }

            // After a 0.5 second pause the wheel turns to z = 77 degrees, taking 1.5 seconds in
            // free mode and 0.5 seconds in purchase mode.
            Vector3 rotationWheel = new Vector3(_wheel.rotation.x, _wheel.rotation.y, 77f);

            Sequence seqWheelShow = DOTween.Sequence();
            seqWheelShow.AppendInterval(0.5f);
            if (_spinType == SpinType.Free)
            {
                seqWheelShow.Append(_wheel.DORotate(rotationWheel, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine));
            }
            else
            {
                seqWheelShow.Append(_wheel.DORotate(rotationWheel, 0.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine));
            }
            seqWheelShow.Play();
        }

        protected override void OnHide()
        {
            SoundPlayer.Instance.SoundStopByName("SpinNow_BGM");
            SoundPlayer.Instance.MusicPlay();
            CloseButton.enabled = true;

            // _selfDestroy comes from the base popup. When it is set, the popup object is
            // destroyed instead of being kept for reuse.
            if (_selfDestroy)
            {
                DestroyObject(gameObject);
            }
        }

        /// <summary>
        /// Chooses the mode and layout, caches the objects that later steps use, and fills the
        /// wheel labels. Each of the three layouts is hidden first so that only the chosen one is
        /// shown.
        /// </summary>
        void InitWheel()
        {
            DailySpinData spinData = CGameManager.Instance.DailySpinData;
            _wheelFree = setShuffle(CGameManager.Instance.DailySpinWheelFreeData);
            _wheelPurcahse = setShuffle(CGameManager.Instance.DailySpinWheelPurchaseData);

            _requestSpin = false;

            _freeLayer = ObjectUtil.Find(gameObject, "Free");
            _purchaseLayer = ObjectUtil.Find(gameObject, "Purchase");
            _mysteryLayer = ObjectUtil.Find(gameObject, "Mystery20X");

            _freeLayer.SetActive(false);
            _purchaseLayer.SetActive(false);
            _mysteryLayer.SetActive(false);

            // enter_ok == 1 selects the free spin. Any other value leads to the purchase layout.
            if (spinData.enter_ok == 1)
            {
                _spinType = SpinType.Free;

                // A multiplier of exactly 20 uses the mystery layout. That layout has no
                // multiplier badge or bar, so _multiplier stays null and SetDailyWheelData skips
                // the bar animation.
                if (GameUser.Instance.Multiplier == 20)
                {
                    _mysteryLayer.SetActive(true);

                    _animator = _mysteryLayer.GetComponent<Animator>();

                    GameObject _goTime = ObjectUtil.Find(_mysteryLayer, "Time");
                    _multiTime = ObjectUtil.Find(_goTime, "Value").GetComponent<Text>();

                    SetWheelBoard(_mysteryLayer);
                    SetWheelSpinData(_mysteryLayer);

                    _spinBtn = ObjectUtil.Find(_mysteryLayer, "BT_Spin");
                    _spinBtn.SetActive(true);

                    SetVipBoard(_mysteryLayer, spinData);
                }
                else
                {
                    _freeLayer.SetActive(true);
                    _animator = _freeLayer.GetComponent<Animator>();

                    GameObject goMulti = ObjectUtil.Find(_freeLayer, "Multiplier");
                    _multiplier = goMulti.GetComponent<Animator>();

                    _MultiplierBar = ObjectUtil.Find(_freeLayer, "EFF_Mask").GetComponent<Image>();
                    _multiplierParticle = ObjectUtil.Find(_freeLayer, "Particle_Bar");
                    _multiplierParticle.SetActive(false);

                    GameObject _goTime = ObjectUtil.Find(_freeLayer, "Time");
                    _multiTime = ObjectUtil.Find(_goTime, "Value").GetComponent<Text>();

                    SetWheelBoard(_freeLayer);
                    SetWheelSpinData(_freeLayer);

                    _spinBtn = ObjectUtil.Find(_freeLayer, "BT_Spin");
                    _spinBtn.SetActive(true);

                    SetVipBoard(_freeLayer, spinData);
                }
                Button buttonSpin = ObjectUtil.Find(_spinBtn, "Text").GetComponent<Button>();
                buttonSpin.onClick.AddListener(OnButtonSpin);

                // The result layer component is added at runtime to the result object of the
                // chosen mode and is shown once the spin ends.
                _result = ObjectUtil.Find(gameObject, "FreeResult");
                _resultLayer = _result.AddComponent<CDailySpinResultLayer>();
            }
            else
            {
                _spinType = SpinType.Purchase;

                _purchaseLayer.SetActive(true);
                _result = ObjectUtil.Find(gameObject, "PurchaseResult");
                _resultLayer = _result.AddComponent<CDailySpinResultLayer>();

                _animator = _purchaseLayer.GetComponent<Animator>();
                _titleBG = ObjectUtil.Find(_purchaseLayer, "Title");
                _titleBG.SetActive(true);

                // The purchase wheel is labelled from _wheelPurcahse. SetWheelSpinData works on
                // the cached _wheel from SetWheelBoard, so it must come after that call.
                SetWheelBoard(_purchaseLayer, true);
                SetWheelSpinData(_freeLayer, true);
                SetPurchasePrize(_purchaseLayer);

                _purchaseBtn = ObjectUtil.Find(_purchaseLayer, "Button");
                _purchaseBtn.SetActive(true);
                SetPurchaseButton(_purchaseBtn);

            }
        }

        /// <summary>
        /// Purchase mode logs a close event before hiding. Free mode just hides.
        /// </summary>
        public override void OnButtonClose()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            if (_spinType == SpinType.Purchase)
                AppLogEvent.Instance.CloseDailySpinPurchaseEvent();
            Hide();
        }

        /// <summary>
        /// Finds BT_Close under the layout chosen by the same rules as InitWheel, so it needs
        /// _spinType and the layer fields to be set already.
        /// </summary>
        protected override void SetCloseClickListerner()
        {
            GameObject rootLayer = null;

            if (_spinType == SpinType.Free)
            {
                if (GameUser.Instance.Multiplier == 20)
                {
                    rootLayer = _mysteryLayer;
                }
                else
                {
                    rootLayer = _freeLayer;
                }
            }
            else
            {
                rootLayer = _purchaseLayer;
            }

            GameObject button_go = ObjectUtil.Find(rootLayer, "BT_Close", true);
            if (button_go != null)
            {
                _btnClose = _btnClose = button_go.GetComponent<Button>();
                if (_btnClose != null)
                {
                    _btnClose.onClick.AddListener(OnButtonClose);
                }
            }
        }

        /// <summary>
        /// Caches the wheel and pin transforms of the given layout. Every call overwrites _wheel,
        /// so the last call decides which wheel spins. Purchase layouts also get the spin counter
        /// placement and start with both prize panels hidden.
        /// </summary>
        void SetWheelBoard(GameObject layer, bool purchase = false)
        {
            GameObject wheelBoard = ObjectUtil.Find(layer, "WheelBoard");
            GameObject retWheel = ObjectUtil.Find(wheelBoard, "Wheel");
            _wheel = retWheel.GetComponent<RectTransform>();
            _wheelPin = ObjectUtil.Find(wheelBoard, "Pin").GetComponent<RectTransform>();
            _wheelPin.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            GameObject centerBoard = ObjectUtil.Find(wheelBoard, "Center");
            if (purchase)
            {
                _spinLeft = ObjectUtil.Find(centerBoard, "SpinLeft").GetComponent<ImageFontNonPool>();
                _spinLeft.transform.localPosition = new Vector3(-52.0f, 1.0f, 1.0f);
                _spinLeft.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                _prizeSpin1Text.score = ObjectUtil.Find(layer, "PrizeSpin1");
                _prizeSpin1Text.score.SetActive(false);
                _prizeSpin4Text.score = ObjectUtil.Find(layer, "PrizeSpin4");
                _prizeSpin4Text.score.SetActive(false);
            }
            else
            {
                _goodluckText = ObjectUtil.Find(centerBoard, "GoodLuck");
            }
        }

        /// <summary>
        /// Reorders wheel values into slot order. Position sidx receives
        /// wheelData[shuffledata[sidx]]. For example, slot 0 gets entry 9 and slot 1 gets entry 3.
        /// The input needs as many entries as shuffledata (14) for every position to be filled.
        /// </summary>
        private int[] setShuffle(int[] wheelData)
        {
            int[] value = new int[wheelData.Length];

            for (int idx = 0; idx < wheelData.Length; idx++)
            {
                for (int sidx = 0; sidx < shuffledata.Length; sidx++)
                {
                    if (shuffledata[sidx] == idx)
                    {
                        value[sidx] = wheelData[idx];
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Writes each prize value into the Num label of the wheel child named "01", "02" and so
        /// on. Slots with no matching child are skipped.
        /// </summary>
        void SetWheelSpinData(GameObject layer, bool purchase = false)
        {
            GameObject go = ObjectUtil.Find(_wheel.gameObject, "Value");

            int[] wheelData = null;

            if (purchase == true)
            {
                wheelData = _wheelPurcahse;
            }
            else
            {
                wheelData = _wheelFree;
            }

            for (int idx = 0; idx < wheelData.Length; idx++)
            {
                string gozz = string.Format("{0:D2}", idx + 1);
                GameObject goBonus = ObjectUtil.Find(go, gozz);

                if (goBonus == null)
                    continue;

                ImageFontNonPool valueBonus = ObjectUtil.Find(goBonus, "Num").GetComponent<ImageFontNonPool>();
                // The "##,###" format groups thousands, so 25000 shows as "25,000", while a value
                // of 0 prints as an empty string.
                valueBonus.text = string.Format("{0:##,###}", wheelData[idx]);
            }
        }

        /// <summary>
        /// Marks the VIP grade and the login-day progress. Both lookups search under _freeLayer
        /// whatever layer is passed.
        /// </summary>
        void SetVipBoard(GameObject layer, DailySpinData spin)
        {
            // The tens digit picks the grade child. For example, vip_grade 35 selects "03", and
            // grades below 10 select nothing.
            int VipGradeValue = spin.vip_grade / 10;
            if (VipGradeValue > 0)
            {
                string gradeName = string.Format("0{0}", VipGradeValue);

                GameObject vipBoard = ObjectUtil.Find(_freeLayer, "VipBoard");
                GameObject vipIndicator = ObjectUtil.Find(vipBoard, "Grade");
                GameObject grade = ObjectUtil.Find(vipIndicator, gradeName);
                GameObject gradeImage = ObjectUtil.Find(grade, "Select");
                if (gradeImage)
                {
                    gradeImage.SetActive(true);
                }
            }

            // Covers days "01" to "05". Days before enter_days get a check mark and the day equal
            // to it gets the "Now" marker. For example, enter_days 3 checks 01 and 02 and marks
            // 03.
            int enterDay = spin.enter_days;
            GameObject bonusBoard = ObjectUtil.Find(_freeLayer, "BonusBoard");
            GameObject goBonus = ObjectUtil.Find(bonusBoard, "Bonus");
            for (int i = 1; i <= 5; i++)
            {
                string dayName = string.Format("0{0}", i);
                GameObject goDay = ObjectUtil.Find(goBonus, dayName);

                if (goDay == null)
                    continue;

                GameObject now = ObjectUtil.Find(goDay, "Now");
                now.SetActive(false);

                GameObject check = ObjectUtil.Find(goDay, "Check");
                check.SetActive(false);

                if (i == enterDay)
                {
                    now.SetActive(true);
                }
                if (i < enterDay)
                {
                    check.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Spin1 buys product "0000100" and Spin4 buys "0000300". OnShowScoreBoard, StartWinCount
        /// and OnCallbackPurchaseTotal recognise only these two ids.
        /// </summary>
        void SetPurchaseButton(GameObject layer)
        {
            Button button;
            GameObject go;

            go = ObjectUtil.Find(layer, "Spin1");
            button = ObjectUtil.Find(go, "BT_Spin", true).GetComponent<Button>();
            button.onClick.AddListener(() => OnButtonPurchase("0000100"));

            go = ObjectUtil.Find(layer, "Spin4");
            button = ObjectUtil.Find(go, "BT_Spin", true).GetComponent<Button>();
            button.onClick.AddListener(() => OnButtonPurchase("0000300"));
        }

        /// <summary>
        /// Binds the text fields of both prize panels, zeroes them and hides the panels until a
        /// purchase succeeds.
        /// </summary>
        void SetPurchasePrize(GameObject layer)
        {
            _prizeSpin1 = ObjectUtil.Find(layer, "PrizeSpin1");
            SetBonusPrizeText(_prizeSpin1Text, _prizeSpin1);
            _prizeSpin1Text.Clear();
            _prizeSpin1.SetActive(false);

            _prizeSpin4 = ObjectUtil.Find(layer, "PrizeSpin4");
            SetBonusPrizeText(_prizeSpin4Text, _prizeSpin4);
            _prizeSpin4Text.Clear();
            _prizeSpin4.SetActive(false);
        }

        /// <summary>
        /// Only "1st" is required once SpinPrize exists. The other fields are bound when their
        /// objects are present and otherwise stay null.
        /// </summary>
        void SetBonusPrizeText(PrizeTextUI ui, GameObject prize)
        {
            GameObject spinPrize = ObjectUtil.Find(prize, "SpinPrize");
            if (spinPrize != null)
            {
                GameObject spinFirstBonus = ObjectUtil.Find(spinPrize, "1st");
                ui.spinFirstBonus = ObjectUtil.Find(spinFirstBonus, "Value").GetComponent<Text>();

                GameObject bonusSecondBonus = ObjectUtil.Find(spinPrize, "2nd");
                if (bonusSecondBonus != null)
                {
                    ui.bonusSecondBonus = ObjectUtil.Find(bonusSecondBonus, "Value").GetComponent<Text>();
                }
                GameObject bonusThirdBonus = ObjectUtil.Find(spinPrize, "3rd");
                if (bonusThirdBonus != null)
                {
                    ui.bonusThirdBonus = ObjectUtil.Find(bonusThirdBonus, "Value").GetComponent<Text>();
                }
            }
            GameObject bonusPrize = ObjectUtil.Find(prize, "BonusPrize");
            if (bonusPrize != null)
            {
                GameObject bonusfourthBonus = ObjectUtil.Find(bonusPrize, "4th");
                if (bonusfourthBonus != null)
                {
                    ui.bonusfourthBonus = ObjectUtil.Find(bonusfourthBonus, "Value").GetComponent<Text>();
                }
            }
            GameObject totalPrize = ObjectUtil.Find(prize, "TotalPrize");
            if (totalPrize != null)
            {
                ui.totalBonus = ObjectUtil.Find(totalPrize, "TotalValue").GetComponent<Text>();
            }
        }

        /// <summary>
        /// Sends the free claim to the server. _requestSpin stops repeat taps until the success or
        /// error callback clears it.
        /// </summary>
        public void OnButtonSpin()
        {
            if (_requestSpin == true)
                return;

            SoundPlayer.Instance.SoundPlayByName("SpinNow_Spinbutton");
            AppLogEvent.Instance.ActionSpinNowEvent();
            _requestSpin = true;
            _animator.SetInteger("start", 1);
            _requestTime = TimeUtil.GetTimeStamp();

            if (_spinBtn != null)
            {
                _spinBtn.SetActive(false);
            }
            if (_goodluckText != null)
            {
                _goodluckText.SetActive(true);
            }

            CWebProtocol.DailySpin("claim", "0").Call(okWebSpinCallback, errWebCallBack, false);
        }

        private void okWebSpinCallback(JsonData data)
        {
            DailySpinData spinData = CGameManager.Instance.DailySpinData;

            // Writes the server reply into the shared DailySpinData, then spins the wheel to the
            // slot holding the returned spin_bonus.
            spinData.SetJsonData(data);

            StartSpin(spinData.spin_bonus);

            _buyFlag = false;
            _requestSpin = false;
        }

        /// <summary>
        /// On any server failure the flags are cleared, the purchase buttons come back in purchase
        /// mode, the popup hides, and the error text goes to the protocol manager for its status
        /// handling.
        /// </summary>
        private void errWebCallBack(string obj)
        {
            _buyFlag = false;
            _requestSpin = false;

            if (_spinType == SpinType.Purchase)
            {
                _purchaseBtn.SetActive(true);
            }

            Hide();

            // Error를 체크.
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        /// <summary>
        /// Returns the 1-based slot of the first wheel value equal to value, or 0 if no slot
        /// matches. With duplicate values the earliest slot wins.
        /// </summary>
        private int GetSpinPayIndex(int value, SpinType type)
        {
            int index = 0;

            int[] wheelData = null;

            if (type == SpinType.Free)
            {
                wheelData = _wheelFree;
            }
            else
            {
                wheelData = _wheelPurcahse;
            }

            for (int idx = 0; idx < wheelData.Length; idx++)
            {
                if (wheelData[idx] == value)
                {
                    index = idx + 1;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Disables closing while the wheel turns. Spin and good-luck visibility are set here too,
        /// because purchased spins reach this method without going through OnButtonSpin.
        /// </summary>
        private void StartSpin(int paycoin)
        {
            CloseButton.enabled = false;

            SpinType type = SpinType.Free;
            if (_spinType == SpinType.Free)
            {
                type = SpinType.Free;
            }
            else
            {
                type = SpinType.Purchase;
            }

            if (_spinBtn != null)
            {
                _spinBtn.SetActive(false);
            }
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WheelSpin");
            if (_goodluckText != null)
            {
                _goodluckText.SetActive(true);
            }

            Sequence rotateAni = DOTween.Sequence();

            SpinWheelBoard(paycoin, type);
            rotateAni.Play();
        }

        /// <summary>
        /// Computes a target angle that lands the chosen slot under the pin after several full
        /// turns, then eases there over 8 seconds using the curve set through AnimCurveDailySpin.
        /// </summary>
        private void SpinWheelBoard(int paycoin, SpinType type)
        {
            float current = _wheel.rotation.z;

            if (current > 360f)
            {
                int num = (int)(current / 360f);
                current = current - (360 * num);
            }

            // Slice width comes from the free wheel length for both modes. With 14 slots each
            // slice is about 25.71 degrees.
            float eachRotate = 360f / _wheelFree.Length;
            int index = GetSpinPayIndex(paycoin, type);

            float setWheel = eachRotate * index;
            // Five full turns less the slot offset, plus the distance to complete the current
            // turn. For example, slot 3 with current 0 gives (1800 - 77.14) + 360 = 2082.86,
            // applied as -2082.86 so the wheel turns clockwise. FastBeyond360 keeps the full turns
            // instead of taking the shortest path.
            float rotateWheel = (1800f - setWheel) + (360f - current);

            Vector3 rotationWheel = new Vector3(_wheel.rotation.x, _wheel.rotation.y, rotateWheel * -1.0f);

            Sequence seqWheelShow = DOTween.Sequence();

            // The completion callback differs by mode: free spins go to the result popup,
            // purchased spins go to the payout count-up.
            if (_spinType == SpinType.Free)
            {
                seqWheelShow.Append(_wheel.DORotate(rotationWheel, 8.0f, RotateMode.FastBeyond360).SetEase(_spinWheelCurve)).OnComplete(OnSpinStopCallback);
            }
            else
            {
                seqWheelShow.Append(_wheel.DORotate(rotationWheel, 8.0f, RotateMode.FastBeyond360).SetEase(_spinWheelCurve)).OnComplete(OnSpinPayStopCallback);
            }

            seqWheelShow.Play();
        }

        /// <summary>
        /// Switches the animator to its result state, stops and resets the pin, swaps the spin
        /// sound for the win sound, and opens the result 2 seconds later.
        /// </summary>
        public void OnSpinStopCallback()
        {
            _animator.SetInteger("result", 2);

            _wheelPin.DOKill();
            _wheelPin.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            SoundPlayer.Instance.SoundStopByName("SpinNow_WheelSpin");
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WheelWin");

            Sequence result = DOTween.Sequence();
            result.AppendInterval(2.0f).OnComplete(ShowCallbackFreeResult);
            result.Play();
        }

        /// <summary>
        /// Hides both free layouts before showing the result layer, passing the mode as an int and
        /// the purchase data, which stays empty in free mode.
        /// </summary>
        void ShowCallbackFreeResult()
        {
            _freeLayer.SetActive(false);
            _mysteryLayer.SetActive(false);

            SoundPlayer.Instance.SoundStopByName("SpinNow_BGM");
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WinPopup");

            if (_goodluckText != null)
            {
                _goodluckText.SetActive(false);
            }

            _resultLayer.Init(this, (int)_spinType, _payspins);
            _resultLayer.InitialPopup = InitialPopup;
            _resultLayer.AnimCurveDailySpin = _spinWheelCurve;
            _resultLayer.SetParentLayer(this);
            _resultLayer.Show(_lobbyPop);
        }

        /// <summary>
        /// Counts the total field up to _paySpinTotal over 1 second, stops the count sound at 1
        /// second, and opens the result layer at 2 seconds.
        /// </summary>
        void OnCallbackPurchaseTotal()
        {
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WinCount");

            if (_productId == "0000100")
            {
                BENumber total = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                total.AddUIText(_prizeSpin1Text.totalBonus);
                total.ChangeTo((ulong)_paySpinTotal, 1.0f);
            }
            else if (_productId == "0000300")
            {
                BENumber total = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                total.AddUIText(_prizeSpin4Text.totalBonus);
                total.ChangeTo((ulong)_paySpinTotal, 1.0f);
            }

            Sequence stoppingTotal = DOTween.Sequence();
            stoppingTotal.AppendInterval(1.0f).OnComplete(StopWinCount);
            stoppingTotal.Play();

            Sequence result = DOTween.Sequence();
            result.AppendInterval(2.0f).OnComplete(ShowCallbackPurchaseResult);
            result.Play();
        }
        void ShowCallbackPurchaseResult()
        {
            _purchaseLayer.SetActive(false);

            SoundPlayer.Instance.SoundStopByName("SpinNow_BGM");
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WinPopup");

            _resultLayer.Init(this, (int)_spinType, _payspins);
            _resultLayer.AnimCurveDailySpin = _spinWheelCurve;
            _resultLayer.Show(_lobbyPop);
        }


        /// <summary>
        /// Called after each purchased spin stops. Three timers start together: the count-up of
        /// this payout at 0.5 s, the end of its sound at 1.5 s, and the next spin or the total at
        /// 2.0 s.
        /// </summary>
        public void OnSpinPayStopCallback()
        {
            _animator.SetInteger("start", 0);
            _animator.SetInteger("result", 2);

            _wheelPin.DOKill();
            _wheelPin.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            SoundPlayer.Instance.SoundStopByName("SpinNow_WheelSpin");
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WheelWin");

            Sequence looping = DOTween.Sequence();
            looping.AppendInterval(0.5f).OnComplete(StartWinCount);
            looping.Play();

            Sequence stopping = DOTween.Sequence();
            stopping.AppendInterval(1.5f).OnComplete(StopWinCount);
            stopping.Play();

            Sequence result = DOTween.Sequence();
            result.AppendInterval(2.0f).OnComplete(StartPaySpins);
            result.Play();
        }

        void StopWinCount()
        {
            SoundPlayer.Instance.SoundStopByName("SpinNow_WinCount");
        }



        /// <summary>
        /// Counts the current payout into its panel field and adds it to the running total. For the
        /// four-spin product, _spinLeftIndex has already been advanced by StartPaySpins, so the
        /// first spin lands in case 1 ("1st") and the fourth in case 4.
        /// </summary>
        void StartWinCount()
        {
            SoundPlayer.Instance.SoundPlayByName("SpinNow_WinCount");
            if (_productId == "0000100")
            {
                BENumber scorebonus1 = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                scorebonus1.AddUIText(_prizeSpin1Text.spinFirstBonus);
                scorebonus1.ChangeTo((ulong)_paySpinbonus, 1.0f);
            }
            else if (_productId == "0000300")
            {
                switch (_spinLeftIndex)
                {
                    case 1:
                        {
                            BENumber scorebonus1 = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                            scorebonus1.AddUIText(_prizeSpin4Text.spinFirstBonus);
                            scorebonus1.ChangeTo((ulong)_paySpinbonus, 1.0f);
                        }
                        break;
                    case 2:
                        {
                            BENumber scorebonus2 = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                            scorebonus2.AddUIText(_prizeSpin4Text.bonusSecondBonus);
                            scorebonus2.ChangeTo((ulong)_paySpinbonus, 1.0f);
                        }
                        break;
                    case 3:
                        {
                            BENumber scorebonus3 = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                            scorebonus3.AddUIText(_prizeSpin4Text.bonusThirdBonus);
                            scorebonus3.ChangeTo((ulong)_paySpinbonus, 1.0f);
                        }
                        break;
                    case 4:
                        {
                            BENumber scorebonus4 = new BENumber(BENumber.IncType.VALUE, "#,###", 0, 10000000000, 0);
                            scorebonus4.AddUIText(_prizeSpin4Text.bonusfourthBonus);
                            scorebonus4.ChangeTo((ulong)_paySpinbonus, 1.0f);
                        }
                        break;
                }
            }
            _paySpinTotal += _paySpinbonus;
        }

        /// <summary>
        /// Drives the purchased spin loop: each pass takes the next payout, lowers the remaining
        /// count and spins again 2 seconds later. OnSpinPayStopCallback calls back here until the
        /// count reaches 0, and then the total is shown.
        /// </summary>
        void StartPaySpins()
        {
            // 연속회전
            if (_spinLeftCount > 0)
            {
                // If wheel_pays has fewer entries than spins, _paySpinbonus keeps the previous
                // payout and the index does not advance.
                if (_payspins.wheel_pays.Count > _spinLeftIndex)
                {
                    _paySpinbonus = Convert.ToInt32(_payspins.wheel_pays[_spinLeftIndex++]);
                }

                _spinLeftCount--;

                if (_spinLeftCount > 0)
                {
                    _spinLeft.text = _spinLeftCount.ToString();
                }
                else
                {
                    _spinLeft.text = string.Empty;
                }

                // Resets the result state and restarts the spin state so the animator plays the
                // spin again.
                _animator.SetInteger("result", 0);
                _animator.SetInteger("start", 1);

                Sequence pay = DOTween.Sequence();
                pay.AppendInterval(2.0f).OnComplete(() =>
                {
                    // 연속 지급 스핀
                    StartSpin(_paySpinbonus);
                }
                );
                pay.Play();
            }
            else
            {
                Sequence total = DOTween.Sequence();
                total.AppendInterval(0.5f).OnComplete(OnCallbackPurchaseTotal);
                total.Play();
            }
        }

        /// <summary>
        /// Resets all per-purchase counters before loading the new payout list. Any is_valid value
        /// other than "ok" closes the popup without spinning.
        /// </summary>
        private void okWebPaymentCallback(JsonData data)
        {
            _buyFlag = false;
            _requestSpin = false;
            _purchaseBtn.SetActive(false);

            _spinLeftIndex = 0;
            _paySpinbonus = 0;
            _paySpinTotal = 0;

            _payspins.Clear();
            _payspins.SetJsonData(data);

            if (_payspins.is_valid == "ok")
            {
                Sequence score = DOTween.Sequence();
                score.AppendInterval(1.0f).OnComplete(OnShowScoreBoard);
                score.Play();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Sets the spin count from the product: 1 for "0000100" and 4 for "0000300". Any other id
        /// leaves the count at 0, so StartPaySpins goes straight to the total.
        /// </summary>
        void OnShowScoreBoard()
        {
            if (_productId == "0000100")
            {
                _spinLeftCount = 1;
                _prizeSpin1Text.score.SetActive(true);
                _prizeSpin1Text.Clear();
                _prizeSpin1.SetActive(true);
            }
            else if (_productId == "0000300")
            {
                _spinLeftCount = 4;
                _prizeSpin4Text.score.SetActive(true);
                _prizeSpin4Text.Clear();
                _prizeSpin4.SetActive(true);
            }

            if (_spinLeftCount > 0)
            {
                _spinLeft.text = _spinLeftCount.ToString();
            }
            else
            {
                _spinLeft.text = string.Empty;
            }

            Sequence _spinWheel = DOTween.Sequence();
            _spinWheel.AppendInterval(0.5f).OnComplete(StartPaySpins);
            _spinWheel.Play();
        }

        /// <summary>
        /// Store result handler. On success the title is hidden and the payment id goes to the
        /// server, which returns the payouts. On failure or a null payment the purchase buttons
        /// reappear.
        /// </summary>
        public void OnPayResult(StoreResultCode res, CPayment pay)
        {
            _buyFlag = false;

            if (res == StoreResultCode.Success && pay != null)
            {
                _requestSpin = true;
                if (_titleBG != null)
                {
                    _titleBG.SetActive(false);
                }
                CWebProtocol.Payment_DailySpin(pay.payid).Call(okWebPaymentCallback, errWebCallBack, false);
            }
            else
            {
                _requestSpin = false;
                _purchaseBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Starts a store purchase. _buyFlag blocks repeat taps until OnPayResult runs.
        /// </summary>
        public void OnButtonPurchase(string productid)
        {
            if (_buyFlag == true)
            {
                return;
            }

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick");
            _purchaseBtn.SetActive(false);

            _buyFlag = true;

            Hashtable data = new Hashtable { { "productid", productid } };
            AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "strike_it_rich", "purchasing", data);

            _productId = productid;

            // The product, pay type and result callback are registered with the payment checker
            // before the store call, so that the result can be routed back to OnPayResult.
            CPaymentCheck.Instance.BuyProductId = _productId;
            CPaymentCheck.Instance.PayType = PayType.DailySpin;
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);

            CStoreManager.Instance.BuyProductID(_productId);
        }


    }
}
