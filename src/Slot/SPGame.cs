/*
 * Extends CGame with this slot's effect routing, reel-stop sounds and jackpot display.
 * OnEffectShow sends effects 7 and 3 to SPFreespin and effects 5, 6 and 10 to SlotPopup.
 * SlotEffectHide clears an effect after a delay and, for effect 7, sends a "choice" spin.
 * OnReelStop checks the symbols on each reel as it stops and sets two scatter flags; PlaySoundAcc
 * reads those flags to start the reel acceleration effect. okBetCallback pushes the JSON progs
 * values into the SPSlot jackpot counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace SytaTo.Slot
{
	public class SPGame : CGame
	{	
		public SPFreespin freegame;
		/// <summary>
		/// activeScatter is set by a scatter on reel 0, and activeScatter1 also needs a scatter on
		/// reel 2; both reset when reel 0 stops, and reelAccel hides when reel 4 stops.
		/// </summary>
		private bool activeScatter = false;
		private bool activeScatter1 = false;
		public GameObject reelAccel;
		public GameObject[] AnyAnimation;

		public override void initSlot()
		{
			base.initSlot ();
			reelAccel.SetActive (false);

			HideAnyAnimation ();
		}

		public void HideAnyAnimation()
		{
			for(int i = 0; i < AnyAnimation.Length; i++) 
			{
				AnyAnimation [i].SetActive (false);
			}

			// The cast means this game must be paired with an SPSlot; it also turns every jackpot
			// text back on after its animation.
			SPSlot TempSlot = (SPSlot)Slot;
			for(int i = 0; i < TempSlot.JackpotUI.Count; i ++)
			{
				TempSlot.JackpotUI[i].gameObject.SetActive(true);
			}
		}

		public override void OnEffectShow(int value)
		{
			if (value == 7 || value == 3)
			{
				SPFreespin.Show (value);
			}
			else if (value == 5)
			{
				SlotPopup.Show(5);
			}
			else if (value == 6)
			{
				SlotPopup.Show(6);
			}
			else if (value == 10)
			{
				SlotPopup.Show(10);
			}
		}


		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			if(fDelay > 0.01f)
				yield return new WaitForSeconds(fDelay);

			Slot.EffectCount[value] = 0;
			Slot.EffectActive++; 
			Slot.InEffectShow = false;
			if(value == 7)
			{
				// For effect 7 the increment above is overwritten with 9, and InResult is cleared
				// before the choice spin is requested.
				Slot.EffectActive = 9;
				Slot.InResult = false;
				OnButtonSpin("choice");

			}
		}

		public override void okBetCallback(JsonData obj)
		{
			if(CGameManager.Instance.GameKind < 1){return;}

			_endTime = Time.realtimeSinceStartup - _startTime;
			AppLogEvent.Instance.SlotLevelOfBetEvent (CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Slot.Bet+1, (long)Slot.RealBet, Slot.Line, _endTime);
			ButtonEnable(true);
			UpdateUI(false);
		
			JsonData progs = obj["progs"];
			long[] longs = new long[progs.Count];
			longs = JsonMapper.ToObject<long[]> (progs.ToJson ());

			// Counters read progs from the end: with three counters, counter 0 takes progs[2] and
			// counter 2 takes progs[0]. Each counter starts at 90% of its value, so 1000 shows
			// 900, and setProgressive then animates it to the full amount.
			for(int i = 0; i < ((SPSlot)Slot).JackPotTextAnimation.Count; i++)
			{
				((SPSlot)Slot).JackPotTextAnimation[i].setCurrent((ulong)(longs[((SPSlot)Slot).JackPotTextAnimation.Count-(i+1)] * 0.9));
			}
			((SPSlot)Slot).setProgressive(longs);
		}

		public override void PlaySoundAcc(int value)
		{
			// Only value 3 acts, and only after scatters on reels 0 and 2; the reel spin sound is
			// muted rather than stopped.
			if(value == 3)
			{
				if(activeScatter1)
				{ 
					if(SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
					{
						SoundPlayer.Instance.SoundMute (Slot.reelSpinSoundName, true);
					}
					SoundPlayer.Instance.SoundPlayByName ("Reel_Acc", 0);
					reelAccel.SetActive (true);
				}
			}
		}

		public override void OnReelStop(int value)
		{
			if(m_gm == null || m_gm.CurrentSpinData == null)
				return;

			SpinData sd = m_gm.CurrentSpinData;

			if(value == 0)
			{
				activeScatter = false;
				activeScatter1 = false;
			}

			if(value == 4)
			{
				reelAccel.SetActive (false);
			}

			for(int i = 0; i < sd.symn; i++)
			{
				// syms holds five columns per row, so i % 5 is the reel; i = 7 is reel 2 in the
				// second row.
				if(i %5 == value)
				{
					if(sd.syms[i] == 2048) //SCATTER
					{
						if(i %5 == 0)
						{
							activeScatter = true;
							SoundPlayer.Instance.SoundPlayByName ("Scatter_symbol1", 0);
							Slot.playWaitingSymbolPos(i);

						}
						if(activeScatter && i %5 == 2)
						{
							activeScatter1 = true;
							SoundPlayer.Instance.SoundPlayByName ("Scatter_symbol3", 0);
							Slot.playWaitingSymbolPos(i);
						}
						if(activeScatter && activeScatter1 && i %5 == 4)
						{
							SoundPlayer.Instance.SoundPlayByName ("Scatter_symbol5", 0);
							Slot.playWaitingSymbolPos(i);
						}
					}
					bool isShow = false;
					if(sd.syms[i] == 256)
					{
						SoundPlayer.Instance.SoundPlayByName ("Perl1", 0);
						isShow = true;
					}
					if(sd.syms[i] == 512)
					{
						SoundPlayer.Instance.SoundPlayByName ("Perl2", 0);
						isShow = true;
					}
					if(sd.syms[i] == 1024)
					{
						SoundPlayer.Instance.SoundPlayByName ("Perl3", 0);
						isShow = true;
					}
					if(isShow)
					{
						Slot.playWaitingSymbolPos(i);
					}	
				}
			}
			base.OnReelStop (value);
			
		}
	}
}
