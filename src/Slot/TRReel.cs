/*
 * Sets and scrolls a reel's symbol sprites, choosing blurred art while the reel spins and falling
 * back to a default symbol when a sprite lookup fails.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class TRReel : CReel
    {
        public override void SetSymbol(int y, int Value, bool lastSym = false)
        {
            RealtimeValues[y] = Value;
            
            try
            {
                // Blurred sprites are used only while isBlurReel is set and lastSym is false; a
                // blurred wild gets its own sorting order.
                if (game.isBlurReel && !lastSym)
                {
                    if(Value == (int)Symbol_Index.WILD)
                    {
                        Symbols[y].GetComponent<SpriteRenderer>().sortingOrder = (int)SortOrder.BLURED_WILD;
                    }
                    else
                    {
                        Symbols[y].GetComponent<SpriteRenderer>().sortingOrder = (int)SortOrder.BLURED;
                    }
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetBlurSymbolByCode(Value).prfab);
                }
                else
                {                    
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
                }
            }
            catch
            {
                // Any failure during lookup shows the symbol with code 1, while RealtimeValues
                // still keeps the requested value.
                Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(1).prfab);
            }


        }

        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Each slot takes the sprite and sorting order of the slot above it. Slot RowCount
            // gets the new value, drawn unblurred when force is true, so Symbols needs RowCount +
            // 1 entries.
            for (int y = 0; y < game.RowCount + 1; y++)
            {
                if (y == game.RowCount)
                {
                    SetSymbol(y, addedValue, force);
                }
                else
                {
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = Symbols[y + 1].GetComponent<SpriteRenderer>().sprite;
                    Symbols[y].GetComponent<SpriteRenderer>().sortingOrder = Symbols[y + 1].GetComponent<SpriteRenderer>().sortingOrder;
                }
                // Positions are reset so each shifted sprite sits in its own slot.
                Symbols[y].transform.localPosition = SymbolPos[y];
            }

        }
    }

}
