/*
 * Controls the popups for free-spin intro, retrigger, totals or fail, and the pick bonus. Show
 * calls init, after a 2-second delay for type 9; init picks the panel and sets its lifetime fLife.
 * Update then calls Hide once fAge passes fLife, and Hide reports OnEffectHide to the game, except
 * for type 2, where it starts the pick round instead. In the pick round 12 symbols are clicked,
 * and each click reveals the next entry of a pre-shuffled value list. After the last entry, the
 * symbols are dimmed and endPick shows the jackpot panel. The static instance is only set in
 * Start, so Show needs Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class WJFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; the static Show forwards to it.
        /// </summary>
        private static WJFreespin instance = null;

        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject pick;
        public GameObject more;
        public GameObject jackpot;

        /// <summary>
        /// Popup kind: 9 intro, 10 retrigger, 2 pick bonus, anything else totals or fail, with 5
        /// also restoring the main title in Hide.
        /// </summary>
        private int Type = -1;
        private int choice = -1;
        /// <summary>
        /// Seconds since init; compared with fLife in Update to trigger Hide.
        /// </summary>
        private float fAge = 0;
        private float fLife = 5;

        /// <summary>
        /// Seconds the jackpot panel has been open; it closes itself after 60.
        /// </summary>
        private float jackAge = 0;
        /// <summary>
        /// val is a jackpot index from 0 to 3; random is only a sort key that sets the reveal
        /// order.
        /// </summary>
        public struct PickValue
        {
            public int val;
            public int random;
        }

        GameObject[] pickSymbols;
        PickValue[] pickValueArray;
        private int[] PickGameObjecIndexArray;
        /// <summary>
        /// Number of filled entries in pickValueArray, which is also the number of clicks the round
        /// accepts.
        /// </summary>
        private int pickValueIndex;
        /// <summary>
        /// Clicks made so far; the k-th click reveals pickValueArray[k] whichever symbol was
        /// pressed.
        /// </summary>
        private int pickClickCnt;

        GameObject Grand;
        GameObject Mega;
        GameObject Major;
        GameObject Minor;
        private float fWaitAniLife = 0;
        private bool pickhide;
        private ImageFont ScoreText;
        private ImageFont MoreCntText;
        private ImageFont JackpotText;

        GameObject jackpotBtn;
        GameObject jackpotOkBtn;
        GameObject jackpotCloseBtn;

        bool pickStart;
        bool isJackpot;
        /// <summary>
        /// Indices of symbols not yet picked, used by the Space key to pick one at random.
        /// </summary>
        List<int> spaceClickIndex;
        // Use this for initialization
        void Start()
        {
            // Start also deactivates the object, so Update does not run until init activates it
            // again.
            instance = this;
            // 12 slots, holding 3 symbols for each of the 4 jackpots as looked up by
            // initPickSymbol.
            pickSymbols = new GameObject[12];
            pickValueArray = new PickValue[12];
            spaceClickIndex = new List<int>();

            ScoreText = ObjectUtil.Find(totalwin, "SpinValue", true).GetComponent<ImageFont>();
            MoreCntText = ObjectUtil.Find(more, "SpinValue", true).GetComponent<ImageFont>();
            JackpotText = ObjectUtil.Find(jackpot, "SpinValue", true).GetComponent<ImageFont>();
            Grand = ObjectUtil.Find(jackpot, "Grand", true);
            Mega = ObjectUtil.Find(jackpot, "Mega", true);
            Major = ObjectUtil.Find(jackpot, "Major", true);
            Minor = ObjectUtil.Find(jackpot, "Minor", true);

            jackpotBtn = ObjectUtil.Find(jackpot, "CollectBT", true);
            jackpotCloseBtn = ObjectUtil.Find(jackpot, "CloseBT", true);
            jackpotOkBtn = ObjectUtil.Find(jackpot, "OKBT", true);

            pickStart = false;
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            pick.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);

            initPickSymbol();
        }

        // Update is called once per frame
        void Update()
        {
            fAge += Time.deltaTime;
            fWaitAniLife += Time.deltaTime;

            // fAge is not reset by Hide. Other popup types deactivate the object so Update stops,
            // but type 2 stays active and Hide is called every frame, which pickhide limits to a
            // single pick start.
            if (fAge > fLife)
            {
                Hide();
            }

            if (pickStart)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    onSpaceClick();
                }

                // fWaitAniLife is reset only by init and playWaitAnimation, so the idle animation
                // toggles about every 4 seconds while picking.
                if (fWaitAniLife > 4f)
                {
                    playWaitAnimation();
                }
            }

            if (isJackpot)
            {
                jackAge += Time.deltaTime;
                if (jackAge > 60f)
                {
                    jackpotClose();
                }
            }
        }

        public void init(int type)
        {
            fAge = 0;
            fWaitAniLife = 0;
            jackAge = 0;
            Type = type;
            gameObject.SetActive(true);
            isJackpot = false;
            pickStart = false;

            // Type 9 is the intro: shown for 4 seconds while the free-game music takes over.
            if (Type == 9)
            {
                fLife = 4f;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                
                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);
            }
            else if (Type == 10)
            {
                SoundPlayer.Instance.SoundPlayByName("MoreGame", 0f, false);

                SpinData data = CGameManager.Instance.CurrentSpinData;
                fLife = 3f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(false);
                more.SetActive(true);
                jackpot.SetActive(false);
                // Shows how many spins the retrigger added.
                MoreCntText.text = data.rependingcnt.ToString();
            }
            else if (Type == 2)
            {
                // The pick intro lasts 1.5 seconds before Hide starts the round; stopAllAni clears
                // the previous round's reveals first.
                fLife = 1.5f;
                for (int i = 0; i < pickSymbols.Length; i++)
                {
                    stopAllAni(pickSymbols[i]);
                }
                SoundPlayer.Instance.SoundPlayByName("PickIntro", 0f, false);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                pickhide = true;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                pick.SetActive(true);
                more.SetActive(false);
                jackpot.SetActive(false);
            }
            else
            {
                fLife = 4f;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                intro.SetActive(false);
                // A positive free-spin total shows the totals panel with the amount, and zero or
                // less shows the fail panel.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    pick.SetActive(false);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                    string fmt = @"#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(fmt);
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

        public void Hide()
        {
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);

            if (Type == 9)
            {
                pick.SetActive(false);
                jackpot.SetActive(false);

                gameObject.SetActive(false);
                SpinData data = CGameManager.Instance.CurrentSpinData;
                // The free-spin counter starts at "1/N" for the first free spin.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
                (CGame.Instance as WJGame).mainTitleOnOff(false);

                CGame.Instance.OnEffectHide(Type);
            }
            else if (Type == 2)
            {
                // pickhide is set only by init for type 2, so this block runs once per round even
                // though Hide repeats every frame.
                if (pickhide)
                {
                    SoundPlayer.Instance.SoundPlayByName("PickBGM", 0f, true);
                    pickhide = false;
                    pickClickCnt = 0;

                    initPickValue();
                    addPickEvent();
                    pickStart = true;
                }
            }
            else if (Type == 10)
            {
                SpinData data = CGameManager.Instance.CurrentSpinData;

                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = data.freeindx + "/" + data.freespin;
                gameObject.SetActive(false);
                pick.SetActive(false);
                jackpot.SetActive(false);
                CGame.Instance.OnEffectHide(Type);
            }
            else
            {
                SpinData data = CGameManager.Instance.CurrentSpinData;
                if (Type == 5)
                {
                    (CGame.Instance as WJGame).mainTitleOnOff(true);
                }
                gameObject.SetActive(false);
                pick.SetActive(false);
                jackpot.SetActive(false);
                CGame.Instance.OnEffectHide(Type);
            }
        }

        void endPick()
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            // extras[0] is the won jackpot index; 0 to 2 pick Grand, Mega and Major, and any other
            // value falls to Minor.
            int val = (int)data.extras[0];

            SoundPlayer.Instance.SoundPlayByName("JackpotPopup", 0f, false);

            jackpot.SetActive(true);
            Grand.SetActive(false);
            Mega.SetActive(false);
            Major.SetActive(false);
            Minor.SetActive(false);

            isJackpot = true;

            pick.SetActive(false);
            JackpotText.text = (CSlot.Instance as WJSlot).jackpotPay.ToString("#,##0");
            jackpotBtn.SetActive(false);
            jackpotOkBtn.SetActive(false);

            // The buttons appear 0.7 seconds later; the true argument makes the delay ignore
            // Time.timeScale.
            DOVirtual.DelayedCall(0.7f, showJackpotBtn, true);

            // BonusValue becomes 1 for indices 0 and 1 and 0 for the rest.
            if (val == 0)
            {
                (CSlot.Instance as WJSlot).BonusValue = 1;
                Grand.SetActive(true);
            }
            else if (val == 1)
            {
                (CSlot.Instance as WJSlot).BonusValue = 1;
                Mega.SetActive(true);
            }
            else if (val == 2)
            {
                (CSlot.Instance as WJSlot).BonusValue = 0;
                Major.SetActive(true);
            }
            else
            {
                (CSlot.Instance as WJSlot).BonusValue = 0;
                Minor.SetActive(true);
            }
            
            (CSlot.Instance as WJSlot).isShowJackPot = true;
            (CSlot.Instance as WJSlot).setRollingUIJackPot();

            (CGame.Instance as WJGame).jackpotAni[val].SetActive(true);
        }

        void showJackpotBtn()
        {
            // Guests get the OK button, and other users get the collect button.
            if (GameUser.Instance.IsGuest())
            {
                jackpotOkBtn.SetActive(true);
            }
            else
            {
                jackpotBtn.SetActive(true);
            }
        }

        public void jackpotClose()
        {
            isJackpot = false;
            gameObject.SetActive(false);
            CGame.Instance.OnEffectHide(Type);
        }

        /// <summary>
        /// Closes the panel if it is open, then sends a "bigwin" request with a fresh GUID and the
        /// jackpot pay as a string; the reply goes to okWebFeedCallback or errWebCallBack.
        /// </summary>
        public void Collect()
        {
            if (isJackpot)
            {
                jackpotClose();
            }
            int gameId = CGameManager.Instance.GameKind;
            string u1 = System.Guid.NewGuid().ToString();
            string pay = (CSlot.Instance as WJSlot).jackpotPay.ToString();
            CWebProtocol.FiveClicker("bigwin", u1, pay).Call(okWebFeedCallback, errWebCallBack, false);
        }

		// Web 진행관련 콜백, 네트워크 통신 에러도 여기로 넘어온다.
		void okWebFeedCallback( LitJson.JsonData data )
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string isValid = JsonWrapper.GetString(data, "is_valid");
            // Open Graph sharing goes ahead only for a daily_bonus reply or one marked is_valid
            // ok, and it passes the reward fields from the reply along with the jackpot pay.
            if (proto == "daily_bonus" || isValid == "ok")
            {
                string rewardKey    = JsonWrapper.GetString(data, "reward_key");
                long rewardPay      = JsonWrapper.GetLong(data, "reward_pay");
                int personValue     = JsonWrapper.GetInt(data, "person");

                int bigWinType              = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);
                ulong payValue = 0;
                payValue                    = (CSlot.Instance as WJSlot).jackpotPay;
                int gameId                  = CGameManager.Instance.GameKind;
                ShareOG.SendOpenGraph("Jackpot", gameId, payValue, Type, personValue, rewardPay, rewardKey);
            }
        }		
        
		// 네트워크 처리에 관하여 callback이 여기로 넘어오게 된다.
		void	errWebCallBack( string obj )
		{
			CProtocolManager.Instance.CheckProtocolStatus( obj );
		}

        /// <summary>
        /// Builds the reveal order for the round. The won jackpot gets three entries and each other
        /// jackpot gets one or two, so only the won jackpot can reach three matches. Cleared slots
        /// keep random 0, and the won jackpot's third entry has random -1 while every other entry
        /// has -1000 to -3. After the ascending sort, that -1 entry is therefore the last filled
        /// one and is revealed on the final click. For example, if jackpot 2 is won and the others
        /// draw 1, 2 and 1, there are 7 entries and the round ends on the 7th click.
        /// </summary>
        void initPickValue()
        {
            pickValueIndex = 0;
            spaceClickIndex.Clear();
            System.Array.Clear(pickValueArray, 0, pickValueArray.Length);
            for (int i = 0; i < 4; i++)
            {
                setPickValueArray(i, Random.Range(1, 3)); //1or2
            }
            for (int i = 0; i < 12; i++)
            {
                spaceClickIndex.Add(i);
            }

            System.Array.Sort(pickValueArray, (x, y) => x.random.CompareTo(y.random));
        }

        void setPickValueArray(int val,int cnt)
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;
            int jackpotIdx = (int)data.extras[0];

            // For the won jackpot cnt is ignored: two entries with random keys and one with the
            // fixed -1 key.
            if(val == jackpotIdx)
            {
                for (int i = 0; i < 2; i++)
                {
                    PickValue value = new PickValue();
                    value.val = val;
                    value.random = Random.Range(-1000, -2);
                    pickValueArray[pickValueIndex] = value;
                    pickValueIndex++;
                }
                PickValue val2 = new PickValue();
                val2.val = val;
                val2.random = -1;
                pickValueArray[pickValueIndex] = val2;
                pickValueIndex++;
            }
            else
            {
                for (int i = 0; i < cnt; i++)
                {
                    PickValue value = new PickValue();
                    value.val = val;
                    value.random = Random.Range(-1000, -2);
                    pickValueArray[pickValueIndex] = value;
                    pickValueIndex++;
                }
            }
        }
        /// <summary>
        /// Looks up children named Moon01 through Moon33, with the jackpot digit first and 1 to 3
        /// second, filling slots 0 to 11 in order.
        /// </summary>
        void initPickSymbol()
        {
            int cnt = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int k = 1; k < 4; k++)
                {
                    string sName = "Moon" + i.ToString() + k.ToString();
                    pickSymbols[cnt] = ObjectUtil.Find(pick, sName, true);
                    cnt++;
                }
            }

        }

        /// <summary>
        /// index is copied so each closure keeps its own symbol number. Listeners are added each
        /// round and removed per symbol on click and for all symbols in dimmedSymbol.
        /// </summary>
        public void addPickEvent()
        {
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                int index = i;
                pickSymbols[i].GetComponent<Button>().onClick.AddListener(delegate () { onPickClick(index); });
            }
        }

        /// <summary>
        /// Maps 0 to 3 onto the child object names of the reveal animations; any other value
        /// returns "Moon".
        /// </summary>
        string getAnimationName(int val)
        {
            string clickName = "Moon";
            if (val == 0)
            {
                clickName += "Grand";
            }
            else if (val == 1)
            {
                clickName += "Mega";
            }
            else if (val == 2)
            {
                clickName += "Major";
            }
            else if (val == 3)
            {
                clickName += "Minor";
            }
            return clickName;
        }

        /// <summary>
        /// The list never empties while picking, because the round ends after at most 9 of the 12
        /// symbols are picked.
        /// </summary>
        void onSpaceClick()
        {
            int index = spaceClickIndex[Random.Range(0, spaceClickIndex.Count)];
            onPickClick(index);
        }

        void onPickClick(int i)
        {
            // Clicks beyond the filled entries are ignored. The picked symbol is taken out of the
            // Space list, loses its listener, and shows the animation for the next value in order.
            if (pickClickCnt < pickValueIndex)
            {
                spaceClickIndex.Remove(i);
                pickSymbols[i].GetComponent<Button>().onClick.RemoveAllListeners();
                SoundPlayer.Instance.SoundPlayByName("PickSelect", 0f, false);
                GameObject go = pickSymbols[i];
                string animName = getAnimationName(pickValueArray[pickClickCnt].val);
                Animation anim = go.GetComponent<Animation>();
                pickClickCnt++;
                ObjectUtil.Find(go, animName, true).SetActive(true);

                // After the last reveal, input stops, then 1.5 seconds pass before dimming and 1.5
                // more before endPick.
                if (pickClickCnt == pickValueIndex)
                {
                    pickStart = false;
                    DOVirtual.DelayedCall(1.5f, () =>
                    {
                        dimmedSymbol();
                    });
                }
            }
        }

        void dimmedSymbol()
        {
            SoundPlayer.Instance.SoundStopByName("PickBGM");
            SoundPlayer.Instance.SoundPlayByName("PickWin", 0f, false);
            SpinData data = CGameManager.Instance.CurrentSpinData;
            int val = (int)data.extras[0];

            string value = getAnimationName(val);
            // Every symbol is dimmed against the won jackpot's animation name, and any remaining
            // listeners are removed.
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                GameObject go = pickSymbols[i];
                setDimmedSymbol(go, value);
                pickSymbols[i].GetComponent<Button>().onClick.RemoveAllListeners();
            }
            DOVirtual.DelayedCall(1.5f, () =>
            {
                endPick();
            });
        }

        private void playWaitAnimation()
        {
            for (int i = 0; i < pickSymbols.Length; i++)
            {
                setWaitAnimation(pickSymbols[i]);
            }
            fWaitAniLife = 0;
        }

        /// <summary>
        /// If a symbol has an active animator child, any active MoonWait is switched off; if none
        /// is active, MoonWait is switched on. Unpicked symbols therefore blink their idle
        /// animation, while revealed ones keep their reveal animation.
        /// </summary>
        private void setWaitAnimation(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            int cnt = 0;
            for (int i = 0; i < list.Count; i++)
            {
                Animator anim = list[i];
                if (anim.gameObject.activeSelf)
                {
                    if (anim.gameObject.name == "MoonWait")
                    {
                        anim.gameObject.SetActive(false);
                    }
                    cnt++;
                }
            }
            if (cnt == 0)
            {
                ObjectUtil.Find(go, "MoonWait", true).SetActive(true);
            }
        }

        /// <summary>
        /// Takes the name of the last active animator child. A symbol still idle or never revealed
        /// gets MoonOut, a symbol revealed with a different jackpot switches to that name plus
        /// "Out", and matches of the won jackpot stay as they are.
        /// </summary>
        private void setDimmedSymbol(GameObject go, string aniName)
        {
            List<Animator> list = new List<Animator>();
            string currName = "MoonWait";
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator anim = list[i];
                if (anim.gameObject.activeSelf)
                {
                    currName = anim.gameObject.name;
                }
            }
            if (currName == "MoonWait")
            {
                ObjectUtil.Find(go, "MoonOut", true).SetActive(true);
            }
            else
            {
                if (aniName != currName)
                {
                    stopAllAni(go);
                    currName += "Out";
                    ObjectUtil.Find(go, currName, true).SetActive(true);
                }
            }
        }

        /// <summary>
        /// Deactivates every animator object under the symbol, including ones that are already
        /// inactive.
        /// </summary>
        private void stopAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator anim = list[i];
                anim.gameObject.SetActive(false);
            }
        }


        public static void Show(int type)
        {
            // Type 9 first plays the scatter alert and shows the scatter line, then opens the
            // intro 2 seconds later.
            if (type == 9)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

                DOVirtual.DelayedCall(2.0f, () =>
                {
                    instance.init(type);
                });
            }
            else
            {
                instance.init(type);
            }
        }
    }
}
