/*
 * Overrides the reel's downward shift so each slot takes the sprite and sorting order of the next
 * higher index, and slot RowCount takes the new symbol.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class TCReel : CReel
    {
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Runs upward from 0 so slot y + 1 is read before it is overwritten. Example: with
            // RowCount 3, slots 0-2 copy slots 1-3 and slot 3 gets addedValue.
            for (int y = 0; y < game.RowCount + 1; y++)
            {
                if (y == game.RowCount)
                {
                    SetSymbol(y, addedValue, force);
                    changeZindex(y, addedValue, Symbols[y]);
                }
                else
                {
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = Symbols[y + 1].GetComponent<SpriteRenderer>().sprite;
                    Symbols[y].GetComponent<SpriteRenderer>().sortingOrder = Symbols[y + 1].GetComponent<SpriteRenderer>().sortingOrder;
                }

                Symbols[y].transform.localPosition = SymbolPos[y];
            }
        }

        /// <summary>
        /// Symbol 512 draws at sorting order 30 and all others at 26, so it sits above them.
        /// </summary>
        void changeZindex(int y, int value, GameObject game)
        {
            int index = 26;
            if(value == 512)
            {
                index = 30;
            }
            game.GetComponent<SpriteRenderer>().sortingOrder = index;
        }
    }
}
