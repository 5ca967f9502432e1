/*
 * Drives one bingo popup prefab that holds seven child panels. Init hides them all, then fills and
 * shows the one matching the requested Type and wires its buttons to handlers in this class.
 * Completing a stage credits the reward once in OnButtonCollect. After stage 5 it ends the game;
 * otherwise, after a two-second delay, it reloads bingo data from the server and opens a fresh
 * STAGE_CLEAR popup that inherits this popup's banner and _isPopupStage. The purchase panel runs a
 * store purchase and, on success, reloads the data and refreshes the board passed to Init;
 * closing, destruction and the global popup-now flag all go through OnButtonClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using DG.Tweening;

namespace SytaTo {
    public class BingoPopup : CPopupLayer {
        /// <summary>
        /// 빙고팝업
        /// </summary>
        public enum Type : int {
            COMPLETE = 0,       // 완료
            COMPLETE_ALL,       // 모두완료
            READY,              // 준비하다
            OOPS,               // 기간종료
            HELP,               // 빙고규칙
            STAGE_CLEAR,        // 스테이지 클리어
            PURCHASE,           // 구매
        }
        private const string LOG_TAG = "BINGO_POPUP";
        /// <summary>
        /// Blocks a second purchase while one is pending. It is set in OnButtonBuy and cleared in
        /// OnPayResult whatever the result.
        /// </summary>
        private bool _buyFlag;
        /// <summary>
        /// Guards OnButtonCollect so the reward is credited at most once; ClearOldStageData resets
        /// it.
        /// </summary>
        private bool _isCollect; // 팝업수정: 코인 획득 시점 체크

        public BingoPopup()
        {

        }

        /// <summary>
        /// Board passed to Init. okPaymentCallback calls it without a null check, so the PURCHASE
        /// popup needs one, while ClearOldStageData skips it when null.
        /// </summary>
        private BingoGame _board;
        /// <summary>
        /// Optional banner. Every use checks it for null, and it is handed on to the follow-up
        /// STAGE_CLEAR popup and to a newly opened board.
        /// </summary>
        private BingoBanner _banner;

        /// <summary>
        /// Mirrors the share toggle of the completion panels and is read once in OnButtonCollect to
        /// decide whether to post the reward feed.
        /// </summary>
        private bool _shareFeed;    // 피드 보내기

        // 스테이지
        private Button _arrowLeft;
        private Button _arrowRight;
        /// <summary>
        /// When true, the stage buttons open the bingo board; when false they only close the popup.
        /// Init sets it for COMPLETE and READY, and callers can set it through IsPopupStage.
        /// </summary>
        private bool _isPopupStage;
        private ScrollRect _stageScroll;
        private RectTransform _stageAllTrans;
        /// <summary>
        /// Distance in local units that one arrow click slides the stage strip.
        /// </summary>
        private int _stageXOffset = 250;

        public bool IsPopupStage { set { _isPopupStage = value; } }

        public void SetBingoBanner(BingoBanner banner) { _banner = banner; }

        public void Init(Type type, BingoGame board = null)
        {
            SoundPlayer.Instance.SoundPlayByName("Bingo_CommonPopup", 0f, false);
            _board = board;

            // 완료
            GameObject goComplete = ObjectUtil.Find(gameObject, "Completed", true);
            GameObject goCompleteAll = ObjectUtil.Find(gameObject, "All_Completed", true);
            GameObject goReady = ObjectUtil.Find(gameObject, "Ready", true);
            GameObject goEventEnd = ObjectUtil.Find(gameObject, "Oops", true);
            GameObject goHelp = ObjectUtil.Find(gameObject, "Event_Period", true);
            GameObject goStatus = ObjectUtil.Find(gameObject, "Stage_Clear", true);
            GameObject goPurchase = ObjectUtil.Find(gameObject, "Purchase", true);


            // Every panel is hidden first so exactly one is visible after the switch. Each of the
            // seven names must exist under this object, since SetActive is called on every result.
            goComplete.SetActive(false);
            goCompleteAll.SetActive(false);
            goReady.SetActive(false);
            goEventEnd.SetActive(false);
            goHelp.SetActive(false);
            goStatus.SetActive(false);
            goPurchase.SetActive(false);


            // READY and OOPS neither set _selfDestroy nor mark a popup as open, so closing them
            // only hides the popup; every other type is destroyed on close.
            switch (type)
            {
                case Type.COMPLETE: // 스테이지 완료
                    // _selfDestroy makes OnButtonClose destroy this object instead of only hiding
                    // it.
                    _selfDestroy = true;

                    // okRequestCallback copies this flag to the follow-up STAGE_CLEAR popup, so
                    // that popup's stage buttons will open the board.
                    _isPopupStage = true;
                    CTopScene.Instance.setIsPopupNow(true);
                    SetStageCompleteUI(goComplete);
                    break;

                case Type.COMPLETE_ALL: // 모두 완료(마지막)
                    _selfDestroy = true;
                    CTopScene.Instance.setIsPopupNow(true);
                    SetStageCompleteAllUI(goCompleteAll);
                    break;

                case Type.READY: // 드로우볼 준비
                    _isPopupStage = true;
                    SetReadyDrawBallUI(goReady);
                    break;

                case Type.OOPS: // 기간 만료
                    SetEventEndUI(goEventEnd);
                    break;

                case Type.HELP: // 빙고 도움말
                    _selfDestroy = true;
                    CTopScene.Instance.setIsPopupNow(true);
                    SetHelpUI(goHelp);
                    break;

                case Type.STAGE_CLEAR: // 빙고 스테이지 상태
                    _selfDestroy = true;
                    CTopScene.Instance.setIsPopupNow(true);
                    SetStageStatusUI(goStatus);
                    break;

                case Type.PURCHASE: // 빙고 드로우볼 충전하기
                    _selfDestroy = true;
                    CTopScene.Instance.setIsPopupNow(true);
                    SetPurchaseUI(goPurchase);
                    break;
            }
        }

        //===================================================================================
        // 결제
        //===================================================================================
        private void SetPurchaseUI(GameObject parent)
        {
            BingoGameData gameData = CGameManager.Instance.BingoGameData;

            // 닫구
            Button closeButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            closeButton.onClick.AddListener(OnButtonClose);

            // 구매
            Button bronzeBtn = ObjectUtil.Find(parent, "Btn_Bronze", true).GetComponent<Button>();
            // Each tier button buys a fixed product id, converted to the string form OnButtonBuy
            // expects.
            bronzeBtn.onClick.AddListener(() => { OnButtonBuy(string.Empty + 8100100); });

            Button goldBtn = ObjectUtil.Find(parent, "Btn_Gold", true).GetComponent<Button>();
            goldBtn.onClick.AddListener(() => { OnButtonBuy(string.Empty + 8100200); });

            parent.SetActive(true);
        }

        public void OnButtonBuy(string pid)
        {
            // Ignores taps while a purchase is in flight; the flag stays set until the store
            // reports back through OnPayResult.
            if (_buyFlag)
            {
                return;
            }
            else
                _buyFlag = true;

            SoundPlayer.Instance.SoundPlayByName("CommonPurchaseClick", 0f, false); // 버튼 클릭 효과음

            // The payment checker gets the product, pay type and result callback before the store
            // call, so the result is routed back to OnPayResult.
            CPaymentCheck.Instance.BuyProductId = pid;
            CPaymentCheck.Instance.PayType = PayType.Bingo;
            CPaymentCheck.Instance.SetOnPayResult(OnPayResult);

            productInfo _pinfo = CStoreManager.Instance.GetProductInfo(pid);
            // The initiation analytics event is sent only when the store returns product info; the
            // purchase itself goes ahead either way.
            if (_pinfo != null)
            {
                AppLogEvent.Instance.PaymentInitiatedEvent(pid, _pinfo.amount);
            }

            string paymentType = "none";
            string payfreq = "0";
            CStoreManager.Instance.BuyProductID(pid, "");
        }

        public void OnPayResult(StoreResultCode res, CPayment pay)
        {
            // Cleared first so any result, including a failure, re-enables the buy buttons.
            _buyFlag = false;

            if (res == StoreResultCode.OnPayResult_Success)
            {
                // Only a successful result with a payment object triggers the server request;
                // other outcomes change nothing else.
                if (pay != null)
                {
                    // The spinner stays up until okPaymentCallback or errWebEnterCallBack hides
                    // it.
                    CTopScene.Instance.ShowWaitSpinner(true);

                    CWebProtocol.BingoGame(16).Call(okPaymentCallback, errWebEnterCallBack);
                }
            }
        }

        private void okPaymentCallback(JsonData json)
        {
            CTopScene.Instance.ShowWaitSpinner(false);
            // The server response replaces the local bingo data before the board redraws its draw
            // count from it.
            CGameManager.Instance.BingoGameData.SetJsonData(json);

            OnButtonClose();
            _board.SetBingoDrawsUI();

            // 은행에서 드로우볼 충전이 가능하다.
            if (_banner != null)
                _banner.CheckAllData();
        }

        //===================================================================================
        // 드로우볼 준비 팝업
        //===================================================================================
        private void SetReadyDrawBallUI(GameObject parent)
        {
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;

            Button okButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            // Listeners are removed before adding, so setting up this panel again does not stack
            // duplicate handlers.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(OnButtonClose);

            Button collectButton = ObjectUtil.Find(parent, "Btn_Collect", true).GetComponent<Button>();
            collectButton.onClick.RemoveAllListeners();
            collectButton.onClick.AddListener(() => { OnButtonGoToStage(bingoData.stage); });

            GameObject draws = ObjectUtil.Find(parent, "Draws", true);
            GameObject maximum = ObjectUtil.Find(parent, "Maximum", true);

            draws.SetActive(false);
            maximum.SetActive(false);

            // Fifteen or more remaining draws show the Maximum panel instead of a count. For
            // example, 7 shows the Draws panel reading "7", while 15 or 20 show Maximum.
            if (bingoData.leftdraws >= 15)
            {
                maximum.SetActive(true);
            }
            else
            {
                draws.SetActive(true);
                ImageFont draws_Font = ObjectUtil.Find(draws, "DrawsImg_Font", true).GetComponent<ImageFont>();
                draws_Font.text = bingoData.leftdraws.ToString();
            }

            parent.SetActive(true);
        }

        //===================================================================================
        // 빙고 스테이지 완료 모두 완료 상황
        //===================================================================================
        private void SetStageCompleteAllUI(GameObject parent)
        {
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;

            Button okButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            // Here the close button only closes, so the final reward is credited only through the
            // collect button.
            okButton.onClick.AddListener(OnButtonClose);

            Button collectButton = ObjectUtil.Find(parent, "Btn_Collect", true).GetComponent<Button>();
            collectButton.onClick.AddListener(OnButtonCollect);

            Toggle checkToggle = ObjectUtil.Find(parent, "Check_Toggle", true).GetComponent<Toggle>();
            checkToggle.onValueChanged.AddListener(OnShareComplete);

            // Guests cannot share, so the toggle is hidden and _shareFeed stays false.
            if (GameUser.Instance.IsGuest() == true)
                checkToggle.gameObject.SetActive(false);
            else
                checkToggle.gameObject.SetActive(true);

            // 보상금 표시 - 마지막 스테이지의 보상금
            ImageFont cur_Font = ObjectUtil.Find(parent, "Imgfont_1", true).GetComponent<ImageFont>();
            // Shows the current stage's prize. The "##,###" format adds group separators, so
            // 250000 becomes "250,000", and a zero prize renders as an empty string.
            cur_Font.text = string.Format("{0:##,###}", bingoData.GetStagePrize(bingoData.stage));

            parent.SetActive(true);

            SoundPlayer.Instance.SoundPlayByName("Bingo_Completed", 0f, false);
        }

        //===================================================================================
        // 빙고 스테이지 완료 상황
        //===================================================================================
        private void SetStageCompleteUI(GameObject parent)
        {
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;

            Button okButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            // Both buttons collect, so dismissing this panel still credits the reward and moves on
            // to the next stage.
            okButton.onClick.AddListener(OnButtonCollect);

            Button collectButton = ObjectUtil.Find(parent, "Btn_Collect", true).GetComponent<Button>();
            collectButton.onClick.AddListener(OnButtonCollect);

            Toggle checkToggle = ObjectUtil.Find(parent, "Check_Toggle", true).GetComponent<Toggle>();
            checkToggle.onValueChanged.AddListener(OnShareComplete);

            if (GameUser.Instance.IsGuest() == true)
                checkToggle.gameObject.SetActive(false);
            else
                checkToggle.gameObject.SetActive(true);

            // 다음 스테이지가 있는 경우
            // 보상금 표시 - 다음 스테이지의 보상금
            ImageFont next_Font = ObjectUtil.Find(parent, "Imgfont_0", true).GetComponent<ImageFont>();
            // The next stage's prize comes from GetStagePrize(stage + 1), while the current panel
            // uses bingoData.reward rather than a prize lookup.
            next_Font.text = string.Format("{0:##,###}", bingoData.GetStagePrize(bingoData.stage + 1));

            // 보상금 표시 - 현재 스테이지의 보상금
            ImageFont cur_Font = ObjectUtil.Find(parent, "Imgfont_1", true).GetComponent<ImageFont>();
            cur_Font.text = string.Format("{0:##,###}", bingoData.reward);

            parent.SetActive(true);

            SoundPlayer.Instance.SoundPlayByName("Bingo_Completed", 0f, false);
        }

        void OnShareComplete(bool isOn)
        {
            if(isOn == true)
                _shareFeed = true;
            else
                _shareFeed = false;
        }

        // 팝업수정: 코인 획득 버튼 시점으로 수정
        private void OnButtonCollect()
        {
            // Later taps return early. The close and collect buttons of the COMPLETE panel both
            // land here, and this keeps the reward from being added twice.
            if (_isCollect)
                return;
            else
                _isCollect = true;

            // The balance is read before any change so SetCoinBalance can animate from the old
            // amount by rewardCoin.
            ulong coin        = GameUser.Instance.Coin;
            int rewardCoin    = CGameManager.Instance.BingoGameData.reward;

            // When GameKind is above zero, the reward is also added to the slot's Balance;
            // otherwise only the displayed coin balance is animated here.
            if (CGameManager.Instance.GameKind > 0) // 로비 메인에서는 서버에 등록시킨다.
                SingletonMonoBehaviour<SytaTo.Slot.CSlot>.Instance.Balance += (ulong)rewardCoin;

            CTopScene.Instance.SetCoinBalance((double)coin, (double)rewardCoin, 1.0f, true);

            // The feed receives the reward formatted with group separators.
            if (_shareFeed == true)
                ShareFeed.Bingo(rewardCoin.ToString("##,###"));

            // 팝업수정: 코인 중복 획득 체크
            if (CGameManager.Instance.BingoGameData.stage == 5)
            {
                // Stage 5 ends the run: old stage data is cleared, the game is marked not started
                // and the banner is hidden, with no server call.
                ClearOldStageData();
                CGameManager.Instance.BingoGameData.isStart = false;

                if(_banner != null)
                    _banner.gameObject.SetActive(false);
            }
            else
            {
                // Any other stage waits two seconds before asking the server for the next stage.
                // okRequestCallback continues the flow; on error the popup just closes and
                // _isCollect stays set.
                DOVirtual.DelayedCall(2f, () =>
                {
                    CTopScene.Instance.ShowWaitSpinner(true);
                    CWebProtocol.BingoGame(16).Call(okRequestCallback, errWebEnterCallBack);
                });
            }
        }

        void ClearOldStageData()
        {
            // Closing comes first, so a _selfDestroy popup is queued for destruction at frame end
            // while the remaining lines still run.
            OnButtonClose();
            if (_board != null) _board.Hide(false);

            // 이전 스테이지 데이타를 구한다.
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;
            // laststage records the stage just finished so the next status popup can animate it
            // once. numbers and matchflow are emptied for the next board.
            bingoData.laststage = bingoData.stage;
            bingoData.numbers.Clear();
            bingoData.matchflow.Clear();
            // Reset so a later collect is accepted again.
            _isCollect = false;
        }

        public void okRequestCallback(JsonData data)
        {
            // ClearOldStageData runs before SetJsonData, so laststage keeps the stage just
            // completed rather than one taken from the new response.
            CTopScene.Instance.ShowWaitSpinner(false);

            // 이전 스테이지 데이타를 구한다.
            ClearOldStageData();

            // 팝업수정: 코인획득 팝업 버튼 시점으로 수정
            CGameManager.Instance.BingoGameData.SetJsonData(data);

            // 스테이지 완료 화면을 대신해 팝업을 띄운다.
            BingoPopup bingoPopup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI);
            // Init runs before IsPopupStage is copied; this works because STAGE_CLEAR setup does
            // not touch the flag and the stage buttons read it only at click time.
            bingoPopup.Init(Type.STAGE_CLEAR);
            bingoPopup.IsPopupStage = _isPopupStage;
            bingoPopup.SetBingoBanner(_banner);
            bingoPopup.Show(CTopScene.Instance.PopUI);
        }

        public void errWebEnterCallBack(string obj)
        {
            // Any web failure just hides the spinner and closes; nothing is retried.
            CTopScene.Instance.ShowWaitSpinner(false);
            OnButtonClose();
        }

        //===================================================================================
        // 기간 종료
        //===================================================================================
        private void SetEventEndUI(GameObject parent)
        {
            Button okButton = ObjectUtil.Find(parent, "Btn_Okay", true).GetComponent<Button>();
            okButton.onClick.AddListener(OnButtonClose);

            Button closeButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            closeButton.onClick.AddListener(OnButtonClose);

            parent.SetActive(true);
        }

        //===================================================================================
        // 닫기
        //===================================================================================
        public override void OnButtonClose()
        {
            // Hide runs every time, and only _selfDestroy popups are also destroyed. The popup-now
            // flag is cleared even for types that never set it.
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick", 0f, false);
            Hide();
            if (_selfDestroy == true)
            {
                DestroyObject(gameObject);
            }
            CTopScene.Instance.setIsPopupNow(false);
        }

        //===================================================================================
        // 일정 & 이벤트 팝업
        //===================================================================================
        private void SetHelpUI(GameObject parent)
        {
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;

            Button okButton = ObjectUtil.Find(parent, "Btn_Okay", true).GetComponent<Button>();
            okButton.onClick.AddListener(OnButtonClose);

            Button closeButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            closeButton.onClick.AddListener(OnButtonClose);

            // 이벤트 기간
            Text topText = ObjectUtil.Find(parent, "Top_Text", true).GetComponent<Text>();
            // 참가를 원하시면
            Text botText = ObjectUtil.Find(parent, "Bottom_Text", true).GetComponent<Text>();

            // The period texts are copied from the bingo data without formatting.
            topText.text = bingoData.periodRange;
            botText.text = bingoData.periodLimited; // Local 값으로 셋팅한다.

            parent.SetActive(true);
        }

        //===================================================================================
        // 스테이지 상황
        //===================================================================================
        private void SetStageStatusUI(GameObject parent)
        {
            BingoGameData bingoData = CGameManager.Instance.BingoGameData;

            Button closeButton = ObjectUtil.Find(parent, "Btn_Close", true).GetComponent<Button>();
            closeButton.onClick.AddListener(OnButtonClose);

            //=======================================================================
            // 스테이지
            //=======================================================================
            _stageScroll = ObjectUtil.Find(parent, "Stage_Content", true).GetComponent<ScrollRect>();
            // OnStageListChanged keeps the arrow buttons in step with the scroll position.
            _stageScroll.onValueChanged.AddListener(OnStageListChanged);

            GameObject stageAll = ObjectUtil.Find(parent, "Stage_All", true);
            _stageAllTrans = stageAll.GetComponent<RectTransform>();

            // Stages run from 1 to 5, and a missing StageN object is skipped. Each stage found is
            // put in one of three states by comparing its number with bingoData.stage.
            for (int i = 1; i <= 5; i++)
            {
                string stageName = string.Format("Stage{0}", i);
                GameObject stageObj = ObjectUtil.Find(stageAll, stageName, true);

                if (stageObj == null)
                    continue;

                // 보상금이 표시된다.
                ImageFont money_Font = ObjectUtil.Find(stageObj, "ImgFont", true).GetComponent<ImageFont>();
                // GetStagePrize takes the 1-based stage number.
                money_Font.text = bingoData.GetStagePrize(i).ToString("##,###");

                GameObject playNowBtnObj = ObjectUtil.Find(stageObj, "Btn_Playnow", true);
                Button playNowBtn = playNowBtnObj.GetComponent<Button>();
                playNowBtn.onClick.AddListener(() => { OnButtonGoToStage(i); });

                GameObject stopObj = ObjectUtil.Find(stageObj, "Completed_Stop", true);
                GameObject ani_Obj = ObjectUtil.Find(stageObj, "Completed_Ani", true);

                GameObject lockedBtnObj = ObjectUtil.Find(stageObj, "Btn_Locked", true);
                Button lockedBtn = lockedBtnObj.GetComponent<Button>();
                // The locked button's component is disabled, so it only displays the lock.
                lockedBtn.enabled = false;

                // 초기 꺼둔다.
                stopObj.SetActive(false);
                ani_Obj.SetActive(false);

                // 스테이지는 완료 오픈 안된 스테이지 순으로 오픈하여 출력한다.
                if (i > bingoData.stage) // 오픈 안된 스테이지
                {
                    // With stage 3, stages 4 and 5 show the lock, 1 and 2 show as completed with
                    // play disabled, and 3 gets an active play button.
                    playNowBtnObj.SetActive(false);
                    lockedBtnObj.SetActive(true);
                    stopObj.SetActive(false);
                }
                else if (i < bingoData.stage) // 완료된 스테이지
                {
                    playNowBtn.interactable = false;
                    lockedBtnObj.SetActive(false);

                    // 팝업수정: 지금 막 완료된 스테이지에는 Ani 클로버를 표시한다.
                    if (bingoData.laststage == i)
                    {
                        // The completed stage that laststage names plays its animation after one
                        // second instead of showing the static mark. laststage then becomes -1, so
                        // later status popups show it static.
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            ani_Obj.SetActive(true);
                        });
                        bingoData.laststage = -1;
                    }
                    else
                    {
                        stopObj.SetActive(true);
                    }
                }
                else
                {
                    playNowBtnObj.SetActive(true);
                    playNowBtn.interactable = true;
                    lockedBtnObj.SetActive(false);
                    stopObj.SetActive(false);
                }
            }

            _arrowLeft = ObjectUtil.Find(parent, "Arrow_L", true).GetComponent<Button>();
            _arrowLeft.onClick.AddListener(OnButtonStageLeft);

            _arrowRight = ObjectUtil.Find(parent, "Arrow_R", true).GetComponent<Button>();
            _arrowRight.onClick.AddListener(OnButtonStageRight);

            // After half a second, a stage above 2 slides the strip left by 80 units per stage, so
            // stage 3 moves 240 and stage 5 moves 400. Stages 1 and 2 stay put, since three stages
            // fit on screen.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                // 첫시작이 아니라면
                // 화면에 보이는 부분은 3개이다.
                if (bingoData.stage > 2)
                {
                    int offset = 80 * bingoData.stage;

                    Vector3 pos = _stageAllTrans.localPosition;
                    _stageAllTrans.DOLocalMoveX(pos.x - offset, 0.3f);
                }
            });

            parent.SetActive(true);
        }

        void OnButtonGoToStage(int stage)
        {
            // With _isPopupStage false this only closes. Otherwise an empty matrix means the board
            // has no data yet, so it is fetched first and okFirstCallback opens the board; a
            // filled matrix opens it at once.
            if (_isPopupStage == true)
            {
                BingoGameData bingoData = CGameManager.Instance.BingoGameData;
                // 드로우볼 대기중이다.
                if (bingoData.matrix.Count <= 0)
                {
                    CTopScene.Instance.ShowWaitSpinner(true);
                    CWebProtocol.BingoGame(16).Call(okFirstCallback, errWebEnterCallBack);
                }
                else
                {
                    ShowBingoBoard();
                }
            }
            else
            {
                OnButtonClose();
            }
        }

        private void okFirstCallback(JsonData json)
        {
            CTopScene.Instance.ShowWaitSpinner(false);
            CGameManager.Instance.BingoGameData.SetJsonData(json);

            ShowBingoBoard();
        }

        private void ShowBingoBoard()
        {
            // This popup closes before the board is created. The banner and its play callback are
            // attached only when a banner exists.
            OnButtonClose();

            BingoGame bingoGame = CPopupManager.Instance.CreateBingoGameBoard(CTopScene.Instance.PopUI);
            if(_banner != null)
            {
                bingoGame.SetBingoBanner(_banner);
                bingoGame.SetPlayCallback(_banner.OnPlayCallback);
            }
            bingoGame.Show(CTopScene.Instance.PopUI);
        }

        private void OnStageListChanged(Vector2 pos)
        {
            // pos.x is the horizontal normalized scroll position: below 0 disables the left arrow,
            // 1 or more disables the right, and anything between enables both.
            if (pos.x < 0.0f)
            {
                _arrowLeft.interactable = false;
                _arrowRight.interactable = true;
            }
            else if (pos.x >= 1.0f)
            {
                _arrowLeft.interactable = true;
                _arrowRight.interactable = false;
            }
            else
            {
                _arrowLeft.interactable = true;
                _arrowRight.interactable = true;
            }
        }

        /// <summary>
        /// 스테이지 좌로 
        /// </summary>
        void OnButtonStageLeft()
        {
            Vector3 pos = _stageAllTrans.localPosition;
            _arrowRight.interactable = true;

            // Slides the strip right by _stageXOffset unless its x is already above -430, in which
            // case the left arrow is disabled instead. For example, from -650 it moves to -400,
            // and the next click finds -400 above -430 and stops.
            if (pos.x > -430f)
            {
                _arrowLeft.interactable = false;
                return;
            }

            float next = pos.x + _stageXOffset;
            _stageAllTrans.DOLocalMoveX(next, 0.3f);
        }

        /// <summary>
        /// 스테이지 우로
        /// </summary>
        void OnButtonStageRight()
        {
            Vector3 pos = _stageAllTrans.localPosition;
            _arrowLeft.interactable = true;

            // This is the mirror of the left button: it slides left by _stageXOffset unless x is
            // below -800. For example, from -400 it goes to -650 and then -900, after which the
            // next click disables the right arrow.
            if (pos.x < -800f)
            {
                _arrowRight.interactable = false;
                return;
            }

            float next = pos.x - _stageXOffset;
            _stageAllTrans.DOLocalMoveX(next, 0.3f);
        }
    }
}
