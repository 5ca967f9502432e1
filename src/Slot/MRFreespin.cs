/*
 * Runs the free-spin popup. MRGame sends effect codes 7, 3 and 8 through the static Show into
 * _show. _show either skips straight to free spins or calls init to open one of four panels: the
 * intro with three choice buttons, the extra-spins notice, the total-win panel or the no-win
 * panel. A click in the intro stores choice, and then the panel closes after a delay, or, for
 * BT01's option, sends a choice request whose reply closes it. Hide turns every panel off, passes
 * choice to CSlot to start free spins where needed and reports Type to CGame.OnEffectHide. Type
 * and choice are set by _show or init and read by Update, ClickFreeGame and Hide.
 */
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System;
namespace SytaTo.Slot
{
	public class MRFreespin : MonoBehaviour
    {
        
        
        /// <summary>
        /// Set in Start and dereferenced by the static Show, so Show must not run before this
        /// component's Start.
        /// </summary>
        private static MRFreespin instance;
        
        /// <summary>
        /// Start searches the four panels by child name, so they must be assigned and hold the
        /// children named there (ScoreNum, BT01 to BT03 with MaxValue, MinValue and GameValue, and
        /// Value).
        /// </summary>
        public UnityEngine.GameObject intro;
        
        public UnityEngine.GameObject totalwin;
        
        public UnityEngine.GameObject fail;
        
        public UnityEngine.GameObject more;
        
        /// <summary>
        /// Seconds the current panel has been open; Update compares it with fLife only while Type
        /// is 3 or 8.
        /// </summary>
        private float fAge;
        
        private ImageFont ScoreText;
        
        private ImageFont MaxValue;
        
        private ImageFont MinValue;
        
        private ImageFont FreeSpinCnt;
        
        private ImageFont FreeSpinCnt3;
        
        private ImageFont MoreValue;
        
        private UnityEngine.UI.Button BT01;
        
        private UnityEngine.UI.Button BT02;
        
        private UnityEngine.UI.Button BT03;
        
        /// <summary>
        /// Set only when code 10 arrives with 16 or more free spins; Hide reads it on the option 3
        /// path and then clears it.
        /// </summary>
        private bool miss;
        
        /// <summary>
        /// Effect code being shown; -1 until the first _show or init.
        /// </summary>
        private int Type = -1;
        
        /// <summary>
        /// Picked option: -1 while the intro waits for a click, then 1, 2 or 3. Once it is
        /// positive, ClickFreeGame ignores further clicks.
        /// </summary>
        private int choice = -1;
        
        private float fLife = 5f;
        
        public MRFreespin()
        {        
        }
        
        /// <summary>
        /// Caches the number fields and buttons, then hides itself and all panels, so nothing shows
        /// until init reactivates the object.
        /// </summary>
        private void Start()
        {
            instance = this;
            this.ScoreText = ObjectUtil.Find(this.totalwin, "ScoreNum", true).GetComponent<ImageFont>();
            this.MaxValue = ObjectUtil.Find(ObjectUtil.Find(this.intro, "BT01", true), "MaxValue", true).GetComponent<ImageFont>();
            this.MinValue = ObjectUtil.Find(ObjectUtil.Find(this.intro, "BT01", true), "MinValue", true).GetComponent<ImageFont>();
            this.FreeSpinCnt = ObjectUtil.Find(ObjectUtil.Find(this.intro, "BT02", true), "GameValue", true).GetComponent<ImageFont>();
            this.FreeSpinCnt3 = ObjectUtil.Find(ObjectUtil.Find(this.intro, "BT03", true), "GameValue", true).GetComponent<ImageFont>();
            this.MoreValue = ObjectUtil.Find(this.more, "Value", true).GetComponent<ImageFont>();
            this.BT01 = ObjectUtil.Find(this.intro, "BT01", true).GetComponent<UnityEngine.UI.Button>();
            this.BT02 = ObjectUtil.Find(this.intro, "BT02", true).GetComponent<UnityEngine.UI.Button>();
            this.BT03 = ObjectUtil.Find(this.intro, "BT03", true).GetComponent<UnityEngine.UI.Button>();
            base.gameObject.SetActive(false);
            this.intro.SetActive(false);
            this.totalwin.SetActive(false);
            this.more.SetActive(false);
            this.fail.SetActive(false);
        }
        
        private void Update()
        {
            // Update closes only types 3 and 8 by itself; the intro stays open until a click leads
            // to Hide.
            if (this.Type == 3 || this.Type == 8)
            {
                this.fAge += UnityEngine.Time.deltaTime;
                if (this.fAge > this.fLife)
                {
                    this.Hide();
                }
            }
        }
        
        /// <summary>
        /// Resets the timer and choice, activates the object and shows exactly one panel chosen by
        /// type: 7 the intro, 8 the extra-spins notice, and any other value the total-win or no-win
        /// panel.
        /// </summary>
        public void init(int type)
        {
            this.fAge = 0f;
            this.fLife = 5f;
            this.Type = type;
            this.choice = -1;
            base.gameObject.SetActive(true);
            if (this.Type == 7)
            {
                this.intro.SetActive(true);
                this.totalwin.SetActive(false);
                this.fail.SetActive(false);
                this.more.SetActive(false);
                ((UnityEngine.UI.Selectable)this.BT01).interactable = true;
                ((UnityEngine.UI.Selectable)this.BT02).interactable = true;
                ((UnityEngine.UI.Selectable)this.BT03).interactable = true;
                ((UnityEngine.Events.UnityEvent)(this.BT01).onClick).AddListener(delegate() {
                            // BT01 maps to option 3, BT02 to 1 and BT03 to 2; these numbers are
                            // what ClickFreeGame and Hide test.
                            this.ClickFreeGame(3);
                        });
                ((UnityEngine.Events.UnityEvent)(this.BT02).onClick).AddListener(delegate() {
                            this.ClickFreeGame(1);
                        });
                ((UnityEngine.Events.UnityEvent)(this.BT03).onClick).AddListener(delegate() {
                            this.ClickFreeGame(2);
                        });
                SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
                // Reads extras[0] and extras[1] only when the array holds at least two values.
                if (currentSpinData.extras.Length > 1)
                {
                    // "#,##0" groups thousands with no decimals, e.g. 1234567 becomes 1,234,567.
                    string format = "#,##0";
                    this.MinValue.text = currentSpinData.extras[0].ToString(format);
                    this.MaxValue.text = currentSpinData.extras[1].ToString(format);
                }
                this.FreeSpinCnt.text = System.Convert.ToString(currentSpinData.freespin);
                // BT03's count is a third of the spins rounded up, e.g. 10 spins gives 3.33 and
                // shows 4; ClickFreeGame repeats this for the counter.
                double value = ((double)currentSpinData.freespin / 3.0);
                this.FreeSpinCnt3.text = string.Empty + System.Math.Ceiling(value);
                // The looping selection music started here is stopped again in ClickFreeGame.
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Select_BGM", 1f, true);
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);
            }
            else
            {
                if (this.Type == 8)
                {
                    SoundPlayer.Instance.SoundPlayByName("More_Popup", 0f, false);
                    // Starting at 2 means Update's 5 second limit closes this notice after about 3
                    // seconds.
                    this.fAge = 2f;
                    SpinData currentSpinData2 = CGameManager.Instance.CurrentSpinData;
                    // The bottom counter reads freeindx/freespin, e.g. 3/12.
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = string.Concat(new object[]
					{
                                        currentSpinData2.freeindx,
                                        "/",
                                        currentSpinData2.freespin
					});
                    // Sums every positive pay multiplier as the number of extra spins shown; e.g.
                    // mul values 5, 0 and 3 give 8.
                    int moreSpins = 0;
                    for (int i = 0; i < currentSpinData2.pays.Length; i++)
                    {
                        if (currentSpinData2.pays[i].mul > 0)
                        {
                            moreSpins += currentSpinData2.pays[i].mul;
                        }
                    }
                    MoreValue.text = moreSpins.ToString();
                    this.intro.SetActive(false);
                    this.totalwin.SetActive(false);
                    this.fail.SetActive(false);
                    this.more.SetActive(true);
                }
                else
                {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                    // The free-spin index kept in PlayerPrefs is removed once this end panel
                    // opens.
                    if (UnityEngine.PlayerPrefs.HasKey("FreespinIndex"))
                    {
                        UnityEngine.PlayerPrefs.DeleteKey("FreespinIndex");
                    }
                    this.intro.SetActive(false);
                    this.more.SetActive(false);
                    // A positive FreeSpinTotalWins shows the formatted total; zero shows the fail
                    // panel instead.
                    if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > (ulong)0)
                    {
                        this.totalwin.SetActive(true);
                        this.fail.SetActive(false);
                        string format2 = "#,##0";
                        this.ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(format2);
                    }
                    else
                    {
                        this.totalwin.SetActive(false);
                        this.fail.SetActive(true);
                    }
                }
            }
        }
        
        /// <summary>
        /// Picks a path from the effect code and CurrentSpinData.freespin. With fewer than 16
        /// spins, codes 7 and 10 skip the intro and go straight to free spins with option 1. With
        /// 16 or more, the intro opens after 0.5 s for 7 and at once for 10. Any other code opens
        /// its panel through init.
        /// </summary>
        public void _show(int type)
        {
            this.miss = false;
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (type == 7 && currentSpinData.freespin < 16)
            {
                this.Type = type;
                this.choice = 1;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + currentSpinData.freespin;
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                // 2 * 3 / 4 is 1.5 s, and the last argument makes the delay ignore Time.timeScale.
                // Hide then sees Type 7 with choice 1 and calls StartFreeSpin.
                DOVirtual.DelayedCall((2f * 3f/4f), new TweenCallback(this.Hide), true);
                DOVirtual.DelayedCall((2f * 3f/4f), new TweenCallback(this.FreeGame_voice), true);
            }
            else
            {
                if (type == 10 && currentSpinData.freespin < 16)
                {
                    SoundPlayer.Instance.SoundStopByName("Main_BGM");
                    // Type and choice are set by hand because init is skipped; Hide runs at once
                    // and starts free spins.
                    this.Type = 7;
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + currentSpinData.freespin;
                    this.choice = 1;
                    SingletonMonoBehaviour<CSlot>.Instance.InResult = false;
                    SingletonMonoBehaviour<CSlot>.Instance.InEffectShow = false;
                    this.Hide();
                }
                else
                {
                    if (type == 7)
                    {
                        SoundPlayer.Instance.SoundStopByName("Main_BGM");
                        SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                        // init, and with it the intro panel, runs 0.5 s after ShowScatterPayLine
                        // is called.
                        DG.Tweening.DOVirtual.DelayedCall(0.5f, delegate() {
                                    
                                                this.init(type);
        }, true);
                        SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                    }
                    else
                    {
                        if (type == 10)
                        {
                            SoundPlayer.Instance.SoundStopByName("Main_BGM");
                            this.init(7);
                            // miss is set after init, which does not reset it, so Hide can later
                            // set InResult on the option 3 path.
                            this.miss = true;
                            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                        }
                        else
                        {
                            SoundPlayer.Instance.SoundStopByName("Main_BGM");
                            this.init(type);
                        }
                    }
                }
            }
        }
        
        public void FreeGame_voice()
        {
            SoundPlayer.Instance.SoundStopByName("Main_BGM");
            SoundPlayer.Instance.SoundPlayByName("FreeGame_voice", 0f, false);
        }
        
        public void ClickFreeGame(int val)
        {
            // Only the first click after init counts, since init sets choice to -1 and every
            // option stores a positive value.
            if (this.choice > 0)
            {
                return;
            }
            ((UnityEngine.Events.UnityEvent)(this.BT01).onClick).RemoveListener(delegate() {
                        this.ClickFreeGame(3);
                    });
            ((UnityEngine.Events.UnityEvent)(this.BT02).onClick).RemoveListener(delegate() {
                        this.ClickFreeGame(1);
                    });
            ((UnityEngine.Events.UnityEvent)(this.BT03).onClick).RemoveListener(delegate() {
                        this.ClickFreeGame(2);
                    });
            SoundPlayer.Instance.SoundStopByName("FreeGame_Select_BGM");
            SoundPlayer.Instance.SoundPlayByName("FreeGame_Select", 0f, false);
            // Stored before the branches so that CallChoice sends it and Hide reads it.
            this.choice = val;
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (val == 1)
            {
                ((UnityEngine.UI.Selectable)this.BT01).interactable = false;
                ((UnityEngine.UI.Selectable)this.BT03).interactable = false;
                // The chosen button plays its Choose animation while the others are disabled. Hide
                // runs 1.5 s later by name through Invoke, so renaming Hide breaks this call.
                this.BT02.gameObject.GetComponent<UnityEngine.Animator>().SetBool("Choose", true);
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + currentSpinData.freespin;
                base.Invoke("Hide", (2f * 3f / 4f));
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            }
            else
            {
                if (val == 2)
                {
                    ((UnityEngine.UI.Selectable)this.BT01).interactable = false;
                    ((UnityEngine.UI.Selectable)this.BT02).interactable = false;
                    this.BT03.gameObject.GetComponent<UnityEngine.Animator>().SetBool("Choose", true);
                    double value = ((double)currentSpinData.freespin / 3.0);
                    // Option 2 shows a third of the spins rounded up as the total, matching BT03's
                    // label.
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + System.Math.Ceiling(value);
                    base.Invoke("Hide", (2f * 3f / 4f));
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                }
                else
                {
                    if (val == 3)
                    {
                        ((UnityEngine.UI.Selectable)this.BT02).interactable = false;
                        ((UnityEngine.UI.Selectable)this.BT03).interactable = false;
                        this.BT01.gameObject.GetComponent<UnityEngine.Animator>().SetBool("Choose", true);
                        // Option 3 does not close the panel here; ApplyResult closes it after the
                        // server replies, and ErrorCallBack only hands the error to
                        // CProtocolManager.
                        this.CallChoice();
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the choice request from the game kind, user, bet channel, Bet plus one (e.g. Bet
        /// 0 sends lob 1), bet, line count, auto-spin as 0 or 1, and choice.
        /// </summary>
        private void CallChoice()
        {
            System.Collections.Hashtable request = new System.Collections.Hashtable();
            request.Add("proto", "choice");
            request.Add("kind", CGameManager.Instance.GameKind.ToString());
            request.Add("userid", GameUser.Instance.Id);
            request.Add("chan", CGameManager.Instance.BetchansIndex);
            request.Add("lob", SingletonMonoBehaviour<CSlot>.Instance.Bet + 1);
            request.Add("bet", SingletonMonoBehaviour<CSlot>.Instance.RealBet.ToString());
            request.Add("line", SingletonMonoBehaviour<CSlot>.Instance.Line.ToString());
            int autospin = 0;
            if (SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin())
            {
                autospin = 1;
            }
            request.Add("autospin", autospin);
            request.Add("choice", this.choice);
            // The reply goes to ApplyResult and failures to ErrorCallBack.
            CSlotProtocol.Choice(request).Call(new System.Action<LitJson.JsonData>(this.ApplyResult), new System.Action<string>(this.ErrorCallBack), false);
        }
        
        /// <summary>
        /// Turns the server reply into a SpinData, including the level, mystery and event-status
        /// sections read from the raw JSON. It hands the result to CGameManager and closes the
        /// panel one second later through Invoke by name.
        /// </summary>
        public virtual void ApplyResult(LitJson.JsonData data)
        {
            SpinData spinData = new SpinData(data);
            spinData = LitJson.JsonMapper.ToObject<SpinData>(data.ToJson());
            spinData.GetLevelInfo(data);
            spinData.GetMysteryInfo(data);
            spinData.GetEventStatusInfo(data);
            CGameManager.Instance.addSpinData(spinData);
            SpinData spinData2 = CGameManager.Instance.nextSpinData();
            base.Invoke("Hide", 1f);
        }
        
        public void ErrorCallBack(string error)
        {
            CProtocolManager.Instance.CheckProtocolStatus(error);
        }
        
        /// <summary>
        /// Turns everything off, then acts on Type and choice. The intro with option 1 or 2 stores
        /// ChoiceNum and starts free spins. The intro with option 3 stores ChoiceNum and, when miss
        /// is set, marks the slot as in result. Type 3 restores the default frame. Every path
        /// reports Type to OnEffectHide and clears miss.
        /// </summary>
        public void Hide()
        {
            base.gameObject.SetActive(false);
            this.intro.SetActive(false);
            this.totalwin.SetActive(false);
            this.fail.SetActive(false);
            this.more.SetActive(false);
            // The cast assumes the CSlot singleton is an MRSlot.
            MRSlot mrslot = (MRSlot)SingletonMonoBehaviour<CSlot>.Instance;
            mrslot.FreeAccount.SetActive(false);
            if (this.Type == 7 && this.choice != 3)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ChoiceNum = this.choice;
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
            }
            else
            {
                if (this.Type == 7 && this.choice == 3)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.ChoiceNum = this.choice;
                    if (this.miss && !SingletonMonoBehaviour<CSlot>.Instance.InResult)
                    {
                        SingletonMonoBehaviour<CSlot>.Instance.InResult = true;
                    }
                }
                else
                {
                    if (this.Type == 3)
                    {
                        SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                        SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
                        SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                    }
                }
            }
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            this.miss = false;
        }
        
        /// <summary>
        /// Static entry used by MRGame.OnEffectShow; forwards to the instance cached in Start.
        /// </summary>
        public static void Show(int type)
        {
            instance._show(type);
        }
    }
}
