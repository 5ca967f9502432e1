/*
 * Reel for this slot that feeds the spinning strip with random symbols in runs and stashes its
 * symbol objects while the final result is placed. It also spawns extra pooled symbol objects on a
 * separate parent (tr2) for free-game and win-box overlays. GetReelStripSymbol draws from WJSlot's
 * symbol lists, and Spin resets the run counters. Near the stop, the reel switches to
 * WJSlot.endSymbols so the strip leads into the result.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class WJReel : CReel
    {
        /// <summary>
        /// Overlay objects indexed by row; addWinBoxSymbols fills a row only when it is empty, and
        /// initAddSymbols returns all of them to the pool.
        /// </summary>
        public GameObject[] AddSymbos;
        public Transform tr2;
        /// <summary>
        /// randomSym is the symbol being repeated, randomIndex is how many more times to return it,
        /// and symCnt is how many symbols this spin has drawn.
        /// </summary>
        int randomSym = 0;
        int randomIndex = 0;
        private int symCnt;

        private SpinData sd;

        /// <summary>
        /// Moves sprites, not objects, down one slot across rows 0 to RowCount-1, then places
        /// addedValue in the extra slot at index RowCount.
        /// </summary>
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < game.RowCount + 1; i++)
            {
                if (i == game.RowCount)
                {
                    SetSymbol(i, addedValue, force);
                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }
            }
        }

        /// <summary>
        /// With start false, each current object is hidden and kept in TmpSymbols while a new one
        /// is made for the final value. A final value whose quotient by 1000 is 2, such as 2051,
        /// first shows 2051 - 2048 = 3 on the old object. With start true, the new objects go back
        /// to the pool and the kept ones return, skipping empty entries.
        /// </summary>
        public override void ChangeReel(bool start)
        {
            if (start)
            {
                for (var i = 0; i < TmpSymbols.Length; i++)
                {
                    if (TmpSymbols[i] == null) continue;
                    CObjectPool.Unspawn(Symbols[i]);
                    Symbols[i] = TmpSymbols[i];
                    Symbols[i].SetActive(true);
                    TmpSymbols[i] = null;
                }
            }
            else
            {
                for (var i = 0; i < FinalValues.Length; i++)
                {
                    if (FinalValues[i] / 1000 == 2)
                    {
                        SetSymbol(i, FinalValues[i] - 2048, false);
                    }
                    TmpSymbols[i] = Symbols[i];
                    TmpSymbols[i].SetActive(false);
                    Symbols[i] = null;
                    ChangeSymbol(i, FinalValues[i], false);
                }
            }
        }

        /// <summary>
        /// Takes tr2 from the first overlay's parent when one exists, then stops each overlay's
        /// animations and returns it to the pool, leaving every row empty.
        /// </summary>
        public void initAddSymbols()
        {
            if (AddSymbos[0])
            {
                tr2 = AddSymbos[0].transform.parent;
            }

            for (var i = 0; i < AddSymbos.Length; i++)
            {
                if (AddSymbos[i] == null)
                {
                    continue;
                } 
                (game as WJSlot).stopSymbolAllAni(AddSymbos[i]);
                CObjectPool.Unspawn(AddSymbos[i]);
                AddSymbos[i] = null;
            }
        }

        /// <summary>
        /// Spawns the symbol for value under tr2 at row y, replacing the row entry without checking
        /// it, and shows its Rain child. With skip, the rain animation starts at normalized time 1,
        /// its end state; 8192 uses BonusRain and other values use WildRain.
        /// </summary>
        public void addFreeGameSymbols(int y, int value, bool skip)
        {
            var addedObj = CObjectPool.Spawn(game.GetSymbolByCode(value).prfab, tr2, SymbolPos[y]);
            AddSymbos[y] = addedObj;
            AddSymbos[y].SetActive(true);
            ObjectUtil.Find(AddSymbos[y], "Rain", true).SetActive(true);
            if (skip)
            {
                if (value == 8192)
                {
                    ObjectUtil.Find(AddSymbos[y], "Rain", true).GetComponent<Animator>().Play("BonusRain", 0, 1.0f);
                }
                else
                {
                    ObjectUtil.Find(AddSymbos[y], "Rain", true).GetComponent<Animator>().Play("WildRain", 0, 1.0f);
                }
            }
        }

        /// <summary>
        /// Overlay at 2.2 scale; an occupied row is left as it is.
        /// </summary>
        public void addWinBoxSymbols(int y, int value)
        {
            if (AddSymbos[y] != null)
                return;

            var addedObj = CObjectPool.Spawn(game.GetSymbolByCode(value).prfab, tr2, SymbolPos[y]);
            addedObj.transform.localScale = new Vector3(2.2f, 2.2f, 1);
            AddSymbos[y] = addedObj;
            AddSymbos[y].SetActive(true);
        }

        /// <summary>
        /// When sd.isFreeSpin is set and sd.initFreeSpin is not, the stop sound is numbered from 1,
        /// so reel 0 plays FreeReeStop1. The reel background animator of whichever frame is visible
        /// is then told to stop moving.
        /// </summary>
        public override void ReelBounceDN()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int ReelIndex = 0;
            if (!sd.initFreeSpin && sd.isFreeSpin)
            {
                ReelIndex = ID + 1;
                SoundPlayer.Instance.SoundPlayByName("FreeReeStop"+ ReelIndex, 0f, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelStop", 0f, false);
            }
            if (game.DefaultFrame && game.DefaultFrame.activeSelf)
            {
                if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG[ID])
                {
                    game.DefaultReelBG[ID].SetBool("IsMove", false);
                }
            }
            else
            {
                if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG[ID])
                {
                    game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false);
                }
            }
            // Stops the scrolling coroutine and dips the reel 0.6 of the upward bounce below rest,
            // ending in DNBounceComplete.
            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            tr.DOLocalMoveY(UpBounceY * -0.6f, 0.1f).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
        }

        /// <summary>
        /// Returns randomSym repeatedly until randomIndex runs out, then draws a new symbol and run
        /// length. In free spins, reel 0 also calls changeFreeSym whenever symCnt is a multiple of
        /// 15, including the first draw after Spin, when it is 0.
        /// </summary>
        public override int GetReelStripSymbol()
        {
            int result = 0;
            if ((SingletonMonoBehaviour<CSlot>.Instance as WJSlot).isFreeSpin)
            {
                if (randomIndex == 0)
                {
                    getRandomSym1();
                }

                if (ID == 0)
                {
                    if (symCnt % 15 == 0)
                    {
                        (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).changeFreeSym();
                    }
                }
            }
            else
            {
                if (randomIndex == 0)
                {
                    getRandomSym();
                }
            }
            symCnt++;
            result = randomSym;
            randomIndex--;

            return result;
        }

        /// <summary>
        /// pIndex is 2 with a chance of 1 in 8, giving a run of 8 to 13 because the integer Range
        /// excludes its upper bound; otherwise only a single symbol is drawn. Once the reel is
        /// stopping and its MinimumRotateDistance is below the game's, a nonnegative endSymbols
        /// entry replaces the drawn symbol.
        /// </summary>
        private void getRandomSym1()
        {
            int pIndex = UnityEngine.Random.Range(0, 8);
            int symIndex = UnityEngine.Random.Range(0, (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).freesym.Length);

            randomSym = (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).freesym[symIndex];

            if (pIndex == 2)
            {
                randomIndex = UnityEngine.Random.Range(8, 14);
            }
            else
            {
                randomIndex = 1;
            }

            if (InStop && MinimumRotateDistance < game.MinimumRotateDistance && (game as WJSlot).endSymbols[ID] > -1)
            {
                randomSym = (game as WJSlot).endSymbols[ID];
            } 
        }

        private void getRandomSym()
        {
            int pIndex = UnityEngine.Random.Range(0, 8) ;
            // This range leaves out the last entry of sym; only single draws on reels 1 to 3
            // redraw over the full list.
            int symIndex = UnityEngine.Random.Range(0, (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).sym.Length-1);
            if (pIndex == 2)
            {
                randomSym = (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).sym[symIndex];
                // Runs in the base game are 5 to 7 long.
                randomIndex = UnityEngine.Random.Range(5, 8);
            }
            else
            {
                randomIndex = 1;
                if (ID == 1 || ID == 2 || ID == 3)
                {
                    symIndex = UnityEngine.Random.Range(0, (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).sym.Length);
                }
                randomSym = (SingletonMonoBehaviour<CSlot>.Instance as WJSlot).sym[symIndex];

                // After 15 draws, reels 0 and 4 use code 2048 instead, with a chance of 1 in 6.
                if (symCnt > 15)
                {
                    int roll = UnityEngine.Random.Range(0, 6);
                    if (roll == 0)
                    {
                        if (ID == 0 || ID == 4)
                        {
                            randomSym = 2048;
                        }
                    }
                }
            }
                    
            // Same stop override as in getRandomSym1.
            if (InStop && MinimumRotateDistance < game.MinimumRotateDistance && (game as WJSlot).endSymbols[ID] > -1)
            {
                randomSym = (game as WJSlot).endSymbols[ID];
            } 
        }

        /// <summary>
        /// Keeps the last spin data and resets the run and draw counters after the base spin
        /// starts, so each spin begins a fresh run.
        /// </summary>
        public override void Spin()
        {
            sd = CGameManager.Instance.LastSpinData;
            base.Spin();
            randomIndex = 0;
            randomSym = 0;
            symCnt = 0;
        }

        /// <summary>
        /// Returns the strip index after the last occurrence of value, wrapping to 0. For strip [3,
        /// 5, 3] and value 3, the match is at 2, the end, so it returns 0. On strips longer than
        /// one, a value not on the strip leaves lastMatch at 0 and returns 1.
        /// </summary>
        public int GetPosReelStripSymbol1(int value)
        {
            int lastMatch = 0;
            int next = 0;
            for (int i = 0; i < game.ConstReel[ID].Length; i++)
            {
                if (game.ConstReel[ID][i] == value)
                {
                    lastMatch = i;
                }
            }
            if (lastMatch + 1 == game.ConstReel[ID].Length)
            {
                next = 0;
            }
            else
            {
                next = lastMatch + 1;
            }
            return next;
        }
    }
}
