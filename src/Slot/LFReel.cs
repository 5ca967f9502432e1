/*
 * Adapts reel symbol handling for this slot: shifting symbols one slot during a spin, drawing two
 * symbol codes above the rest, and swapping in result symbols. ChangeReel(false) parks the current
 * symbol objects and builds the final-result symbols. A later ChangeReel(true) puts the parked
 * objects back with the final values.
 */
using Candlelight.UI;
using UnityEngine;
namespace SytaTo.Slot
{
    using Candlelight.UI;

    using UnityEngine;
    public class LFReel : CReel
    {
        /// <summary>
        /// Slots 0 to RowCount-1 take the sprite and sorting order of the next slot, and the last
        /// slot gets the new symbol. With RowCount 3, slots 0 to 2 copy 1 to 3 and slot 3 receives
        /// addedValue. Every slot snaps back to its SymbolPos.
        /// </summary>
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < game.RowCount + 1; i++)
            {
                if (i == game.RowCount)
                {
                    this.SetSymbol(i, addedValue, force);
                    changeZindex(i, addedValue, Symbols[i]);

                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                    Symbols[i].GetComponent<SpriteRenderer>().sortingOrder = Symbols[i + 1].GetComponent<SpriteRenderer>().sortingOrder;
                }
                Symbols[i].transform.localPosition = SymbolPos[i];

            }
        }

        /// <summary>
        /// Codes 4096 and 8192 get sorting order 30 and all others 26, so those two draw over their
        /// neighbours.
        /// </summary>
        private void changeZindex(int y, int value,GameObject game) {
            int zindex = 26;

            if (value == 4096 || value == 8192) {
                zindex = 30;
            }

            game.GetComponent<SpriteRenderer> ().sortingOrder = zindex;
        }

        public override void ChangeReel(bool start)
        {
            if (start)
            {
                // A slot with a parked object returns the current symbol to the pool, reactivates
                // the parked one with its final value and clears the park. Empty slots take their
                // realtime value if one exists.
                for (int i = 0; i < this.TmpSymbols.Length; i++)
                {
                    if (this.TmpSymbols[i] == null)
                    {
                        if (this.RealtimeValues.Length > i)
                            this.SetSymbol(i, this.RealtimeValues[i], false);
                    }
                    else
                    {
                        CObjectPool.Unspawn(this.Symbols[i]);     //아래쪽에 풀링한 게임오브젝트 이미지가 남아있어서 삭제해줌

                        this.Symbols[i] = this.TmpSymbols[i];
                        this.Symbols[i].SetActive(true);

                        this.SetSymbol(i, this.FinalValues[i], false);
                        this.TmpSymbols[i] = null;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.FinalValues.Length; i++)
                {
                    this.TmpSymbols[i] = this.Symbols[i];
                    this.TmpSymbols[i].SetActive(false);

                    this.Symbols[i] = null;
                    this.ChangeSymbol(i, this.FinalValues[i], false);
                }

                if (this.Symbols.Length == this.FinalValues.Length + 1)
                {
                    // game.symbols 배열은 WILD 심볼 포함 16개인데 현재 RealtimeValues 배열은 결과 값만인 15개 심볼이므로 마지막에 WILD 심볼 추가 해줌
                    this.Symbols[this.FinalValues.Length].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(this.RealtimeValues[this.RealtimeValues.Length - 1]).prfab);
                }

            }
        }
    }

}
