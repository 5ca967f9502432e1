/*
 * Game-level reactions for the three-reel jewel machine. Flag constants give each symbol its own
 * bit, and TF_BLANK in TFSlot equals the BLK bit (1 << 15). OnReelStop plays stop sounds as each
 * reel lands. If the next reel was given the predicted anticipation distance by
 * TFSlot.ScatterCheck, it also shows that reel's acceleration effect and waiting animations.
 * OnSpinEnd tweens the balance and picks a coin or big-win effect or a count sound, then shows any
 * multiplier or mystery notices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class TFGame : CGame
	{
		/// <summary>
		/// Only cleared in the shown code, when reel 0 stops. PlaySoundAcc plays the acceleration
		/// sound only while this is true.
		/// </summary>
		bool activeScatter1;
		public GameObject[] reelAccel;

		public const int TRIPLEJEWEL_MI1 = (1 << 0);
		public const int TRIPLEJEWEL_MI2 = (1 << 1);
		public const int TRIPLEJEWEL_MI3 = (1 << 2);
		public const int TRIPLEJEWEL_HI1 = (1 << 3);
		public const int TRIPLEJEWEL_WIL = (1 << 4);
		public const int TRIPLEJEWEL_BLK = (1 << 15);

		public const int TRIPLEJEWEL_MID_ALL = (TRIPLEJEWEL_MI1 | TRIPLEJEWEL_MI2 | TRIPLEJEWEL_MI3);
		public const int TRIPLEJEWEL_WIL_VAL = (TRIPLEJEWEL_MI1 | TRIPLEJEWEL_MI2 | TRIPLEJEWEL_MI3 | TRIPLEJEWEL_HI1);
		public const int TRIPLEJEWEL_MATCH_3 = (TRIPLEJEWEL_MI1 | TRIPLEJEWEL_MI2 | TRIPLEJEWEL_MI3);

		public override void initSlot() {
			base.initSlot ();
			ReelAccelSetActive (-1);
		}
		/// <summary>
		/// Turns on only the acceleration object at index; any index outside the array, such as -1,
		/// turns them all off.
		/// </summary>
		public void ReelAccelSetActive(int index) {
			for (int i = 0; i < reelAccel.Length; i++) {
				if (i == index) {
					reelAccel [i].SetActive (true);
				} else {
					reelAccel [i].SetActive (false);
				}
			}
		}
		public override void OnEffectShow(int value) {
			Debug.Log ("OnEffectShow:"+value.ToString ());

			SpinData sd = m_gm.CurrentSpinData;

			// Value 2 shows an effect and 5 and 6 open popups; any other value is only logged.
			if (value == 2) {
				CEffect.Show(value);
			}
			else if (value == 5) {
				SlotPopup.Show(5);
			}
			else if (value == 6) {
				SlotPopup.Show (6);
			}
		}

		public override void OnSpinEnd() {
			Slot.OnSpinEnd ();
			CSlot.Instance.stopSymbolAni ();

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			
			if (Slot.GameWin > 0) {
				
                UpdateUI(false);

				// A jackpot or any big-win level shows the coin effect and starts effect 1 over
				// the balance tween time. A smaller win plays the looping WinCount sound instead.
				float tweenTime = getTweenTime (0);

				TopUI.SetCoinBalance((double)Slot.Balance, 0.0f, tweenTime, false);

				if (sd != null && sd.jackpot == 1) {
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
				} else if (sd.isBigwin > 1) {
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
					onStartEffect(1);
				} else if (sd.isBigwin == 1) {
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
					onStartEffect(1);
				} else {
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
				}
			}
			
			if(sd.isChangeMultiplier) {
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			}
			if(sd.isChangeMystery) {
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
			}

			// The debug string is cleared after base-game spins and after the last free spin, so
			// it persists through a free-spin run.
			if (sd != null && !sd.isFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			} else if(sd != null && sd.isFreeSpin && sd.isEndFreeSpin) {
				CGameManager.Instance.SlotDebugStr = string.Empty;
			}
		
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay) {
			// Delays at or below 0.01 s skip the wait and clear the effect in the same frame.
			if(fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);
			Slot.EffectCount [value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
		}
		
		public override void PlaySoundAcc(int value) {
			if (value == 1) {
				if (activeScatter1) {
					if (SoundPlayer.Instance.IsSoundPlaying (Slot.reelSpinSoundName)) {
						SoundPlayer.Instance.SoundMute (Slot.reelSpinSoundName, true);
					}
					SoundPlayer.Instance.SoundPlayByName ("Reel_Acc");
				}
			}
		}

		/// <summary>
		/// value is the index of the reel that has just stopped.
		/// </summary>
		public override void OnReelStop(int value) {
			SpinData sd = m_gm.CurrentSpinData;

			SoundPlayer.Instance.SoundStopByName ("Reel_Acc");
			if (sd.isFreeSpin) {
				SoundPlayer.Instance.SoundPlayByName ("ReelStop1");
			} else {
				if (SoundPlayer.Instance.IsSoundPlaying ("Reel_Spin_On1")) {
					SoundPlayer.Instance.SoundPlayByName("ReelStop1");
				} else {
					SoundPlayer.Instance.SoundPlayByName("ReelStop2");
				}
			}
			
			SpinData sData = m_gm.CurrentSpinData;
			
			// Reel 2 is the last of the three strips, so its stop hides every acceleration effect.
			// Any other reel looks ahead to value + 1.
			if (value == 2) {
				ReelAccelSetActive(-1);
			}
			else if (Slot.Reels[value + 1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict ) {

				if (!SoundPlayer.Instance.IsSoundPlaying ("Reel_Acc")) {
					SoundPlayer.Instance.SoundPlayByName ("Reel_Acc");		
				} 

				ReelAccelSetActive(value);
				if (value == 1) {
					Slot.playWaitingSymbolAni(0);
					Slot.playWaitingSymbolAni(1);
				} else if (value == 0) {
					Slot.playWaitingSymbolAni(0);
				}
			}
			
			if(value == 0)
			{
				activeScatter1 = false;
			}
			
			base.OnReelStop (value);
		}
	}
}
