/*
 * Runs a reel slot machine as a per-scene singleton. Start lays out the reels, symbol pools, pay
 * lines and frames. For a logged-in user it then loads the bet table, picks a starting bet and
 * asks the server to confirm it; that reply sets InInit so that Spinable can pass. Spin charges
 * the balance, sends the request and starts every reel, and ApplyResult hands the server's symbols
 * to the reels. Update then stops the reels one by one, calls CheckWin, cycles the winning lines
 * and steps through nine effect slots before it fires EffectEndCallback. The In* flags,
 * EffectCount and EffectActive are the state these phases share, and subclasses fill in the
 * virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;


namespace SytaTo.Slot
{
    /// <summary>
    /// Reached through Instance. InitPool, GetSymbolByCode and the other lookups read their lists
    /// through Instance, so the singleton and this component must be the same object for pooling
    /// and lookups to agree.
    /// </summary>
    public class CSlot : SingletonMonoBehaviour<CSlot>
    {

        /// <summary>
        /// These static events are raised directly. Spin raises OnSpinBegin and OnSpinBeginSound on
        /// every spin, and Update raises OnEffectStart on each frame it steps an effect slot, so
        /// handlers must be attached before those calls run.
        /// </summary>
        public static event Action OnSpinBeginSound;
        public static event Action OnSpinBegin;
        public static event Action OnEffectStart;

        #region Variables & Property =========================

        /// <summary>
        /// Cached in Awake.
        /// </summary>
        public Transform tr;

        // 릴 배열
        public List<CReel> Reels = new List<CReel>();

        // 심볼 배열
        public List<Symbol> Symbols = new List<Symbol>();
        /// <summary>
        /// A non-empty BlurSymbols list switches InitPool into blur mode and sets isBlurReel.
        /// </summary>
        public List<Symbol> BlurSymbols = new List<Symbol>();

        /// <summary>
        /// Per-line bet amounts, flattened from the bet channel groups row by row in
        /// setEnterProtocol. Bet is an index into this list.
        /// </summary>
        public List<float> BetTable = new List<float>();

        public CGameManager m_gm;
        public PayLines m_paylines;

        /// <summary>
        /// Found on the "Line" child by SetInitLine. MatchLineHide tolerates it being unset, but
        /// the ShowLine calls use it directly.
        /// </summary>
        public CPayLines lines;


        /// <summary>
        /// These hooks are wired in the scene. ReelStopCallback gets each reel index as that reel
        /// settles. SpinEndCallback fires after CheckWin once the last reel has stopped.
        /// EffectShowCallback gets effect slots 1 to 8 whose count is nonzero. EffectEndCallback
        /// closes the result phase once every slot is past.
        /// </summary>
        public IntEvent ReelStopCallback;
        public UnityEvent SpinEndCallback;
        public IntEvent EffectShowCallback;
        public UnityEvent EffectEndCallback;

        /// <summary>
        /// Replaced by the user's coin in Start. It is unsigned, so Spin checks Balance &lt;
        /// TotalBet before every subtraction.
        /// </summary>
        ulong _balance = 2000L;
        /// <summary>
        /// Index into BetTable, clamped by BetSet. The server request and the logs receive it as
        /// Bet + 1.
        /// </summary>
        int _bet;
        ulong _realBet;
        /// <summary>
        /// Always set together with _realBet in BetSet, as Line × _realBet.
        /// </summary>
        ulong _totalBet;
        int _line;
        /// <summary>
        /// These phase flags gate Update and Spinable. _inSpin runs from Spin until the last reel
        /// stops, and _inResult from ApplyResult until EffectEndCallback fires. _inInit is set once
        /// the server confirms the bet. _inWinCount is set by the win display and cleared only
        /// through setWinCountFalse or its setter. _inEffectPopup is set when the spin reports a
        /// big win.
        /// </summary>
        bool _inSpin = false;
        bool _inResult = false;
        bool _inInit = false;
        bool _inWinCount = false;
        bool _inAutoSleep = false;
        bool _inEffectPopup = false;

        /// <summary>
        /// Symbol rows per reel used in the grid arithmetic. Server symbols are indexed as
        /// Reels.Count * row + reel, and each reel's RealtimeValues gets RowCount + 1 slots.
        /// </summary>
        public int RowCount = 5;

        // 스핀 체크를 위한 점수
        public float SpinAge = 0;

        // 지연 스핀
        [HideInInspector]
        public float FspinGap = 0.0f;
        /// <summary>
        /// FspinGap collects elapsed time once every effect slot is done. Because SpinGapSleepTime
        /// is 0, EffectEndCallback fires on the first frame that has any elapsed time.
        /// </summary>
        [HideInInspector]
        public const float SpinGapSleepTime = 0.0f;

        // Big-win tiers as BigwinType returns them (1 big, 2 super, 3 mega, 4 jackpot); TR and WJ name them.
        public enum BigWinType { None = 0, Nice = 1, BigWin = 1, Super = 2, SuperBigWin = 2, Mega = 3, Jackpot = 4 }
        public enum EnumEventType { None = 0, BigWinpop = 1, Megawin = 2, Bigwin = 3, Jackpot = 4 }
        // WJ's jackpot kinds as extras[0] carries them (WJFreespin.endPick: 0 grand, 1 mega, 2 major, 3 minor).
        public enum MiniGameFeature { Grand = 0, Mega = 1, Super = 2, Minor = 3 }
        // LOGO is past the last effect slot (0..8): no effect runs after it.
        public enum EffectPosFromType { LOGO = 9 }

        /// <summary>
        /// A value of -1 means no reel has been told to stop yet. In that state Update adds time to
        /// SpinAge until it passes FirstReelStopTime with a result in hand, then stops reel 0 and
        /// walks upward through Reels.
        /// </summary>
        public int ActiveReel = -1;

        /// <summary> 초당 700 픽셀 가속하여 멈춤 </summary>
        public float BreakAcceleration = 700.0f;

        /// <summary> 초당 3000 픽셀 가속 하여 속도 업 </summary>
        public float Acceleration = 3000.0f;

        /// <summary> 초속 2000 픽셀 이상 속도가 나지 않도록 제한 </summary>
        public float SpeedMax = 2000.0f;

        /// <summary> 릴 멈춤 최소 이동 거리 </summary>
        public float MinimumRotateDistance = 10.0f;
        /// <summary> 계산형 릴 멈춤 이동 거리 </summary>
        public float MinimumRotateDistancePredict = 80.0f;

        public List<int[]> ConstReel;

        public int SymbolWidth;

        public int SymbolSize = 160;

        public int MarginSize = 25;

        /// <summary>
        /// Set in Start as SymbolSize + MarginSize, which gives 160 + 25 = 185 with the defaults.
        /// </summary>
        public float SymbolSizePlusMargin;

        public float DampingHeight;

        /// <summary>
        /// True while an effect slot is playing. Update does not advance EffectActive until
        /// something clears it.
        /// </summary>
        public bool InEffectShow = false;

        /// <summary>
        /// Nine effect slots indexed by EffectActive, where a nonzero entry means that slot has
        /// something to show. CheckWin sets slot 0 for any pay, Update also checks slot 7, and Spin
        /// clears every slot.
        /// </summary>
        public int[] EffectCount;
        /// <summary>
        /// Holds -1 before the first result. CheckWin sets it to 0 and Update advances it; a value
        /// of 9 or more means every slot is done.
        /// </summary>
        public int EffectActive = -1;

        #region 테스트 =========================

        private int _winShowBlinkCount = 2;

        /// <summary> 승리 라인 반짝임 시간 </summary>
        private float _winShowPeriod = 2f;

        /// <summary>
        /// _winOffset 0 shows all paying lines at once, and n shows the nth pay after ApplyResult's
        /// sort. _winShowAge times each showing against _winShowPeriod.
        /// </summary>
        int _winOffset = 0;
        float _winShowAge = 0;

        ulong _gameWin = 0;
        ulong _freeSpinTotalWins = 0;

        protected int WinOffset { get { return _winOffset; } set { _winOffset = value; } }

        protected float WinShowAge { get { return _winShowAge; } set { _winShowAge = value; } }

        protected int WinShowBlinkCount { get { return _winShowBlinkCount; } set { _winShowBlinkCount = value; } }

        protected float WinShowPeriod { get { return _winShowPeriod; } set { _winShowPeriod = value; } }

        /// <summary>
        /// One entry per reel, sized in Awake.
        /// </summary>
        protected bool[] ScatterPos;
        #endregion

        /// <summary>
        /// Sent as the "choice" parameter when Spin runs with the "choice" prototype.
        /// </summary>
        internal int ChoiceNum;

        public ulong Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }
        public int Bet
        {
            get { return _bet; }
            set { _bet = value; }
        }
        public ulong RealBet
        {
            get { return _realBet; }
            set { _realBet = value; }
        }
        public ulong TotalBet
        {
            get { return _totalBet; }
            set { _totalBet = value; }
        }
        public int Line
        {
            get { return _line; }
            set { _line = value; }
        }
        public bool InSpin
        {
            get { return _inSpin; }
            set { _inSpin = value; }
        }
        public bool InResult
        {
            get { return _inResult; }
            set { _inResult = value; }
        }
        public bool InInit
        {
            get { return _inInit; }
            set { _inInit = value; }
        }
        public bool InWinCount
        {
            get { return _inWinCount; }
            set { _inWinCount = value; }
        }
        public bool InEffectPopup
        {
            get { return _inEffectPopup; }
            set { _inEffectPopup = value; }
        }
        public bool InAutoSleep
        {
            get { return _inAutoSleep; }
            set { _inAutoSleep = value; }
        }

        /// <summary>
        /// GameWin is reset by every Spin and gains each totalPay in CheckWin. FreeSpinTotalWins is
        /// reset when a paid spin starts and grows only during free spins. getBigWinPay chooses
        /// between the two.
        /// </summary>
        public ulong GameWin { get { return _gameWin; } set { _gameWin = value; } }
        public ulong FreeSpinTotalWins { get { return _freeSpinTotalWins; } set { _freeSpinTotalWins = value; } }
        int _tourneyTime = 0;

        public int TourneyTime { get { return _tourneyTime; } set { _tourneyTime = value; } }

        #endregion ======================================


        public GameObject DefaultFrame;
        public GameObject FreeSpinFrame;

        public List<Animator> DefaultReelBG;
        public List<Animator> FreeSpinFrameReelBG;

        public bool isBlurReel = false;

        // # BINGO ======================
        BingoBanner _bingoBanner;
        /// <summary>
        /// While true, ReelSnap ignores the player. levelCheck sets it back to false on every
        /// result.
        /// </summary>
        public bool InLevelUpEffect = false;
        public string reelSpinSoundName = string.Empty;
        /// <summary>
        /// spinStratTime stamps realtimeSinceStartup when Spin sends its request. ApplyResult turns
        /// spinEndTime into the seconds elapsed until the reply, for the spin log.
        /// </summary>
        public float spinStratTime;
        public float spinEndTime;

        /// <summary>
        /// Minimum seconds after Spin before reel 0 is told to stop, even if the result has already
        /// arrived. ReelSnap sets SpinAge to 0.51 to pass this wait.
        /// </summary>
        public float FirstReelStopTime = 0.1f;
        #region UNITY LIFECYCLE =========================

        /// <summary>
        /// Caches the transform and the game manager, gives EffectCount its nine slots and gives
        /// ScatterPos one entry per reel; every entry is false after the Clear calls. Reels must
        /// already be filled, because ScatterPos is sized from it.
        /// </summary>
        public virtual void Awake()
        {
            tr = transform;
            m_gm = CGameManager.Instance;
            EffectCount = new int[9];
            Array.Clear(EffectCount, 0, EffectCount.Length);
            ScatterPos = new bool[Reels.Count];
            ScatterPos[2] = true;
            Array.Clear(ScatterPos, 0, ScatterPos.Length);
        }
        /// <summary>
        /// Order matters here. SetInitLine finds lines before setEnterProtocol's CreateLine uses
        /// it, while MatchLineHide runs earlier and skips the line hide if lines is still unset.
        /// The bet table and the server bet call run only for a user whose id is not "0" and whose
        /// coin is not negative; otherwise InInit stays false and Spinable refuses every spin.
        /// </summary>
        void Start()
        {
            setReelStrip();
            InitPool();

            SymbolSizePlusMargin = SymbolSize + MarginSize;
            DampingHeight = 0.0f;

            SetInitSymbol();
            MatchLineHide();
            SetInitLine();
            SetFrameBG();
            InitSlot();
            if (GameUser.Instance.Id != "0")
            {
                if (GameUser.Instance.Coin >= 0L)
                {
                    Balance = GameUser.Instance.Coin;

                    if (CTopScene.Instance != null)
                    {
                        CTopScene.Instance.Balance.ChangeTo(Balance, 1.5f);
                    }

                    setEnterProtocol();
                }
            }
            InitBingo();
        }

        /// <summary>
        /// Creates and shows the bingo banner only when bingo has started. Otherwise _bingoBanner
        /// stays null, and SetBingoEffect and UpdateBingoBanner return without doing anything.
        /// </summary>
        protected void InitBingo()
        {
            BingoGameData bingo = CGameManager.Instance.BingoGameData;

            if (bingo.isStart)
            { // 마지막 메시지에서 시작 메시지를 받았다.
                GameObject ui = GameObject.Find("UI");
                _bingoBanner = CPopupManager.Instance.CreateBingoGameBanner(ui, true);
                _bingoBanner.Show(ui, false, 0f, null, false);
            }
        }

        public void SetBingoEffect(bool visible)
        {
            if (_bingoBanner == null) return;
            _bingoBanner.SetBingoEffect(visible);
        }

        public void UpdateBingoBanner()
        {
            if (_bingoBanner == null) return;
            _bingoBanner.CheckAllData();
        }
        #endregion ======================================

        #region OVERIDE FUNCTION ========================

        /// <summary>
        /// Subclass hook, called from Start after the frames are set up and before the balance and
        /// bet are loaded.
        /// </summary>
        public virtual void InitSlot()
        {

        }

        public virtual void StartMissFreeSpin(SpinData sd)
        {
        }

        public virtual void StartFreeSpin()
        {
        }

        #endregion ======================================

        #region Slot Functional Function =========================

        //페이테이블 보이기 감추기 버튼 토글
        public void CheckPayTable()
        {
            CPaytable.PayTableHide();
        }

        /// <summary>
        /// Empty placeholder objects stand in for missing frames, so the later activeSelf checks in
        /// Spin have a target. Reel animators are collected by the child names "Reel0", "Reel1" and
        /// so on. A missing child is skipped, so list positions match reel indices only when every
        /// child exists, and Spin indexes these lists by reel.
        /// </summary>
        protected void SetFrameBG()
        {
            DefaultFrame = ObjectUtil.Find(this.gameObject, "DefaultFrame", true);
            FreeSpinFrame = ObjectUtil.Find(this.gameObject, "FreeSpinFrame", true);

            DefaultReelBG = new List<Animator>();
            FreeSpinFrameReelBG = new List<Animator>();

            
            if (DefaultFrame == null) DefaultFrame = new GameObject();
            if (FreeSpinFrame == null) FreeSpinFrame = new GameObject();

            for (int i = 0; i < Reels.Count; i++)
            {

                GameObject defReelBG = ObjectUtil.Find(DefaultFrame, "Reel" + i, true);
                if (defReelBG != null)
                    DefaultReelBG.Add(defReelBG.GetComponent<Animator>());

                GameObject freeReelBG = ObjectUtil.Find(FreeSpinFrame, "Reel" + i, true);
                if (freeReelBG != null)
                    FreeSpinFrameReelBG.Add(freeReelBG.GetComponent<Animator>());
            }
        }

        /// <summary>
        /// Subclasses can override this to locate their own pay-line object. The base version uses
        /// the Find result directly.
        /// </summary>
        protected virtual void SetInitLine()
        {
            GameObject LineObj;
            LineObj = ObjectUtil.Find(this.gameObject, "Line", true);
            lines = LineObj.GetComponent<CPayLines>();
        }

        /// <summary>
        /// In blur mode each blur prefab gets 20 pooled copies and each regular symbol gets 2.
        /// Otherwise each regular symbol gets 20. CreateStartupPools runs after every prefab has
        /// been registered.
        /// </summary>
        public void InitPool()
        {
            if (Instance.BlurSymbols.Count > 0)
            {
                isBlurReel = true;
            }

            if (isBlurReel)
            {
                for (int i = 0; i < Instance.BlurSymbols.Count; i++)
                {
                    CObjectPool.AddPoolItem(BlurSymbols[i].prfab, 20);
                }
                for (int i = 0; i < Instance.Symbols.Count; i++)
                {
                    CObjectPool.AddPoolItem(Symbols[i].prfab, 2);
                }
            }
            else
            {
                for (int i = 0; i < Instance.Symbols.Count; i++)
                {
                    CObjectPool.AddPoolItem(Symbols[i].prfab, 20);
                }
            }
            CObjectPool.CreateStartupPools();
        }

        /// <summary>
        /// Reply to the SlotBet call. It is ignored while GameKind is below 1. Otherwise it sets
        /// InInit, which Spinable requires, enables the game buttons and logs the bet as Bet + 1.
        /// </summary>
        public virtual void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;

            InInit = true;

            CGame.Instance.UpdateUI(false);
            CGame.Instance.ButtonEnable(true);
            AppLogEvent.Instance.SlotPlayEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1, (long)RealBet, Line);

        }

        public virtual void setReelStrip()
        {
        }

        /// <summary>
        /// Reads the pay-line count, builds BetTable, chooses the starting bet, builds the pay
        /// lines and then asks the server to confirm the bet. BetSet must run after BetTable and
        /// Line are filled, because it reads both.
        /// </summary>
        public virtual void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;

            Line = m_paylines.payline;

            // Example: betchans {{1,2,3,4,5},{10,20,30,40,50}} yields a BetTable where index 7
            // holds 30, which matches setBetchansIndex's j + i * 5 only when every group holds
            // five entries.
            for (int i = 0; i < m_paylines.betchans.Length; i++)
            {
                for (int j = 0; j < m_paylines.betchans[i].Length; j++)
                {
                    BetTable.Add(m_paylines.betchans[i][j]);
                }
            }

            // An unlocked bet index wins. Otherwise the starting total bet is converted to a table
            // index, and a -1 from a failed lookup is raised to 0 by BetSet.
            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CreateLine();

            CSlotProtocol.SlotBet().Call(okBetCallback, null, false);
        }

        public void CreateLine()
        {
            lines.createPaylines();
        }



        #region 토너먼트=========================================================
        void errTourneyList(string obj)
        {
        }
        /// <summary>
        /// Maps the reply JSON onto TourneyList and stores it on the game manager.
        /// </summary>
        void okTourneyList(JsonData obj)
        {
            TourneyList tl = JsonMapper.ToObject<TourneyList>(obj.ToJson());
            CGameManager.Instance.TourneyList = tl;
        }
        void okTourneyJoin(JsonData obj)
        {
        }
        #endregion

        /// <summary>
        /// Stops the current symbol animations first, then for every pay either draws its line and
        /// animates its symbols (line ≥ 0) or only animates its symbols (line == -2). Pays with any
        /// other negative line are skipped.
        /// </summary>
        public virtual void ShowAllPayLine()
        {
            stopSymbolAni();
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData _pay = m_gm.CurrentSpinData.pays[i];

                string _binaryStr = System.Convert.ToString(_pay.pos, 2);
                if (_pay.line > -1)
                {
                    lines.ShowLine(_pay.line, false);
                    playSymbolAni(_binaryStr);
                }
                else if (_pay.line == -2)
                {
                    playSymbolAni(_binaryStr);
                }
            }
        }

        /// <summary>
        /// Finishing effect slot 0 here happens before the guard, so the first per-pay showing
        /// releases the effect pipeline even when no pays are listed.
        /// </summary>
        public virtual void ShowEachPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }
            if (m_gm.GameKind < 1 || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
                return;

            // WinOffset is 1-based here. Update calls this only for WinOffset 1 to pays.Length,
            // and because pays are sorted, offset 1 shows the highest pay.
            PayData _pay = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string _binaryStr = System.Convert.ToString(_pay.pos, 2);

            if (_pay.line > -1)
            {
                stopSymbolAni();
                lines.ShowLine(_pay.line);
                playSymbolAni(_binaryStr);
            }
            else if (_pay.line == -2)
            {
                stopSymbolAni();
                MatchLineHide();
                playSymbolAni(_binaryStr);
            }
        }

        /// <summary>
        /// Clears slot 0 and animates only pays whose line is negative. Each such pay stops the
        /// previous animation first, so with several of them only the last one stays visible.
        /// </summary>
        public virtual void ShowScatterPayLine()
        {
            EffectCount[0] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData _pay = m_gm.CurrentSpinData.pays[i];

                string _binaryStr = System.Convert.ToString(_pay.pos, 2);
                if (_pay.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(_binaryStr);
                }
            }

        }


        /// <summary>
        /// Ends effect slot 0 without showing per-line wins. Update calls it when the single pay
        /// coincides with slot 7.
        /// </summary>
        public virtual void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive++;
            }
        }
        #endregion

        #region Function =========================

        /// <summary>
        /// Per-frame state machine with three phases: the win-line cycle while slot 0 is set, the
        /// effect-slot stepper once the result is settled, and the reel stopping sequence during a
        /// spin. Nothing runs while a popup is open, a scene is being replaced or GameKind is below
        /// 1.
        /// </summary>
        public virtual void Update()
        {
            // 팝업창이 열려 있는 동안 or 씬 체인지 중일 때 업뎃 중지
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
                return;
            if (CGameManager.Instance.GameKind < 1)
                return;


            // The win-line cycle runs only after the reels have stopped and CheckWin has flagged a
            // pay.
            if (!InSpin && EffectCount[0] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;
                // Lines are drawn only on the first frame of each period, when WinShowAge has just
                // been reset, and not on every frame.
                if (WinShowAge == 0f)
                {
                    if (WinOffset == 0)
                    {
                        // On the first all-lines showing of a result, the win counter is marked
                        // running, and the popup flag follows the spin's isBigwin. Both block the
                        // effect stepper below until they are cleared elsewhere.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;
                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup = false;
                            }
                        }

                        // A single pay while slot 7 is also set skips the line display and ends
                        // slot 0 at once.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[7] == 1)
                        {
                            LineEffectEnd();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        ShowEachPayLine();
                    }
                }
                // Example: with 3 pays and a 2-second period, offset 0 shows all lines for 2 s,
                // then offsets 1, 2 and 3 each show one pay for 2 s, and then the cycle returns to
                // 0.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0f;
                    ++WinOffset;
                    if (m_gm != null && m_gm.CurrentSpinData != null && WinOffset > m_gm.CurrentSpinData.pays.Length)
                    {
                        WinOffset = 0;
                    }
                }
            }

            // Effect slots are stepped in order 0 to 8, one decision per frame, and only while
            // nothing else is showing, counting or popping up.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                // After the last slot, InResult is cleared before the callback, so Spinable can
                // pass and this branch does not fire again.
                if (EffectActive >= 9)
                {
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        if (FspinGap > SpinGapSleepTime)
                        {
                            InResult = false;
                            FspinGap = 0.0f;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    OnEffectStart();
                    // Empty slots are skipped one per frame.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else
                    {
                        if (EffectShowCallback != null)
                        {
                            InEffectShow = true;

                            // Slot 0 only raises InEffectShow. ShowEachPayLine, LineEffectEnd or
                            // SkipResult clear it and advance past slot 0, while slots 1 to 8 go
                            // to EffectShowCallback, whose handler must clear InEffectShow.
                            if (EffectActive != 0)
                            {
                                EffectShowCallback.Invoke(EffectActive);
                            }
                        }
                        else
                        {
                            // Without a show callback, a nonzero slot is zeroed and skipped.
                            EffectCount[EffectActive] = 0;
                            EffectActive++;
                        }
                    }
                }
                return;
            }

            // Reels are stopped strictly in order, and each one is told to stop only after the
            // previous one reports Completed.
            if (InSpin)
            {
                if (ActiveReel == -1)
                {
                    SpinAge += Time.deltaTime;

                    // Both the delay and the result are needed. Until ApplyResult sets InResult,
                    // the reels keep spinning however long it takes.
                    if (SpinAge > FirstReelStopTime && InResult)
                    {
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
                else if (Reels[ActiveReel].Completed())
                {
                    if (ReelStopCallback != null)
                    {
                        ReelStopCallback.Invoke(ActiveReel);
                    }
                    ActiveReel++;
                    // When the last reel settles, the spin ends, CheckWin credits the pay and sets
                    // up the result phase, and then SpinEndCallback fires.
                    if (ActiveReel >= Reels.Count)
                    {
                        InSpin = false;

                        CheckWin();

                        if (SpinEndCallback != null)
                        {
                            SpinEndCallback.Invoke();
                        }
                    }
                    else
                    {
                        Reels[ActiveReel].Stop();
                    }
                }
            }
        }

        public virtual void SkipClick()
        {
        }

        /// <summary>
        /// Stops every remaining reel at once, but only after the server result has arrived and
        /// never during a level-up effect. Setting SpinAge to 0.51 gets past the first-reel delay
        /// when FirstReelStopTime is below that, and ActiveReel moves to 0 so Update starts
        /// checking completion from the first reel.
        /// </summary>
        public virtual void ReelSnap()
        {
            if (!CSlot.Instance.InResult || InLevelUpEffect)
            {
                return;
            }
            if (InResult)
            {
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }
            for (int i = ActiveReel; i < Reels.Count; i++)
            {
                if (!Reels[i].Completed())
                {
                    // Only reels still using the slot's default minimum travel have it set to
                    // zero, so they stop without that extra distance. Reels with their own custom
                    // distance keep it.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                    {
                        Reels[i].MinimumRotateDistance = 0;
                    }
                    Reels[i].Stop();
                }
            }

        }

        //돈 체크
        public virtual void CheckWin()
        {
            // Resets the win-line cycle, then credits the current spin's totalPay to Balance and
            // GameWin, and also to FreeSpinTotalWins during free spins. Setting EffectActive to 0
            // with InResult true starts the effect stepper in Update.
            WinOffset = 0;
            WinShowAge = 0f;
            ReelEffectActive(false);

            // 단순 로직 체크
            SpinData _spinData = m_gm.CurrentSpinData;

            // Any positive pay turns on slot 0, which starts the win-line cycle.
            if (_spinData.totalPay > 0.001f)
            {
                EffectCount[0] = 1;
            }
            if (_spinData.isBigwin > 0)
            {

            }
            if (_spinData.numwheel > 0)
            {

            }
            Balance += _spinData.totalPay;
            GameWin += _spinData.totalPay;
            if (_spinData.isFreeSpin)
            {
                FreeSpinTotalWins += _spinData.totalPay;
                // Shows free-spin progress as current index / total, for example "3/10".
                CBottomUI.Instance.InfoText.text = _spinData.freeindx + "/" + _spinData.freespin;
            }
            InResult = true;
            EffectActive = 0;
        }

        /// <summary>
        /// Hides lines through lines.hideLine(-1) when lines is set, then restores every symbol
        /// sprite.
        /// </summary>
        public virtual void MatchLineHide()
        {
            if (lines)
            {
                lines.hideLine(-1);
            }
            stopSymbolAni();
        }

        /// <summary>
        /// Undoes playSymbolAni, playWaitingSymbolAni and playWaitingSymbolPos for the first
        /// RowCount symbols of every reel: it re-enables each sprite and turns off its "Win" and
        /// "Waiting" children.
        /// </summary>
        public virtual void stopSymbolAni()
        {
            for (int j = 0; j < Reels.Count; j++)
            {
                for (int i = 0; i < RowCount; i++)
                {
                    Reels[j].Symbols[i].GetComponent<SpriteRenderer>().enabled = true;

                    if (ObjectUtil.Find(Reels[j].Symbols[i], "Win", true))
                        ObjectUtil.Find(Reels[j].Symbols[i], "Win", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true))
                        ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true).SetActive(false);

                }
            }
        }
        /// <summary>
        /// index is a pay position mask in binary. Character j from the left stands for bit b =
        /// Length - (j + 1), which maps to reel b % Reels.Count and row |b / Reels.Count -
        /// (RowCount - 1)|, mirroring the reversal in ApplyResult. Example with 5 reels and 5 rows:
        /// bit 7 → reel 2, row |1 - 4| = 3. The sprite is hidden only when a "Win" child exists to
        /// replace it.
        /// </summary>
        public virtual void playSymbolAni(string index)
        {
            int _i = 0;
            int _n = 0;
            int _m = 0;
            for (int j = 0; j < index.Length; j++)
            {
                if (index.Substring(j, 1) == "1")
                {
                    _i = index.Length - (j + 1);
                    _n = _i % Reels.Count;
                    _m = Mathf.Abs(_i / Reels.Count - (RowCount - 1));
                    if (ObjectUtil.Find(Reels[_n].Symbols[_m], "Win", true))
                    {
                        Reels[_n].Symbols[_m].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[_n].Symbols[_m], "Win", true).SetActive(true);
                    }
                }
            }
        }



        /// <summary>
        /// Gives each reel a RealtimeValues buffer of RowCount + 1 entries before it fills itself
        /// with random symbols. OnSpinEnd later copies FinalValues into this buffer.
        /// </summary>
        public void SetInitSymbol()
        {
            for (int j = 0; j < Reels.Count; j++)
            {
                Reels[j].RealtimeValues = new int[RowCount + 1];
                Reels[j].SetSymbolRandom();
            }
        }

        // 스킵
        public virtual void SkipResult()
        {
            // Only acts while the win counter runs. It skips the counter, the coin animation and
            // the effect, and releases effect slot 0 if that is the slot in progress.
            if (InWinCount)
            {
                CGame.Win.SkipCount();
                CTopScene.Instance.CoinAniSkip();
                CEffect.Skip();
                if (EffectActive == 0)
                {
                    InEffectShow = false;
                    EffectActive++;
                }
            }
        }

        /// <summary>
        /// Returns early without charging while a spin or result is in progress; in the result
        /// case, a press skips the win count instead. A Success return means the balance was
        /// charged where required, the request has been sent, and every reel is moving.
        /// </summary>
        public virtual SlotReturnCode Spin(string prototype)
        {
            if (InSpin)
            {
                return SlotReturnCode.InSpin;
            }

            if (InResult)
            {
                SkipResult();
                return SlotReturnCode.InResult;
            }

            SpinData _spinData = m_gm.CurrentSpinData;
            if (_spinData == null && Balance < TotalBet)
            {
                return SlotReturnCode.NoGold;
            }

            // Charging rules: a spin that ends a free-spin run, and any spin with no previous
            // data, are charged and reset the free-spin total. Choice and free spins are not
            // charged. All other spins are charged. Every charge is refused with NoGold when
            // Balance < TotalBet.
            if (_spinData != null)
            {
                if (_spinData.isEndFreeSpin)
                {
                    if (Balance < TotalBet)
                    {
                        return SlotReturnCode.NoGold;
                    }
                    Balance -= TotalBet;
                    FreeSpinTotalWins = 0;
                }
                else if (_spinData.isChoice || _spinData.isFreeSpin)
                {
                }
                else
                {
                    if (Balance < TotalBet)
                    {
                        return SlotReturnCode.NoGold;
                    }
                    Balance -= TotalBet;
                }
            }
            else
            {
                if (Balance < TotalBet)
                {
                    return SlotReturnCode.NoGold;
                }
                Balance -= TotalBet;
                FreeSpinTotalWins = 0;
            }

            GameWin = 0;

            ReelEffectActive(true);
            spinStratTime = Time.realtimeSinceStartup;

            Hashtable parameters = new Hashtable();

            // Common request fields. "lob" is the 1-based bet index and "autospin" is 1 only
            // during auto spin. ApplyResult handles the reply and ErrorCallBack handles failures.
            parameters.Add("proto", prototype);
            parameters.Add("kind", CGameManager.Instance.GameKind.ToString());
            parameters.Add("userid", GameUser.Instance.Id);
            parameters.Add("chan", CGameManager.Instance.BetchansIndex);
            parameters.Add("lob", Bet + 1);
            parameters.Add("bet", RealBet.ToString());
            parameters.Add("line", Line.ToString());
            int _autoSpin = 0;
            if (CGame.Instance.IsAutoSpin())
            {
                _autoSpin = 1;
            }
            parameters.Add("autospin", _autoSpin);

            if (prototype == "spin")
            {
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                    parameters.Add("debug", CGameManager.Instance.SlotDebugStr);
                //보통 스핀
                parameters.Add("next", 0);
                CSlotProtocol.Spin(parameters).Call(ApplyResult, ErrorCallBack);
            }
            else if (prototype == "choice")
            {
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                    parameters.Add("debug", CGameManager.Instance.SlotDebugStr);

                parameters.Add("choice", ChoiceNum);

                CSlotProtocol.Choice(parameters).Call(ApplyResult, ErrorCallBack);
            }
            else if (prototype == "next")
            {
                // A missed spin being replayed sends the stored next index. Otherwise the request
                // asks for the free spin after the current one, freeindx + 1.
                if (CGameManager.Instance.MissSpindata.IsMiss)
                {
                    parameters.Add("next", CGameManager.Instance.MissSpindata.Next);
                }
                else
                {
                    parameters.Add("next", _spinData.freeindx + 1);
                }
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                    parameters.Add("debug", CGameManager.Instance.SlotDebugStr);
                CSlotProtocol.Next(parameters).Call(ApplyResult, ErrorCallBack);
            }

            OnSpinBegin();

            // Each reel's background animator is told to move, using the free-spin frame's set
            // whenever the default frame is not active.
            for (int i = 0; i < Reels.Count; i++)
            {
                Reels[i].SymbolScaleReset();
                Reels[i].Spin();

                if (DefaultFrame && DefaultFrame.activeSelf)
                {
                    if (DefaultReelBG.Count > 0 && DefaultReelBG[i])
                        DefaultReelBG[i].SetBool("IsMove", true);
                }
                else
                {
                    if (FreeSpinFrameReelBG.Count > 0 && FreeSpinFrameReelBG[i])
                        FreeSpinFrameReelBG[i].SetBool("IsMove", true);
                }
            }


            // Resetting SpinAge and ActiveReel before InSpin is set restarts Update's stopping
            // sequence from the first-reel delay.
            SpinAge = 0;
            ActiveReel = -1;

            InSpin = true;
            InResult = false;

            // The bottom animation is hidden only for manual spins outside free spins.
            if (_spinData != null && !_spinData.isFreeSpin && !CGame.Instance.IsAutoSpin())
            {
                CBottomUI.Instance.AnimationHide();
            }
            

            OnSpinBeginSound();

            // Clears every effect slot so nothing from the last result carries into this one.
            Array.Clear(EffectCount, 0, EffectCount.Length);
            return SlotReturnCode.Success;

        }

        public void ReelEffectActive(bool b)
        {
        }

        /// <summary>
        /// Rebuilds the shared TourneyData from the "tours" object in the reply and returns early
        /// if that object is absent. "prize_pool" must be an integer string, or int.Parse throws.
        /// </summary>
        public void SetTourneyData(JsonData data)
        {
            JsonData nTourneyData = JsonWrapper.GetObject(data, "tours");

            if (nTourneyData == null)
                return;

            int _myRank = JsonWrapper.GetInt(nTourneyData, "myrank");
            JsonData _nTops = JsonWrapper.GetObject(nTourneyData, "tops");
            JsonData _nRanks = JsonWrapper.GetObject(nTourneyData, "ranks");
            JsonData _nUsers = JsonWrapper.GetObject(nTourneyData, "users");

            string _prizePool = JsonWrapper.GetString(nTourneyData, "prize_pool");
            JsonData _nPrize_list = JsonWrapper.GetObject(nTourneyData, "prize_list");

            if (CGameManager.Instance.TourneyData == null)
            {
                CGameManager.Instance.TourneyData = new TourneyData();
            }

            TourneyData _td = CGameManager.Instance.TourneyData;

            _td.ClearAll();

            _td.Myrank = _myRank;
            _td.PrizePool = int.Parse(_prizePool);

            if (_nTops.IsObject)
            {
                _td.Tops = new List<TourneyUser>();
                for (int i = 0; i < _nTops.Count; i++)
                {
                    TourneyUser _user = new TourneyUser();
                    _user.Id = _nTops.Keys.ElementAt(i);
                    _user.Point = int.Parse(_nTops[_user.Id].ToString());
                    _td.Tops.Add(_user);
                }
            }
            // Sorting with TourneyUser's own comparison and then reversing gives the opposite of
            // that order.
            _td.Tops.Sort();
            _td.Tops.Reverse();

            if (_nRanks.IsObject)
            {
                _td.Ranks = new List<TourneyUser>();
                for (int i = 0; i < _nRanks.Count; i++)
                {
                    TourneyUser _user = new TourneyUser();
                    _user.Id = _nRanks.Keys.ElementAt(i);
                    _user.Point = int.Parse(_nRanks[_user.Id].ToString());
                    _td.Ranks.Add(_user);
                }
            }
            _td.Ranks.Sort();
            _td.Ranks.Reverse();

            if (_nUsers.IsObject)
            {
                _td.Users = new Dictionary<string, string>();
                for (int i = 0; i < _nUsers.Count; i++)
                {
                    _td.Users.Add(_nUsers.Keys.ElementAt(i), _nUsers[_nUsers.Keys.ElementAt(i)].ToString());
                }
            }

            if (_nPrize_list.IsObject)
            {
                // The prize list is read by position from 0 to Count - 1 into a float array.
                _td.PrizePoolList = new float[_nPrize_list.Count];

                for (int i = 0; i < _nPrize_list.Count; i++)
                {
                    _td.PrizePoolList[i] = Convert.ToSingle(_nPrize_list[i].ToString());
                }
            }
        }

        /// <summary>
        /// Reply handler for spin, choice and next. It parses the reply into SpinData and queues it
        /// on the game manager, then works on the spin that nextSpinData hands back. Replies that
        /// arrive during a scene change, or while GameKind is below 1, are dropped.
        /// </summary>
        public virtual void ApplyResult(JsonData data)
        {
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
                return;

            SpinData _prevSpinData = new SpinData(data);
            _prevSpinData = JsonMapper.ToObject<SpinData>(data.ToJson());
            _prevSpinData.GetLevelInfo(data);
            _prevSpinData.GetMysteryInfo(data);
            _prevSpinData.GetEventStatusInfo(data);

            CGameManager.Instance.addSpinData(_prevSpinData);

            SpinData _spinData = CGameManager.Instance.nextSpinData();

            // Pays are sorted by amount, largest first, so the win-line cycle shows the biggest
            // pay at offset 1.
            Array.Sort(_spinData.pays, delegate(PayData x, PayData y) { return y.pay.CompareTo(x.pay); });   //배당액 순서대로 정렬

            // syms is row-major across reels, so reel i takes syms[i], syms[i + n], and so on,
            // where n is Reels.Count. Example with 5 reels and 5 rows: reel 1 takes indices 1, 6,
            // 11, 16 and 21, and after the reversal it receives the last row first.
            for (var i = 0; i < Reels.Count; i++)
            {
                int[] TreatedValues = new int[RowCount];
                for (int j = 0; j < RowCount; j++)
                {
                    TreatedValues[j] = _spinData.syms[(Reels.Count * j) + i];
                }
                Array.Reverse(TreatedValues);
                Reels[i].ApplyResult(TreatedValues);
            }

            levelCheck();

            ScatterCheck();

            // Setting InResult is what lets Update stop the first reel and lets ReelSnap act.
            InResult = true;

            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1, (long)RealBet, Line, CGame.Instance.IsAutoSpin(), _spinData.totalPay, spinEndTime, _spinData.freegame, _spinData.freespin, _spinData.freeindx);
        }

        /// <summary>
        /// Clears the level-up block, refreshes the level display and shows the level-up popup when
        /// the current spin reports one.
        /// </summary>
        public void levelCheck()
        {
            InLevelUpEffect = false;
            SpinData _spinData = m_gm.CurrentSpinData;

            CTopScene.Instance.SetLevel(true);

            if (_spinData.Levelup)
            {
                SlotPopup.Show(SlotPopup.TYPE_LEVELUP);
            }
        }

        public virtual void ScatterCheck()
        {
        }

        /// <summary>
        /// A new spin is allowed only when the previous result has fully finished, the bet is
        /// confirmed, the win counter is done and auto spin is not sleeping.
        /// </summary>
        public virtual bool Spinable()
        {
            return (!InSpin && !InResult && InInit && !InWinCount && !InAutoSleep);
        }

        public void setWinCountFalse()
        {
            InWinCount = false;
        }

        /// <summary>
        /// True during free spins but false on the spin that ends them, and false before any spin
        /// data exists.
        /// </summary>
        public virtual bool InFreeSpin()
        {
            SpinData _spindata = CGameManager.Instance.CurrentSpinData;

            if (_spindata == null)
                return false;

            return (_spindata.isFreeSpin && !_spindata.isEndFreeSpin);
        }
        #endregion

        #region virtual function ==================
        public virtual void OnReelStop(int value)
        {
        }
        public virtual void OnEffectEnd()
        {
        }
        /// <summary>
        /// Fades out whichever of the first three reel-spin sounds are playing, then copies each
        /// reel's FinalValues into RealtimeValues.
        /// </summary>
        public virtual void OnSpinEnd()
        {
            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On1"))
            {
                SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", 0.1f);
            }
            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On2"))
            {
                SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", 0.1f);
            }
            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On3"))
            {
                SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", 0.1f);
            }
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }
        }
        #endregion

        #region API =======================================================================================

        public void ScatterAlertSound()
        {
            SoundPlayer.Instance.SoundPlayByName("ScatterAlert", 0.0f, false);
        }

        /// <summary>
        /// Passes the error text to the protocol manager to decide what to do.
        /// </summary>
        public void ErrorCallBack(string error)
        {
            CProtocolManager.Instance.CheckProtocolStatus(error);
        }

        //스핀결과에 칩 인덱스를 넣어줌

        public int setBetchansIndex(SpinData sd)
        {
            // Finds a bet channel value equal to the spin's bet. It stores the matching group as
            // BetchansIndex and returns j + i * 5, or -1 with no match. The break leaves only the
            // inner loop, so a match in a later group overwrites an earlier one.
            int i = 0;
            int j = 0;
            int index = -1;
            for (i = 0; i < m_paylines.betchans.Length; i++)
            {
                for (j = 0; j < m_paylines.betchans[i].Length; j++)
                {
                    if (m_paylines.betchans[i][j] == int.Parse(sd.bet))
                    {
                        CGameManager.Instance.BetchansIndex = i;
                        index = j + (i * 5);
                        break;
                    }
                }
            }

            return index;
        }

        public int setBetchansIndex(long totalbet)
        {
            // The cast applies before the division, so the total bet is turned into a per-line
            // bet. Example: 5000 / 50 lines = 100. The search then matches the SpinData overload
            // above.
            int _b = (int)totalbet / CGameManager.Instance.Paylines.payline;
            int i = 0;
            int j = 0;
            int index = -1;
            for (i = 0; i < m_paylines.betchans.Length; i++)
            {
                for (j = 0; j < m_paylines.betchans[i].Length; j++)
                {
                    if (m_paylines.betchans[i][j] == _b)
                    {
                        CGameManager.Instance.BetchansIndex = i;
                        index = j + (i * 5);
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the first BetTable index whose per-line amount equals TotalBet / payline, or -1.
        /// </summary>
        public int getBetIndex()
        {
            int i = 0;
            int index = -1;
            int lineBet = (int)TotalBet / CGameManager.Instance.Paylines.payline;
            for (i = 0; i < BetTable.Count; i++)
            {
                if (BetTable[i] == lineBet)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Clamps the requested index to 0 through the level's bet cap and derives the channel
        /// group as Bet / 5. It then sets RealBet from BetTable and TotalBet as Line × RealBet. The
        /// level-up marker is shown only when the request equals the cap exactly, because the check
        /// runs before clamping.
        /// </summary>
        public void BetSet(int _Bet)
        {
            Bet = _Bet;
            int _level = GameUser.Instance.Level;

            //레벨이최대로 넘지않도록.
            if (_level >= CGameManager.Instance.LevelBetRange.Length)
            {
                _level = CGameManager.Instance.LevelBetRange.Length - 1;
            }
            // Example: at cap 7, a request of 9 becomes 7 without the marker. If BetTable[7] is
            // 200 and Line is 25, then TotalBet is 5000 and BetchansIndex is 1.
            int _range = CGameManager.Instance.LevelBetRange[_level];
            //배팅체크
            if (Bet == _range)
            {
                setBottomUILevelUp(true);
            }

            if (Bet > _range)
            {
                Bet = _range;
            }
            else if (Bet < 0)
            {
                Bet = 0;
            }

            CGameManager.Instance.BetchansIndex = Bet / 5;

            RealBet = (ulong)BetTable[Bet];
            TotalBet = (ulong)Line * RealBet;
        }
        private void setBottomUILevelUp(bool visible)
        {
            CGame.Instance.setBottomUILevelUp(visible);
        }

        // 스톱이미지 코드값으로 배열에 있는 값 호출
        public virtual Symbol GetSymbolByCode(int code)
        {
            // Returns the first symbol with a matching code, or null if none matches.
            for (int i = 0; i < Instance.Symbols.Count; i++)
            {
                if (Instance.Symbols[i].code == code)
                {
                    return Instance.Symbols[i];
                }
            }
            return null;
        }

        public Symbol GetBlurSymbolByCode(int code)
        {
            for (int i = 0; i < Instance.BlurSymbols.Count; i++)
            {
                if (Instance.BlurSymbols[i].code == code)
                {
                    return Instance.BlurSymbols[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the code of the first symbol marked as a scatter, or 0 when none is marked.
        /// </summary>
        public virtual int GetSatterCode()
        {
            for (int i = 0; i < Instance.Symbols.Count; i++)
            {
                if (Instance.Symbols[i].isScatter)
                {
                    return Instance.Symbols[i].code;
                }
            }
            return 0;
        }

        public virtual void setChoicefromInfo()
        {
        }

        /// <summary>
        /// Lights the "Waiting" child on rows 1 to RowCount - 2 of one reel, leaving the first and
        /// last rows alone.
        /// </summary>
        public virtual void playWaitingSymbolAni(int reel)
        {
            for (int i = 1; i < RowCount - 1; i++)
            {
                if (ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true))
                {
                    Reels[reel].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true).SetActive(true);
                }
            }
        }

        public virtual void playWaitingSymbolPos(int pos)
        {
            // Uses the same position mapping as playSymbolAni. Example with 5 reels and 5 rows:
            // pos 12 → reel 2, row |2 - 4| = 2.
            int n = pos % CSlot.Instance.Reels.Count;
            int m = Mathf.Abs(pos / CSlot.Instance.Reels.Count - (CSlot.Instance.RowCount - 1));

            if (ObjectUtil.Find(Reels[n].Symbols[m], "Waiting", true))
            {
                Reels[n].Symbols[m].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[n].Symbols[m], "Waiting", true).SetActive(true);
            }
        }

        /// <summary>
        /// Type 4 measures the whole free-spin run. Every other type measures the last spin's
        /// GameWin.
        /// </summary>
        public virtual ulong getBigWinPay(int Type)
        {
            ulong Bigwinpay = 0;
            if (Type == 4)
            {
                Bigwinpay = FreeSpinTotalWins;
            }
            else
            {
                Bigwinpay = GameWin;
            }
            return Bigwinpay;
        }

        /// <summary>
        /// Returns 4 whenever the current spin reports a jackpot. Otherwise it tiers the win
        /// against TotalBet: 50× or more gives 3, 30× gives 2, 10× gives 1, and anything less gives
        /// 0. Example: TotalBet 1000 and a win of 35000 gives 2.
        /// </summary>
        public virtual int BigwinType(int Type)
        {
            ulong TotalWinMoney = 0;

            TotalWinMoney = getBigWinPay(Type);

            if (CGameManager.Instance.CurrentSpinData.jackpot > 0)//JACKPOT
            {
                return 4;
            }
            else if (TotalWinMoney >= CSlot.Instance.TotalBet * 50)//MEGAWIN
            {
                return 3;
            }
            else if (TotalWinMoney >= CSlot.Instance.TotalBet * 30)//SUPERWIN
            {
                return 2;
            }
            else if (TotalWinMoney >= CSlot.Instance.TotalBet * 10)//BIGWIN
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public virtual void onEndCoinEffect(int type)
        {

        }

        /// <summary>
        /// Mutes or unmutes the reel-spin loops. When on, it plays the free-game music during free
        /// spins that are past their start, and the main music otherwise. When off, it stops both
        /// tracks.
        /// </summary>
        public void soltBgmOnOff(bool on = false)
        {
            slotSpinSoundOnOff(on);

            if (on)
            {
                SpinData _spinData = m_gm.CurrentSpinData;

                if (_spinData != null && !_spinData.initFreeSpin && _spinData.isFreeSpin)
                {
                    if (SoundPlayer.Instance.CheckByName("FreeGame_BGM"))
                    {
                        SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                    }
                }
                else
                {
                    if (SoundPlayer.Instance.CheckByName("Main_BGM"))
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                }
            }
            else

            {
                if (SoundPlayer.Instance.CheckByName("Main_BGM"))
                    SoundPlayer.Instance.SoundStopByName("Main_BGM");

                if (SoundPlayer.Instance.CheckByName("FreeGame_BGM"))
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
            }
        }

        /// <summary>
        /// Counts how many of "Reel_Spin_On1" to "Reel_Spin_On5" exist, then mutes or unmutes the
        /// playing ones among names 1 up to that count.
        /// </summary>
        private void slotSpinSoundOnOff(bool on = false)
        {
            int spinCount = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (SoundPlayer.Instance.CheckByName("Reel_Spin_On" + i))
                {
                    spinCount++;
                }
            }

            if (on)
            {
                for (int i = 1; i <= spinCount; i++)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On" + i))
                    {
                        SoundPlayer.Instance.SoundMute("Reel_Spin_On" + i, false);
                    }
                }
            }
            else
            {
                for (int i = 1; i <= spinCount; i++)
                {
                    if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On" + i))
                    {
                        SoundPlayer.Instance.SoundMute("Reel_Spin_On" + i, true);
                    }
                }
            }

        }
        #endregion
    }
}
