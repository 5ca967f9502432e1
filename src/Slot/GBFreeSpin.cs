/*
 * Runs the free-spin popups of the slot: an intro with a spin button and a bomb effect that spins
 * an extra fifth reel, a banner showing the free-spin count, and a closing total-win or fail
 * screen. Show is the static entry point; for type 8 it waits three seconds after the scatter
 * alert, then init turns on the popup that matches the type. For types 8 and 9 the spin button
 * starts a chain of Invoke and DOTween callbacks: spinClick, earthquakeEffect, onExtraReelSpin,
 * onExtraReelStop, showExtraSymbolAni, showBounsTop, hideSpinStart. The chain ends in Hide, which
 * hands control back to CGame and starts the free spins. Several steps rewrite
 * CSlot.Instance.ConstReel[4], so the strip that reel 4 uses depends on where in this chain the
 * game stands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class GBFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start and used by the static Show, so Show only works after this component's
        /// Start has run.
        /// </summary>
        static GBFreespin instance = null;
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject spinStart;
        public GameObject bomb;
        
        /// <summary>
        /// Seconds since init. Update uses it to time the type 4 auto-hide and the 2.5 second wait
        /// before Space can press the spin button.
        /// </summary>
        float fAge;
        /// <summary>
        /// True when the intro came from type 8. showBounsTop then shows the full free-spin count
        /// from the spin data instead of the extra reel result.
        /// </summary>
        bool bFirstFreeSpin = false;

        private ImageFont  ScoreText;                    
        /// <summary>
        /// Popup type passed to init: 4 auto-hides, 8 and 9 show the intro, and any other value
        /// shows the end screen. It is -1 until init runs.
        /// </summary>
        int Type = -1;
        int choice = -1;
        Button btnSpin;
        /// <summary>
        /// Seconds a type 4 popup stays up before Update hides it.
        /// </summary>
        float fLife = 5;

        GameObject extraReelEff;
        GameObject ReelBG_Normal;
        GameObject ReelBG_Free;
        /// <summary>
        /// Set by spinClick so the Space key cannot press the button again once the bomb sequence
        /// is running; init clears it.
        /// </summary>
        bool bBombStarted = false;

        /// <summary>
        /// Shake settings for earthquakeEffect: random Y offsets in the min..max range,
        /// bgMoveYLoopCnt up-and-down pairs, and the duration of each half.
        /// </summary>
        public int bgMoveYMin = -20;
 		public int bgMoveYMax = 20;
 		public int bgMoveYLoopCnt = 5;
 		public float bgMoveYUpTime = 0.07f;
 		public float bgMoveYDownTime = 0.07f;

        /// <summary>
        /// Free spins won on the extra reel. onExtraReelSpin derives it from the value at index 2
        /// of the result, and showBounsTop reads it later.
        /// </summary>
        int nGotFreeSpin = 0;
        
        void Start()
        {
            instance = this;
            ScoreText = ObjectUtil.Find(totalwin, "WinValue").GetComponent<ImageFont>();
            
            // Every panel starts hidden; Show and init turn on only the parts they need.
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            spinStart.SetActive(false);

            // The extra-reel effect and both reel frames are looked up once here, then toggled
            // later by init, showExtraSymbolAni and showBounsTop.
            extraReelEff = ObjectUtil.Find(CGame.Instance.gameObject, "ExtraIn");
            extraReelEff.SetActive(false);

            ReelBG_Free = ObjectUtil.Find(CSlot.Instance.gameObject, "FreeSpinFrame");
            ReelBG_Normal = ObjectUtil.Find(CSlot.Instance.gameObject, "DefaultFrame");
        }

        void Update()
        {
            // Hide deactivates this object, which stops Update, so the timeout fires once per
            // popup.
            if(Type == 4)
            {
                fAge += Time.deltaTime;
                if(fAge > fLife)
                {
                    Hide();
                };
            }

            if(Type == 8 || Type == 9)
            {
                fAge += Time.deltaTime;

                // Space acts as the spin button only after 2.5 seconds, and only before spinClick
                // has started the bomb.
                if(Input.GetKeyDown(KeyCode.Space) && fAge >= 2.5f && bBombStarted == false)
                {
                    btnSpin.onClick.Invoke();
                }
            }
        }

        /// <summary>
        /// Undoes showExtraSymbolAni on reel index 4: every symbol's sprite is shown again, and its
        /// Win and Waiting children, where present, are turned off.
        /// </summary>
        void TurnOffSymbolWinAni()
        {
            // Stop Win Ani
            int nLast = 4;
            for(int j = 0; j < CSlot.Instance.Reels[nLast].Symbols.Length; j++)
            {
                CSlot.Instance.Reels[nLast].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

                if(ObjectUtil.Find(CSlot.Instance.Reels[nLast].Symbols[j], "Win"))
                {
                    ObjectUtil.Find(CSlot.Instance.Reels[nLast].Symbols[j], "Win").SetActive(false);
                }

                if(ObjectUtil.Find(CSlot.Instance.Reels[nLast].Symbols[j], "Waiting"))
                {
                    ObjectUtil.Find(CSlot.Instance.Reels[nLast].Symbols[j], "Waiting").SetActive(false);
                }
            }
        }

        /// <summary>
        /// Resets the timer and type, then sets up either the intro (types 8 and 9) or the end
        /// screen (any other type).
        /// </summary>
        public void init(int type)
        {
            fAge = 0;
            Type = type;
            gameObject.SetActive(true);
            
            if(Type == 8)
            {
                bFirstFreeSpin = true;
                CBottomUI.Instance.AnimationHide();
            }
            else if(Type == 9)
            {
                bFirstFreeSpin = false;
            }

            if(Type == 8 || Type == 9)
            {
                bBombStarted = false;

                // Clears any win highlight left on reel 4 from the spin that triggered the bonus.
                TurnOffSymbolWinAni();

                ReelBG_Free.SetActive(true);
                ReelBG_Normal.SetActive(false);

                // Restores the button, its animation and the prompt text that spinClick disabled
                // during the previous intro.
                btnSpin = ObjectUtil.Find(intro, "BT_Spin").GetComponent<Button>();
                ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Animator>().enabled = true;
                ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Image>().enabled = true;
                ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Button>().enabled = true;
                ObjectUtil.Find(intro, "BT_Ani").gameObject.SetActive(true);
                ObjectUtil.Find(intro, "Text").gameObject.GetComponent<Image>().enabled = true;

                bomb.SetActive(false);

                // One listener per intro; spinClick removes it with RemoveAllListeners when the
                // button is pressed.
                btnSpin.onClick.AddListener(spinClick);

                GameObject bonusStart = ObjectUtil.Find(CGame.Instance.gameObject, "BonusStart");
                bonusStart.SetActive(true);

                SoundPlayer.Instance.SoundPlayByName("BONUS_PRESS_NOTICE",1.3f);
                
                // The guard keeps the music from restarting when a type 9 intro arrives while the
                // music is still playing.
                if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM") == false)
                {
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                }
                
                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
            }
            else
            {
                // End screen. The steps match ShowEndFreeSpin, except that BonusStart is shown
                // here and hidden there.
                ReelBG_Free.SetActive(false);
                ReelBG_Normal.SetActive(true);

                bFirstFreeSpin = false;

                // 원래 Extra 심볼로 돌려 놓는다.
                CSlot.Instance.ConstReel[4] = new int[] { 10102, 0x8000, 10103, 0x8000, 10105, 0x8000, 10107, 0x8000, 10110, 0x8000, 10200, 0x8000};

                GameObject bonusStart = ObjectUtil.Find(CGame.Instance.gameObject, "BonusStart");
                bonusStart.SetActive(true);

                intro.SetActive(false);

                if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM") == true)
                {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                }

                SoundPlayer.Instance.SoundPlayByName("TOTAL_POPUP");

                //  EndFreespin
                if(PlayerPrefs.HasKey("FreespinIndex"))	{
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                // A positive total shows the formatted win: for example, 12345 becomes "12,345"
                // with the "#,##0" format. Zero or less shows the fail panel instead.
                if (CSlot.Instance.FreeSpinTotalWins > 0)
                {
                    totalwin.SetActive(true);
                    fail.SetActive(false);

                    string Format = "#,##0";
                    ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(Format);
                }
                else
                {
                    fail.SetActive(true);
                    totalwin.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows the end screen like init's final branch, but also hides Title, BonusTitle and
        /// BonusStart.
        /// </summary>
        void ShowEndFreeSpin()
        {
            ReelBG_Free.SetActive(false);
            ReelBG_Normal.SetActive(true);

            // 원래 Extra 심볼로 돌려 놓는다.
            CSlot.Instance.ConstReel[4] = new int[] { 10102, 0x8000, 10103, 0x8000, 10105, 0x8000, 10107, 0x8000, 10110, 0x8000, 10200, 0x8000};
            GameObject Title = ObjectUtil.Find(CGame.Instance.gameObject, "Title");
            Title.SetActive(false);

            GameObject BonusTitle = ObjectUtil.Find(CGame.Instance.gameObject, "BonusTitle");
            BonusTitle.SetActive(false);

            GameObject bonusStart = ObjectUtil.Find(CGame.Instance.gameObject, "BonusStart");
            bonusStart.SetActive(false);

            intro.SetActive(false);

            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM") == true)
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
            }

            SoundPlayer.Instance.SoundPlayByName("TOTAL_POPUP");

            //  EndFreespin
            if(PlayerPrefs.HasKey("FreespinIndex"))	{
                PlayerPrefs.DeleteKey("FreespinIndex");
            }

            if (CSlot.Instance.FreeSpinTotalWins > 0)
            {
                totalwin.SetActive(true);
                fail.SetActive(false);

                string Format = "#,##0";
                ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(Format);
            }
            else
            {
                fail.SetActive(true);
                totalwin.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the button and prompt, removes the button's listeners and shows the bomb. It then
        /// swaps reel 4 to the strip the extra spin draws from, and the shake starts one second
        /// later.
        /// </summary>
        void spinClick()
        {
            TurnOffSymbolWinAni();

            ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Animator>().enabled = false;
            ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Image>().enabled = false;
            ObjectUtil.Find(intro, "BT_Spin").gameObject.GetComponent<Button>().enabled = false;
            ObjectUtil.Find(intro, "BT_Ani").gameObject.SetActive(false);
            ObjectUtil.Find(intro, "Text").gameObject.GetComponent<Image>().enabled = false;

            btnSpin.onClick.RemoveAllListeners();
            bBombStarted = true;
            bomb.SetActive(true);

            SoundPlayer.Instance.SoundPlayByName("BONUS_SPIN_BUTTON");
            SoundPlayer.Instance.SoundPlayByName("Click");

            // onExtraReelSpin searches this strip for the value to land on, so the strip must be
            // in place before that call.
            CSlot.Instance.ConstReel[4] = new int[]{ 106, 0x8000, 108, 0x8000, 1010, 0x8000, 1012, 0x8000};

            SoundPlayer.Instance.SoundPlayByName("BONUS_BOMB");
            Invoke("earthquakeEffect", 1.0f);
        }

        void earthquakeEffect()
        {
            GameObject bonusStart = ObjectUtil.Find(CGame.Instance.gameObject, "BonusStart");
            bonusStart.SetActive(false);   

            Sequence sq = DOTween.Sequence();
            GameObject bg = ObjectUtil.Find(intro, "BG");
            // bgMoveYLoopCnt - 1 pairs here plus the final pair below give bgMoveYLoopCnt shakes.
            // With the defaults that is 5 pairs of 0.07 + 0.07 s, about 0.7 s. With a count of 1
            // or less, only the final pair runs.
            for(int i = 0; i < bgMoveYLoopCnt - 1; i++)
            {
                // The int overload of Random.Range excludes the maximum, so with -20 and 20 the
                // offset falls between -20 and 19.
                sq.Append(bg.transform.DOLocalMoveY(UnityEngine.Random.Range(bgMoveYMin, bgMoveYMax), bgMoveYUpTime).SetEase(Ease.OutSine));
                sq.Append(bg.transform.DOLocalMoveY(0, bgMoveYDownTime).SetEase(Ease.OutSine));
            }
            sq.Append(bg.transform.DOLocalMoveY(UnityEngine.Random.Range(bgMoveYMin, bgMoveYMax), bgMoveYUpTime).SetEase(Ease.OutSine));
            // Only the last tween carries the callback, so the extra reel starts after the whole
            // shake has finished.
            sq.Append(bg.transform.DOLocalMoveY(0, bgMoveYDownTime).SetEase(Ease.OutSine).OnComplete(onExtraReelSpin));            
            sq.Play();
        }

        /// <summary>
        /// Starts reel 4, works out which strip entry it must land on and applies that result at
        /// once. The reel itself stops 2.5 seconds later in onExtraReelStop.
        /// </summary>
        void onExtraReelSpin()
        {
            bomb.SetActive(false);
            SoundPlayer.Instance.SoundPlayByName("BONUS_REEL_ACC");

            CSlot.Instance.Reels[4].Spin();

            int nFreespin = 0;

            // The target is the free-spin count from the spin data, minus GBSlot.PreFreeSpin3 when
            // that value is positive.
            int temp = CGameManager.Instance.CurrentSpinData.freespin;
            if(GBSlot.PreFreeSpin3 > 0)
            {
                temp -= GBSlot.PreFreeSpin3;
            }

            nGotFreeSpin = 0;

           // Each entry is compared with "10" followed by the target, so a target of 8 gives 108.
           // The loop does not break, so the last match wins; with no match, nFreespin stays 0.
           for(int k = 0; k < CSlot.Instance.ConstReel[4].Length; k++)
           {
               if(CSlot.Instance.ConstReel[4][k] == int.Parse("10" + temp.ToString()))
               {
                    nFreespin = k;
               }
           }
            int[] selectedValues = new int[CSlot.Instance.RowCount];
            for (int j = 0; j < CSlot.Instance.RowCount; ++j)
            {
                // Takes a window of RowCount entries starting two before the match and wrapping
                // around the strip. With the 8-entry strip and a match at 0, j = 0, 1, 2 read
                // indexes 6, 7 and 0, so the match sits at index 2.
                selectedValues[j] = CSlot.Instance.ConstReel[4][(nFreespin + j + CSlot.Instance.ConstReel[4].Length - 2) % CSlot.Instance.ConstReel[4].Length];
            }

            // With five rows, for instance, reversing leaves the match at index 2, which the
            // checks below and showExtraSymbolAni read.
            System.Array.Reverse(selectedValues);


            CSlot.Instance.Reels[4].ApplyResult(selectedValues);

            // Maps the landed value to the spins won: 106 → 6, 108 → 8, 1010 → 10, 1012 → 12. Any
            // other value leaves 0.
            if(selectedValues[2] == 106)
            {
                nGotFreeSpin = 6;
            }
            else if(selectedValues[2] == 108)
            {
                nGotFreeSpin = 8;
            }
            else if(selectedValues[2] == 1010)
            {
                nGotFreeSpin = 10;
            }
            else if(selectedValues[2] == 1012)
            {
                nGotFreeSpin = 12;
            }

            Invoke("onExtraReelStop", 2.5f);   
        }
        void StopExtraReelSound()
        {
            SoundPlayer.Instance.SoundStopByName("BONUS_REEL_ACC");
        }
        /// <summary>
        /// Stops the reel, plays the stop sound, and stops the spin sound 0.2 s later, then starts
        /// the symbol highlight.
        /// </summary>
        void onExtraReelStop()
        {
            CSlot.Instance.Reels[4].Stop();

            Invoke("StopExtraReelSound", 0.2f);
            SoundPlayer.Instance.SoundPlayByName("BONUS_EXTRA_REEL_STOP", 0.3f);
            
            StartCoroutine(showExtraSymbolAni());
        }
        IEnumerator showExtraSymbolAni()
        {
            yield return new WaitForSeconds(0.6f);
            extraReelEff.SetActive(true);

            // Only a value from 106 to 1012 at index 2 gets its Win child shown in place of the
            // sprite; TurnOffSymbolWinAni reverses this.
            if(CSlot.Instance.Reels[4].FinalValues[2] >= 106 && CSlot.Instance.Reels[4].FinalValues[2] <= 1012)
            {
                if(ObjectUtil.Find(CSlot.Instance.Reels[4].Symbols[2], "Win"))
                {
                    CSlot.Instance.Reels[4].Symbols[2].GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(CSlot.Instance.Reels[4].Symbols[2], "Win").SetActive(true);
                }
            }

            Invoke("showBounsTop", 2.3f);
        }

        /// <summary>
        /// Swaps the extra-reel effect for the free-spin banner and closes the intro; hideSpinStart
        /// runs two seconds later.
        /// </summary>
        void showBounsTop()
        {
            extraReelEff.SetActive(false);
            spinStart.SetActive(true);

            SoundPlayer.Instance.SoundPlayByName("FREEGAME_POPUP");

            if(!bFirstFreeSpin)
            {
                SelFreeSpin(nGotFreeSpin);
            }
            else
            {
                SelFreeSpin(CGameManager.Instance.CurrentSpinData.freespin);
            }

            bomb.SetActive(false);
            intro.SetActive(false);
            
            Invoke("hideSpinStart", 2);
        }

        /// <summary>
        /// All four banners are hidden first, so a count other than 6, 8, 10 or 12 shows none of
        /// them.
        /// </summary>
        void SelFreeSpin(int freespin)
        {
            ObjectUtil.Find(spinStart, "Free12").SetActive(false);
            ObjectUtil.Find(spinStart, "Free10").SetActive(false);
            ObjectUtil.Find(spinStart, "Free8").SetActive(false);
            ObjectUtil.Find(spinStart, "Free6").SetActive(false);

            if(freespin == 12)
            {
                ObjectUtil.Find(spinStart, "Free12").SetActive(true);
            }
            else if(freespin == 10)
            {
                ObjectUtil.Find(spinStart, "Free10").SetActive(true);
            }
            else if(freespin == 8)
            {
                ObjectUtil.Find(spinStart, "Free8").SetActive(true);
            }
            else if(freespin == 6)
            {
                ObjectUtil.Find(spinStart, "Free6").SetActive(true);
            }
        }

        /// <summary>
        /// Ends the intro chain: Hide starts the free spins, and reel 4 gets its strip back.
        /// </summary>
        void hideSpinStart()
        {
            spinStart.SetActive(false);
            Hide();

            // +@ 심볼로 원복
            CSlot.Instance.ConstReel[4] = new int[] { 101, 0x8000, 102, 0x8000, 10102, 0x8000, 10103, 0x8000, 10105, 0x8000, 10107, 0x8000, 10110, 0x8000};
        }

        /// <summary>
        /// Records the chosen option and closes the popup 1.5 seconds later. The music starts only
        /// if it is not already playing.
        /// </summary>
        public void ClickFreeGame(int val)
        {
            SoundPlayer.Instance.SoundPlayByName("FreeGame_Select");
            choice = val;
            Invoke("Hide", 1.5f);

            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM") == false)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
            }
        }

        /// <summary>
        /// Hides every panel and tells CGame which type closed. It then either starts the free
        /// spins (types 8 and 9) or clears the debug string and hides BonusStart.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);

            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            
            CGame.Instance.OnEffectHide(Type);

            if(Type == 8 || Type == 9)
            {
                // For type 9, the info text becomes freeindx/freespin from the spin data, such as
                // "3/10". Type 8 leaves the text as it was.
                if(Type == 9)
                {
                    // 점수 보여주기
                    CBottomUI.Instance.InfoText.text = CGameManager.Instance.CurrentSpinData.freeindx + "/" + CGameManager.Instance.CurrentSpinData.freespin;
                };

                CSlot.Instance.StartFreeSpin();
            }
            else
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;

                GameObject bonusStart = ObjectUtil.Find(CGame.Instance.gameObject, "BonusStart");
                bonusStart.SetActive(false);
            }
        }

        /// <summary>
        /// For type 8, first plays the scatter sound and pay line, then opens the popup three
        /// seconds later; other types open at once.
        /// </summary>
        public static void Show(int type)
        {
            if(type == 8)
            {
                CSlot.Instance.ScatterAlertSound();
                CSlot.Instance.ShowScatterPayLine();
                
                DOVirtual.DelayedCall(3f, () => { //8-scatter, 9-f/s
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
