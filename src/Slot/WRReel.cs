/*
 * Customises symbol shifting, the stop bounce and the spin start for this slot's reels. Spin picks
 * each reel's minimum rotate distance and fills the extra row from the reel strip. SymbolShiftDown
 * moves sprites along by one row and guards that extra row. ReelBounceDN plays stop sounds based
 * on symbols 6, 7 and 8 of the current spin, stops the background move animation and runs the
 * bounce that ends in DNBounceComplete.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class WRReel : CReel
    {
        
        public WRReel() : base()
        {
        }

        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < game.RowCount + 1; i++)
            {
                // Rows 0 to RowCount-1 take the sprite of the next row, and only the extra row at
                // index RowCount is set from a value.
                if (i == game.RowCount)
                {
                    //WR 특수규칙 (complete 전 symbolUI가 리셋돠는 거 방지)
                    if (!force)
                    {
                        // Without force, the extra row gets addedValue only if it already holds
                        // 0x8000. Otherwise it is set to 0x8000.
                        if (RealtimeValues[i] == 0x8000)
                        {
                            SetSymbol(i, addedValue, force);
                        }
                        else {
                            SetSymbol(i, 0x8000, force);
                        }
                    }
                    else {
                        SetSymbol(i, addedValue, force);
                    }
                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }
                // Every row, including the extra one, snaps back to its rest position after the
                // shift.
                Symbols[i].transform.localPosition = SymbolPos[i];
            }
        }

        public override void ReelBounceDN()
        {
            SoundPlayer.Instance.SoundPlayByName("ReelStop", 0);

            SpinData sp = CGameManager.Instance.CurrentSpinData;

            if (ID == 0) //왼쪽 릴
            {
                if (sp.syms[6] == 0x80 || sp.syms[6] == 0x100) //WR 2x
                {
                    SoundPlayer.Instance.SoundPlayByName("Wild2X", 0);
                }
            }
            if (ID == 1)//중간 릴
            {
                //WR 0x
                if (sp.syms[7] == 0x40 && (CSlot.Instance as WRSlot).isRespin == false)
                {
                    SoundPlayer.Instance.SoundPlayByName("Wild0", 0);
                }
            }
			if (ID == 2) {//오른쪽 릴
				if (sp.syms[8] == 0x80 || sp.syms[8] == 0x100) //WR 2x
				{
					// The right reel plays this sound only when it was given the predicted rotate
					// distance.
					if (MinimumRotateDistance == (int)game.MinimumRotateDistancePredict) {
						SoundPlayer.Instance.SoundPlayByName("Wild2X", 0);
					}
				}
			}
            // The move animation stops on the default frame's background if that frame is active,
            // otherwise on the free-spin frame's background.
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
            // The update coroutine stops before the 0.3 s out-bounce to -UpBounceY, which calls
            // DNBounceComplete when it finishes.
            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            tr.DOLocalMoveY(UpBounceY * -1f, 0.3f, false).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
        }

        public override void Spin()
        {
            ChangeReel(true);
            BreakY = 0;
            Speed = 0;
            // Reel 0 never gets extra rotation. Other reels have a 50% chance of none and
            // otherwise draw from MinimumRotateDistance to MinimumRotateDistance + 4, since
            // integer Range excludes its upper bound; a base of 10 gives 10 to 14.
            if (ID == 0)
            {
                MinimumRotateDistance = 0;
            }
            else
            {

                int randomSpeed = UnityEngine.Random.Range(0, 2);
                if (randomSpeed > 0)
                {
                    MinimumRotateDistance = 0;
                }
                else
                {
                    MinimumRotateDistance = Random.Range((int)game.MinimumRotateDistance, (int)game.MinimumRotateDistance + 5);
                }
            }
            bSlotIndicateFirst = false;
            StopOffset = 0;
            // The reel returns to y = 0 before the extra row is refilled and the up bounce begins.
            Vector3 localPosition = tr.localPosition;
            localPosition.y = 0;
            tr.localPosition = localPosition;
            //WR level symbol
            SetSymbol(game.RowCount, GetReelStripSymbol());
            InSpin = true;
            InStop = false;
            State = REEL_STATE_BOUNCE_UP;
            BounceComplete();

        }
    }
}
