/*
 * Runs the free-spin and pick-bonus popups, chosen by the type passed to Show: 9 opens the
 * free-game intro, 10 the extra-spins notice, 3 the pick board, and other types the total-win or
 * no-win result. init shows one panel and sets a lifetime, and Update calls Hide once it passes,
 * which closes the popup and reports the type to the game, except that for type 3 it starts the
 * pick round. In that round the reveal order is fixed in advance by initPickValue, each click or
 * Space press reveals the next value, and after the last reveal the jackpot popup opens with a 60
 * second auto-close. Collect sends the jackpot to the server, and the static instance set in Start
 * must exist before Show is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace SytaTo.Slot
{
    public class IGFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; the static Show and its delayed call reach the popup only through it.
        /// </summary>
        static IGFreespin instance;
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject pick;
        public GameObject more;
        public GameObject jackpot;
        public GameObject[] pickSymbols;
        /// <summary>
        /// Popup type from the last init, -1 until then; Hide and the jackpot code branch on it and
        /// pass it to OnEffectHide.
        /// </summary>
        int Type = -1;
        int choice = -1;
        /// <summary>
        /// Seconds the current panel stays before Update calls Hide; init sets 3 or 3.5 for panels
        /// and 0.5 for the pick board.
        /// </summary>
        float fLife = 5f;
        float fAge = 0;
        float jackAge = 0;

        public struct PickValue
        {
            public int val;
            public int random;
        }
        /// <summary>
        /// Reveal order for the pick round, one entry per click; only the first pickValueIndex of
        /// the 12 slots, 6 to 9, are filled.
        /// </summary>
        PickValue[] pickValueArray;
        int[] PickGameObjecIndexArray;
        /// <summary>
        /// Count of filled reveal entries, which is also the number of clicks a round takes.
        /// </summary>
        int pickValueIndex = 0;
        int pickClickCnt = 0;

        GameObject Grand, Mega, Major, Minor, Share;

        ImageFont ScoreText, MoreCntText, JackpotText;

        /// <summary>
        /// Time since the last idle reset; while picking, playWaitAnimation zeroes it every 4
        /// seconds.
        /// </summary>
        float fWaitAniLife = 0;
        bool pickhide;

        GameObject jackpotBtn, jackpotOkBtn, jackpotCloseBtn;

        bool pickStart = false;
        bool isJackpot = false;

        /// <summary>
        /// Indexes of unopened boxes for the Space key; each opened box is removed so Space never
        /// reopens one.
        /// </summary>
        List<int> spaceClickIndex;
        /// <summary>
        /// Reveals so far of each value 0 to 3.
        /// </summary>
        int[] pickSymClickCnt;
        
        /// <summary>
        /// Looks up the number fields, the jackpot tier backgrounds and the buttons under the
        /// panels, then hides the whole popup until Show calls init.
        /// </summary>
        void Start()
        {
            instance = this;
            pickValueArray = new PickValue[12];
            spaceClickIndex = new List<int>();
            pickSymClickCnt = new int[4];

            ScoreText = ObjectUtil.Find(totalwin, "Num").GetComponent<ImageFont>();
            MoreCntText = ObjectUtil.Find(more, "Num").GetComponent<ImageFont>();
            JackpotText = ObjectUtil.Find(jackpot, "Num").GetComponent<ImageFont>();

            Grand = ObjectUtil.Find(jackpot, "GrandBg");
            Mega = ObjectUtil.Find(jackpot, "MegaBg");
            Major = ObjectUtil.Find(jackpot, "MajorBg");
            Minor = ObjectUtil.Find(jackpot, "MinorBg");
            Share = ObjectUtil.Find(jackpot, "Share");

            jackpotBtn = ObjectUtil.Find(jackpot, "CollectBT");
            jackpotCloseBtn = ObjectUtil.Find(jackpot, "CloseBT");
            jackpotOkBtn = ObjectUtil.Find(jackpot, "OKBT");
            pickStart = false;

            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            pick.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);
        }

        /// <summary>
        /// Hide keeps being called every frame once fAge passes fLife; for most types it
        /// deactivates this object, which stops Update, while for type 3 it starts the round once
        /// and afterwards only re-hides the timed panels.
        /// </summary>
        void Update()
        {
            fAge += Time.deltaTime;
            fWaitAniLife += Time.deltaTime;
            if (fAge > fLife)
                Hide();
            if(pickStart)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                    onSpaceClick();
                if(fWaitAniLife > 4f)
                {
                    playWaitAnimation();
                }
            }
                

            // The jackpot popup closes itself 60 seconds after endPick opens it unless a button
            // closes it first.
            if (isJackpot)
            {
                jackAge += Time.deltaTime;
                if (jackAge > 60f)
                {
                    jackpotClose();
                }
            }
        }

        /// <summary>
        /// Resets every timer and flag before showing one panel, so a popup reused by a later Show
        /// starts clean.
        /// </summary>
        public void init(int type)
        {
            fAge = 0;
            fWaitAniLife = 0;
            jackAge = 0;
            Type = type;
            this.gameObject.SetActive(true);
            isJackpot = false;
            pickStart = false;
            if (Type == 9)
            {
                fLife = 3.5f;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0, false);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");

                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);

            }
            else if (Type == 10)
            {
                SoundPlayer.Instance.SoundPlayByName("MoreGame", 0, false);

                SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
                fLife = 3f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(false);
                more.SetActive(true);
                jackpot.SetActive(false);
                // Shows the number of extra spins from the current spin data.
                MoreCntText.text = iGSpinData.rependingcnt.ToString();
            }
            else if (Type == 3)
            {
                fLife = 0.5f;

                // Every box is reset to its Wait child only and the per-value counts are cleared;
                // the round itself starts in Hide after the 0.5 second lifetime, guarded by
                // pickhide.
                for(var i = 0; i < pickSymbols.Length; i++)
                {
                    initStopSym(pickSymbols[i]);
                }
                for (var i = 0; i < pickSymClickCnt.Length; i++)
                    pickSymClickCnt[i] = 0;

                pick.GetComponent<CanvasGroup>().alpha = 0;
                jackpot.GetComponent<CanvasGroup>().alpha = 0;
                pickhide = true;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(true);
                more.SetActive(false);
                jackpot.SetActive(false);
                // pick화면열림
            }
            else
            {
                fLife = 3.5f;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                //초이스 다시 열림방지.
                if (PlayerPrefs.HasKey("FreespinIndex"))
                    PlayerPrefs.DeleteKey("FreespinIndex");
                intro.SetActive(false);

                // A positive free-spin total is shown with thousand separators, e.g. 1234567 as
                // 1,234,567; zero shows the fail panel instead.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0, false);
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    pick.SetActive(false);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                    string comma = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(comma);
                }
                else
                {
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    pick.SetActive(false);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Closes the timed panels; what else happens depends on Type.
        /// </summary>
        public void Hide()
        {
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            if (Type == 9)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                //Setting된 이펙트 끄기

                pick.SetActive(false);
                jackpot.SetActive(false);

                this.gameObject.SetActive(false);
                SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
                // Free spins begin, so the bottom bar shows the first spin, e.g. 1/10 when the
                // spin data grants 10.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + iGSpinData.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
            }
            else if (Type == 3)
            {
                // pickhide makes this run once per board, since Update keeps calling Hide; it
                // clears old box names and listeners, fixes the reveal order and only then accepts
                // clicks.
                if(pickhide)
                {
                    SoundPlayer.Instance.SoundPlayByName("PickBGM", 0, true);
                    initPickSymbolName();
                    pickhide = false;
                    pickClickCnt = 0;
                    initPickValue();
                    addPickEvent();
                    pickStart = true;
                }
            }
            else if (Type == 10)
            {
                SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
                // Shows the current free-spin index over the total, e.g. 3/15.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = iGSpinData.freeindx + "/" + iGSpinData.freespin;

                this.gameObject.SetActive(false);
                pick.SetActive(false);
                jackpot.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else
            {
                //Setting된 이펙트 끄기
                SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;

                // Type 5 also hides the free-spin frame that closing type 9 turned on.
                if (Type == 5)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                }

                this.gameObject.SetActive(false);
                pick.SetActive(false);
                jackpot.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
        }

        /// <summary>
        /// Opens the jackpot popup for the slot's pickValue: 0 shows Grand and 1 Mega, both setting
        /// BonusValue to 1, while 2 shows Major and any other value Minor, both with BonusValue 0.
        /// </summary>
        void endPick()
        {
            jackpot.SetActive(true);

            Grand.SetActive(false);
            Mega.SetActive(false);
            Major.SetActive(false);
            Minor.SetActive(false);
            isJackpot = true;
            pick.SetActive(false);
            _pickIntroEnd();

            SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
            int pickVal = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).pickValue;
            JackpotText.text = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).jackpotPay.ToString("#,##0");
            if (pickVal == 0)
            {
                //grand
                (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).BonusValue = 1;
                Grand.SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("PickPopup1", 0f, false);
            }
            else if (pickVal == 1)
            {
                (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).BonusValue = 1;
                Mega.SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("PickPopup0", 0f, false);
            }
            else if (pickVal == 2)
            {
                (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).BonusValue = 0;
                Major.SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("PickPopup0", 0f, false);
            }
            else
            {
                (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).BonusValue = 0;
                Minor.SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("PickPopup0", 0f, false);
            }
            // Both buttons stay hidden for 0.3 seconds, then showJackpotBtn gives guests the OK
            // button and everyone else the collect button.
            jackpotBtn.SetActive(false);
            jackpotOkBtn.SetActive(false);
            DOVirtual.DelayedCall(0.3f, showJackpotBtn, true);
            (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).isShowJackPot = true;
            (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).setRollingUIJackPot();
        }

        void showJackpotBtn()
        {
            if (GameUser.Instance.IsGuest())
            {
                jackpotOkBtn.SetActive(true);
            }
            else
            {
                jackpotBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Reached from the 60 second timeout and from Collect; it zeroes the panel alphas as init
        /// expects and hands the close back to the game and OnEffectHide.
        /// </summary>
        public void jackpotClose()
        {
            isJackpot = false;
            pick.GetComponent<CanvasGroup>().alpha = 0;
            jackpot.GetComponent<CanvasGroup>().alpha = 0;
            (SingletonMonoBehaviour<CGame>.Instance as IGGame).closeJackpotPopup();
            pick.SetActive(false);
            this.gameObject.SetActive(false);
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
        }

        /// <summary>
        /// Builds the reveal order: the winning value gets three entries and each other value 0 to
        /// 3 gets one or two, since Random.Range(1, 3) on ints returns 1 or 2. Filled entries get
        /// negative sort keys and unused slots keep 0, so sorting moves the filled entries to the
        /// front in random order. The winner's third entry has key -1, above all others (-1000 to
        /// -3), so it always sorts last: counts 3, 1, 2, 2 give 8 entries, the eighth being the
        /// winner's third.
        /// </summary>
        void initPickValue()
        {
            pickValueIndex = 0;
            spaceClickIndex.Clear();
            //init
            System.Array.Clear(pickValueArray, 0, pickValueArray.Length);
            for (int i = 0; i < 4; i++)
                setPickValueArray(i, Random.Range(1, 3));
            for (var i = 0; i < 12; i++)
                spaceClickIndex.Add(i);
            System.Array.Sort(pickValueArray, delegate (PickValue x, PickValue y) { return x.random.CompareTo(y.random); });
        }

        /// <summary>
        /// Appends entries for one value at pickValueIndex; for the winning value cnt is ignored
        /// and it gets two random keys plus the fixed key -1.
        /// </summary>
        void setPickValueArray(int val, int cnt)
        {
            SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
            int pickVal = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).pickValue;

            if (val == pickVal)
            {
                for (int i = 0; i < 2; i++)
                {
                    PickValue temp = new PickValue();
                    temp.val = val;
                    temp.random = Random.Range(-1000, -2);
                    pickValueArray[pickValueIndex] = temp;
                    pickValueIndex++;
                }
                PickValue temp2 = new PickValue();
                temp2.val = val;
                temp2.random = -1;
                pickValueArray[pickValueIndex] = temp2;
                pickValueIndex++;
            }
            else
            {
                for (int i = 0; i < cnt; i++)
                {
                    PickValue temp = new PickValue();
                    temp.val = val;
                    temp.random = Random.Range(-1000, -2);
                    pickValueArray[pickValueIndex] = temp;
                    pickValueIndex++;
                }
            }
        }

        /// <summary>
        /// Fills pickSymbols from pick-panel children named PickBox plus row and column over 4 rows
        /// of 3, e.g. PickBox21 at index 7.
        /// </summary>
        void initPickSymbol()
        {
            int symbolIndex = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    string pickSymbolName = "PickBox" + i.ToString() + j.ToString();
                    pickSymbols[symbolIndex] = ObjectUtil.Find(pick, pickSymbolName);
                    symbolIndex++;
                }
            }
        }

        /// <summary>
        /// Names are reset because revealed boxes are renamed to their value and found by name
        /// later; old names would let a previous round's boxes match.
        /// </summary>
        void initPickSymbolName()
        {
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                pickSymbols[i].name = "pickSym";
                pickSymbols[i].GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }

        public void addPickEvent()
        {
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                // Copies the loop index so each listener keeps its own box number.
                int index = i;
                pickSymbols[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    onPickClick(index);
                });
            }
        }

        /// <summary>
        /// Maps value 0 to 3 to the Grand, Mega, Major or Minor child name plus the stage suffix;
        /// any other value returns an empty name.
        /// </summary>
        string getAnimationName(int val, int aniIndex = 0)
        {
            //0 open 1 win 2 end
            string animationName = string.Empty;
            if (val == 0)
            {
                if (aniIndex == 0)
                {
                    animationName = "GrandOpen";
                }
                else if (aniIndex == 1)
                {
                    animationName = "GrandWin";
                }
                else
                {
                    animationName = "GrandEnd";
                }
            }
            else if (val == 1)
            {
                if (aniIndex == 0)
                {
                    animationName = "MegaOpen";
                }
                else if (aniIndex == 1)
                {
                    animationName = "MegaWin";
                }
                else
                {
                    animationName = "MegaEnd";
                }
            }
            else if (val == 2)
            {
                if (aniIndex == 0)
                {
                    animationName = "MajorOpen";
                }
                else if (aniIndex == 1)
                {
                    animationName = "MajorWin";
                }
                else
                {
                    animationName = "MajorEnd";
                }
            }
            else if (val == 3)
            {
                if (aniIndex == 0)
                {
                    animationName += "MinorOpen";
                }
                else if (aniIndex == 1)
                {
                    animationName = "MinorWin";
                }
                else
                {
                    animationName = "MinorEnd";
                }
            }
            return animationName;
        }

        /// <summary>
        /// A round takes at most 9 of the 12 boxes, so at least three indexes remain to choose
        /// from.
        /// </summary>
        void onSpaceClick()
        {
            int i = spaceClickIndex[UnityEngine.Random.Range(0, spaceClickIndex.Count)] ;
            onPickClick(i);
        }

        /// <summary>
        /// The value shown depends only on how many boxes are already open, not on which box was
        /// clicked, so initPickValue's order holds whatever the player picks.
        /// </summary>
        void onPickClick(int i)
        {
            // Clicks after the last reveal are ignored.
            if (pickClickCnt < pickValueIndex)
            {
                spaceClickIndex.Remove(i);
                pickSymbols[i].GetComponent<Button>().onClick.RemoveAllListeners();
                GameObject target = pickSymbols[i];
                int value = pickValueArray[pickClickCnt].val;
                string aniName = getAnimationName(value);
                string aniWin = getAnimationName(value, 1);
                if (value == 0 || value == 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("PickSelect1", 0, false);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("PickSelect2", 0, false);
                }

                pickSymClickCnt[value]++;
                ObjectUtil.Find(target, "Wait").SetActive(false);
                // Renaming the box to its value lets setWinAni and endWinSymbol find every box
                // showing that value.
                target.name = pickValueArray[pickClickCnt].val.ToString();
                ObjectUtil.Find(target, aniName).SetActive(true);

                // The second reveal of a value plays its win animation on the matching boxes 1.5
                // seconds later; the winner's third reveal does not trigger this again.
                if (pickSymClickCnt[pickValueArray[pickClickCnt].val] == 2)
                {
                    DOVirtual.DelayedCall(1.5f, delegate
                    {
                        setWinAni(aniName, aniWin, value);
                    });
                }
                pickClickCnt++;
                // After the last reveal Space and the idle timer stop; 1.5 seconds later
                // endWinSymbol plays the end animation, and 1.5 seconds after that endPick opens
                // the jackpot.
                if (pickClickCnt == pickValueIndex)
                {
                    pickStart = false;
                    DOVirtual.DelayedCall(1.5f, delegate
                    {
                        endWinSymbol();
                    });
                }
            }
        }

        /// <summary>
        /// Plays the win animation on every box currently named for the value.
        /// </summary>
        void setWinAni(string aniName, string winAni, int value)
        {
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                if (pickSymbols[i].name == value.ToString())
                {
                    palyWinAni(winAni, pickSymbols[i]);
                }
            }
        }

        /// <summary>
        /// Turns off every active Animator object under the box, the open animation included, then
        /// turns on only the one named winAni.
        /// </summary>
        void palyWinAni(string winAni, GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren(true, list);

            for (int i = 0; i < list.Count; i++)
            {
                Animator target = list[i];

                if (target.gameObject.activeSelf)
                    target.gameObject.SetActive(false);

                if (target.gameObject.name == winAni)
                {
                    target.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Plays the end animation only on boxes named for the slot's pickValue, which by now are
        /// the three winning boxes.
        /// </summary>
        void endWinSymbol()
        {
            SoundPlayer.Instance.SoundStopByName("PickBGM");
            SoundPlayer.Instance.SoundPlayByName("PickWin", 0, false);
            SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
            int val = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).pickValue;
            string animationName = getAnimationName(val, 2);
            for (int j = 0; j < pickSymbols.Length; j++)
            {
                if (pickSymbols[j].name == val.ToString())
                {
                    palyWinAni(animationName, pickSymbols[j]);
                }
            }
            DOVirtual.DelayedCall(1.5f, delegate
            {
                endPick();
            });
        }

        /// <summary>
        /// Only restarts the 4 second idle timer.
        /// </summary>
        void playWaitAnimation()
        {
            fWaitAniLife = 0;
        }

        /// <summary>
        /// Counts active Animator objects, turning an active Wait off though it still counts; if
        /// none was active, Wait is turned on.
        /// </summary>
        void setWaitAnimation(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren(true, list);
            int cnt = 0;
            for (int i = 0; i < list.Count; i++)
            {
                Animator target = list[i];

                if (target.gameObject.activeSelf)
                {
                    if (target.gameObject.name == "Wait")
                    {
                        target.gameObject.SetActive(false);
                    }
                    cnt++;
                }
            }
            if (cnt == 0)
            {
                ObjectUtil.Find(go, "Wait").SetActive(true);
            }
        }

        /// <summary>
        /// Leaves the Wait animator as it is and turns every other animator under the box off.
        /// </summary>
        void initStopSym(GameObject go)
        {
            List<Animator> list = new List<Animator> ();
            go.GetComponentsInChildren(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator target = list[i];
                if (target.name != "Wait")
                    target.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns off every animator under the box, Wait included; _pickIntroEnd turns Wait back on
        /// afterwards.
        /// </summary>
        void stopAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator target = list[i];

                target.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Type 9 first plays the scatter alert and shows the scatter pay line, then opens the
        /// intro 2 seconds later; every other type opens at once.
        /// </summary>
        public static void Show(int type)
        {
            if (type == 9)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2f, delegate
                {
                    instance.init(type);
                });
                
            }
            else
            {
                instance.init(type);   
            }
        }

        public static void onPickIntroEnd()
        {
        }

        /// <summary>
        /// Called from endPick to return every box to its idle Wait state while the jackpot popup
        /// covers the board.
        /// </summary>
        void _pickIntroEnd()
        {
            for(int i = 0; i < pickSymbols.Length; i++)
            {
                stopAllAni(pickSymbols[i]);
                ObjectUtil.Find(pickSymbols[i], "Wait").SetActive(true);
            }
        }

        /// <summary>
        /// Closes the jackpot popup if still open, then posts a bigwin request with a new GUID and
        /// the jackpot pay as text; replies go to okWebFeedCallback and errors to errWebCallBack.
        /// </summary>
        public void Collect()
        {
            if (isJackpot)
            {
                jackpotClose();
            }
            //전체 보상.
            int game_id = CGameManager.Instance.GameKind;
            string jid = System.Guid.NewGuid().ToString();
            string jval = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).jackpotPay.ToString();
            CWebProtocol.FiveClicker("bigwin", jid, jval).Call(okWebFeedCallback, errWebCallBack, false);
        }

        void okWebFeedCallback(LitJson.JsonData data)
        {

            string proto = JsonWrapper.GetString(data, "proto");
            string isvalid = JsonWrapper.GetString(data, "is_valid");
            // Proceeds when proto is daily_bonus or is_valid is ok, then passes the jackpot pay,
            // this popup's Type and the reply's reward key, reward pay and person to ShareOG.
            if (proto == "daily_bonus" || isvalid == "ok")
            {
                string keyVar = JsonWrapper.GetString(data, "reward_key");
                long payVar = JsonWrapper.GetLong(data, "reward_pay");
                int personNo = JsonWrapper.GetInt(data, "person");
                int bigWinType = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);
                ulong bigWin = 0;
                bigWin = (SingletonMonoBehaviour<CSlot>.Instance as IGSlot).jackpotPay;
                int kind = CGameManager.Instance.GameKind;
                ShareOG.SendOpenGraph("Jackpot", kind, bigWin, Type, personNo, payVar, keyVar);
            }
        }

        void errWebCallBack(string obj)
        {
            // Hands the error text to the protocol manager.
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }
    }
}
