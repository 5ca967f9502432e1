using UnityEngine;
using System.Collections;

namespace SytaTo.Slot
{
	/// <summary>
	/// The effect type BBSlot.getBigWinPay is asked for: the free-spin total (4, as CSlot reads
	/// it) or this spin's win.
	/// </summary>
	public enum Granted_Bonus
	{
		FREE_REWARD_PROGRESSIVE = (int)BBSlot.EffectType.BigWin,
		FREE_FREESPIN = (int)BBSlot.EffectType.FreeSpinEnd
	}

	/// <summary>
	/// Game side of the machine with the extra 4th reel: the top animation over the reels, the
	/// stop of each reel (the extra reel calls in before its bounce) and the effect popups.
	/// </summary>
	public class BBGame : CGame
	{
		public GameObject topAni;

		public void stopTopAni()
		{
			if (topAni != null)
				topAni.SetActive(false);
		}

		/// <summary>
		/// Called by the extra reel as it starts to settle: its stop sound, and the top animation
		/// when the base reels' middle row paid.
		/// </summary>
		public void onPreReelStop(int reel)
		{
			SoundPlayer.Instance.SoundStopByName("Reel_Acc");
			SoundPlayer.Instance.SoundPlayByName("ReelStop1");
			if (topAni != null && payWinCheck() > 0)
				topAni.SetActive(true);
		}

		/// <summary>
		/// This spin's line win as a multiple of the total bet (0 without a win); the extra reel
		/// slows down for wins above 3 times the bet.
		/// </summary>
		public int payWinCheck()
		{
			SpinData sd = m_gm.CurrentSpinData;
			if (sd == null || Slot.TotalBet <= 0)
				return 0;
			return (int)(sd.totalPay / Slot.TotalBet);
		}

		public override void OnEffectShow(int value)
		{
			Debug.Log("OnEffectShow:" + value);
			if (value == (int)BBSlot.EffectType.BigWin || value == (int)BBSlot.EffectType.FreeSpinBigwin)
			{
				CEffect.Show(value);
			}
			else if (value == (int)BBSlot.EffectType.UnLock)
			{
				SlotPopup.Show(6);
			}
			else
			{
				// The free-spin start, more and end have no popup of their own here.
				OnEffectHide(value);
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			if (fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);
			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
			if (value == (int)BBSlot.EffectType.FreeSpinInit)
			{
				// The free game starts with 'next' once its start is shown.
				Slot.EffectActive = (int)BBSlot.EffectType.Max;
				Slot.InResult = false;
				OnButtonSpin("next");
			}
		}
	}
}
