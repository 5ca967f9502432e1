/*
 * Defines the three fixed reel strips and the game's scatter logic. ScatterCheck lengthens later
 * reels once two scatters are counted. CheckWin books the spin's pay and raises EffectCount flags,
 * then resets EffectActive to start the sequence that CWGame.SlotEffectHide moves forward.
 * ShowScatterPayLine turns on the scatter animation for the symbols in each scatter pay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SytaTo.Networking;
using SytaTo.PayTable;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class CWSlot : CSlot
    {
        // Effect slots: CWFreespin shows 7 (intro), 8 (more spins) and 3 (total win)
        public enum E_EFFECT { ENDFREEGAME = 3, MEGAWIN = 5, BEGINFRESPIN = 7, RETNRIGGERING = 8 }
        public enum REEL_ID { FIRST, SECOND, THIRD }
        /// <summary>
        /// Filler value placed between symbols on the strips; CWReel alternates it with the symbols
        /// it feeds.
        /// </summary>
        public const int CW_BLANK = 32768;

        /// <summary>
        /// Set by ScatterCheck when a reel was given the predicted rotation distance; CWGame shows
        /// its acceleration marker from it.
        /// </summary>
        public bool isAccel = false;

        public override void setReelStrip()
        {
            ConstReel = new List<int[]>();
            // Each strip holds 22 entries, mostly a symbol and a blank in turn; reel 1 also has
            // runs of three symbols without blanks.
            ConstReel.Add(new int[] { 520, CW_BLANK, 16, CW_BLANK, 2, CW_BLANK, 16, CW_BLANK, 1, CW_BLANK, // 0~9
                                      16, CW_BLANK, 520, CW_BLANK, 16, CW_BLANK, 2, CW_BLANK, 32, CW_BLANK, // 10~19
                                      4, CW_BLANK }); // 20, 21
            ConstReel.Add(new int[] { 1, CW_BLANK, 4, CW_BLANK, 514, CW_BLANK, 1, CW_BLANK, 8, CW_BLANK, // 0~9
                                      1, CW_BLANK, 256, 128, 64, CW_BLANK, 16, CW_BLANK, 128, 64, // 10~19
                                      32, CW_BLANK }); // 20, 21
            ConstReel.Add(new int[] { 528, CW_BLANK, 16, CW_BLANK, 8, CW_BLANK, 32, CW_BLANK, 1, CW_BLANK, // 0~9
                                      4, CW_BLANK, 2, CW_BLANK, 8, CW_BLANK, 4, CW_BLANK, 2, CW_BLANK, // 10~19
                                      4, CW_BLANK }); // 20, 21
        }

        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
            }
        }

        public override void StartFreeSpin()
        {
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
        }

        public override void ShowScatterPayLine()
        {
            // LineEffectEnd runs after 1.5 seconds regardless of time scale, whether or not any
            // scatter pay exists.
            DOVirtual.DelayedCall(1.5f, LineEffectEnd, true);
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
            {
                PayData info = m_gm.CurrentSpinData.pays[i];
                string posString = Convert.ToString(info.pos, 2);
                // Negative line numbers mark scatter pays; their pos bit mask is passed on as a
                // binary string.
                if (info.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playScatterSymbolAni(posString);
                }
            }
        }

        public void playScatterSymbolAni(string index)
        {
            int arrayNum = 0;
            int filedHeightNum = 0;
            int filedWidthNum = 0;
            // Reads the string from left to right. A '1' at position j is bit Length - (j + 1);
            // its reel is bit % Reels.Count, and its row is the mirrored value of bit /
            // Reels.Count, |bit / Reels.Count - (RowCount - 1)|. For example, with three reels and
            // RowCount 3, pos 32 gives "100000", bit 5, reel 2, row 1.
            for (int j = 0; j < index.Length; ++j)
            {
                if (index.Substring(j, 1) == "1")
                {
                    arrayNum = index.Length - (j + 1);
                    filedWidthNum = arrayNum % Reels.Count;
                    filedHeightNum = Mathf.Abs(arrayNum / Reels.Count - (RowCount - 1));
                    // Only symbols that have a Scatter child are switched: the base sprite is
                    // hidden and the child shown; stopSymbolAni reverses this.
                    if (ObjectUtil.Find(Reels[filedWidthNum].Symbols[filedHeightNum], "Scatter", true))
                    {
                        Reels[filedWidthNum].Symbols[filedHeightNum].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[filedWidthNum].Symbols[filedHeightNum], "Scatter", true).SetActive(true);
                    }
                }
            }
        }

        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Scatter", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Scatter", true).SetActive(false);
                }
            }
        }

        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0.0f;

            ReelEffectActive(false);

            SpinData spd = m_gm.CurrentSpinData;

            // The whole pay is added to Balance and GameWin at once. During free spins it also
            // adds to the free-spin total, and the info text shows index/total, such as 3/10.
            Balance += spd.totalPay;
            GameWin += spd.totalPay;

            if (spd.isFreeSpin)
            {
                FreeSpinTotalWins += spd.totalPay;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = spd.freeindx + "/" + spd.freespin;
            }

            // Each flag marks one effect for the sequence; index 0 is set for any pay above 0.001.
            if ((float)spd.totalPay > 0.001f)
                EffectCount[0] = 1;
            if (spd.initFreeSpin)
                EffectCount[(int)E_EFFECT.BEGINFRESPIN] = 1;
            if (spd.isReinitFreeSpin)
                EffectCount[(int)E_EFFECT.RETNRIGGERING] = 1;
            if (spd.isEndFreeSpin)
                EffectCount[(int)E_EFFECT.ENDFREEGAME] = 1;

            // Setting EffectActive to 0 starts the effect sequence that SlotEffectHide moves
            // forward.
            InResult = true;
            EffectActive = 0;
        }

        private bool IsScatter(int sym)
        {
            return sym == 514 || sym == 520 || sym == 528;
        }

        public override void ScatterCheck()
        {
            SpinData spd = CGameManager.Instance.CurrentSpinData;

            int number = 0;
            bool active = false;
            isAccel = false;

            // Each reel is checked only against scatters from earlier reels. Once two have been
            // counted, that reel and every later one get MinimumRotateDistancePredict, and the
            // first of them is marked to indicate and sets isAccel. With scatters on reels 0 and
            // 1, reel 2 is lengthened.
            for (int i = 0; i < Reels.Count; ++i)
            {
                if (number >= 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    if(!active)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        active = true;
                        isAccel = true;
                    }
                }
                for (int j = 0; j < RowCount; ++j)
                {
                    // Rows 0 and 4 are ignored, the same rows CWGame.OnReelStop skips; syms is
                    // indexed as row * Reels.Count + reel.
                    if (j == 0 || j == 4)
                        continue;

                    int sym = spd.syms[Reels.Count * j + i];
                    if (IsScatter(sym))
                    {
                        number++;
                    }
                }
            }
        }
    }
}
