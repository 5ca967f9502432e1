/*
 * Provides the reel behavior for this slot: shifting sprites down one row and feeding new symbols
 * from the normal strip or, during free spins, from the free-spin strip.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace SytaTo.Slot
{
	public class IGReel : CReel
	{  
		public override void SymbolShiftDown( int addedValue, bool force = false )
		{
			for( int i = 0; i < game.RowCount + 1; ++i )
			{
				// Rows only take the sprite from the row below them; only the extra slot at
				// RowCount gets a new symbol value.
				if( i == game.RowCount )
				{
					SetSymbol( i, addedValue, force );
				}
				else
				{
					Symbols[ i ].GetComponent<SpriteRenderer>().sprite = Symbols[ i + 1 ].GetComponent<SpriteRenderer>().sprite;
				}
			}
		}
		public override int GetReelStripSymbol()
		{	  
			SpinData preData, curData;
			preData = CGameManager.Instance.LastSpinData;
			curData = CGameManager.Instance.CurrentSpinData;

			if (preData == null && curData == null)
			{
				return game.ConstReel[ID][ReelStripPos++ % game.ConstReel[ID].Length];
			}else if ((preData == null && curData.isFreeSpin) || (preData != null && !preData.initFreeSpin && preData.isFreeSpin && !preData.isEndFreeSpin))
			{
				return ((IGSlot)(object)game).FreeReel[ID][ReelStripPos++ % ((IGSlot)(object)game).FreeReel[ID].Length];
			}

			return game.ConstReel[ID][ReelStripPos++ % game.ConstReel[ID].Length];
		}
	}
}
