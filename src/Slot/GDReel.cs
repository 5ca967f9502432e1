/*
 * Reel that reuses the base spin motion but alternates blank and strip symbols as new symbols
 * enter. At each spin it realigns its strip position from the symbols currently showing.
 */
using UnityEngine;
using SytaTo.OBTARO.Constant;

namespace SytaTo.Slot {
	public class GDReel : CReel {
    public GDReel()
      : base() {
    }

		/// <summary>
		/// Each lower row takes the sprite of the row above it. Unless force is set, the entry row
		/// at RowCount alternates between NORMAL and addedValue, so blanks sit between symbols.
		/// </summary>
		public override void SymbolShiftDown(int addedValue, bool force = false) {
			for (int y = 0; y <= game.RowCount; ++y) {
				if (y == game.RowCount) {
					//애니메이션이 반복되게 수정
					if (!force) {
						if (RealtimeValues[y] == (int)SpinData.SYMBOL.NORMAL) {//NORNAL
							this.SetSymbol(y, addedValue, force);
						} else {
							this.SetSymbol(y, (int)SpinData.SYMBOL.NORMAL, force);
						}
					} else {
						this.SetSymbol(y, addedValue, force);
					}
				}
				else {
					Symbols[y].GetComponent<SpriteRenderer>().sprite = Symbols[y + 1].GetComponent<SpriteRenderer>().sprite;
				}
				
				Symbols[y].transform.localPosition = SymbolPos[y];
			}
		}

    /// <summary>
    /// Returns the index after the last match of value in this reel's strip, wrapping to 0 at the
    /// end. If value is absent, the result is 1.
    /// </summary>
    public int GetPosReelStripSymbol1(int value) {
      int i = 0;
      int result = 0;
      for (i = 0; i < game.ConstReel[ID].Length; ++i) {
        if (game.ConstReel[ID][i] == value) {
          result = i;
        }
      }

      if (result + 1 == game.ConstReel[ID].Length) {
        result = 0;
      } else {
        result = result + 1;
      }

      return result;
    }

    public override void Spin() {
			ChangeReel(true);
			BreakY = 0;
			Speed = 0;

			if (ID == 0) {
				MinimumRotateDistance = 0;
			} else {
				MinimumRotateDistance = game.MinimumRotateDistance;
			}
			bSlotIndicateFirst = false;

			StopOffset = 0;
			
			Vector3 pos = tr.localPosition;
			pos.y = 0;
			tr.localPosition = pos;

      ReelStripPos = GetPosReelStripSymbol1(RealtimeValues[4]); //스톱 직전의 심볼에 ReelStripPos 맞춘다.(4번째 스핀때 0번째 넣을때도 이 4번째 심볼을 기준으로 ReelStripPos의 위치를 계속 2개씩 늘리니까)

			SetSymbol(game.RowCount, GetReelStripSymbol());

			InSpin = true;
			InStop = false;
			State = REEL_STATE_BOUNCE_UP;
			BounceComplete();
		}
	}
}
