using UnityEngine;
using System.Collections;

namespace SytaTo.Slot
{
	/// <summary>
	/// Game side of FW: routes the slot's effects to FWFreespin (the free-spin picker, the added
	/// spins and the total win) and to CEffect, and sends the pick back with a 'choice' request.
	/// </summary>
	public class FWGame : CGame
	{
		public override void OnEffectShow(int value)
		{
			Debug.Log("OnEffectShow:" + value);
			if (value == (int)FWSlot.EffectType.BigWin || value == (int)FWSlot.EffectType.FreeSpinBigwin)
			{
				CEffect.Show(value);
			}
			else if (value == (int)FWSlot.EffectType.FreeSpinInit || value == (int)FWSlot.EffectType.MoreFree
				|| value == (int)FWSlot.EffectType.FreeSpinEnd)
			{
				FWFreespin.Show(value);
			}
			else if (value == (int)FWSlot.EffectType.LevelUp)
			{
				SlotPopup.Show(5);
			}
			else if (value == (int)FWSlot.EffectType.UnLock)
			{
				SlotPopup.Show(6);
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			if (fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);
			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
			if (value == (int)FWSlot.EffectType.FreeSpinInit)
			{
				// The picker set ChoiceNum; the free game starts with the pick.
				Slot.EffectActive = (int)FWSlot.EffectType.Max;
				Slot.InResult = false;
				OnButtonSpin("choice");
			}
		}
	}
}
