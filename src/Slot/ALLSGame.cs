/*
 * Game controller for this three-reel slot. It sends effect codes to the matching popup, chooses
 * how to present a win when a spin ends, plays reel-stop and acceleration sounds, and loads the
 * progressive jackpot values after a bet. At spin end it checks, in order, a bonus pay (line -2)
 * that opens ALLSFreespin, then a jackpot, then isBigwin above 1, then isBigwin of 1, and finally
 * a plain win count. The bet callback and onEndEffect work through Slot cast to ALLSSlot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;

namespace SytaTo.Slot
{
    public class ALLSGame : CGame
    {
        public GameObject reelAccel;
		/// <summary>
		/// Gates the acceleration effect in PlaySoundAcc; it is cleared when reel 0 stops.
		/// </summary>
		bool activeScatter1 = false;
		/// <summary>
		/// Symbol codes as powers of two; the blank code 32768 equals ALLS_BLANK in ALLSSlot.
		/// </summary>
		public const int ALLSEVEN_LO1 = 1;
		public const int ALLSEVEN_MI1 = 2;
		public const int ALLSEVEN_MI2 = 4;
		public const int ALLSEVEN_MI3 = 8;
		public const int ALLSEVEN_HI1 = 16;
		public const int ALLSEVEN_JAC = 32;
		public const int ALLSEVEN_BLK = 32768;
		public ALLSFreespin freegame;
		public GameObject WinEFF;

        public override void initSlot()
        {
            base.initSlot();
            reelAccel.SetActive(false);

			// Looked up by name under this object and switched on at spin end whenever there is a
			// win.
			WinEFF = ObjectUtil.Find(gameObject,"WinEFF");
		}

        /// <summary>
        /// Only codes 2, 5, 6 and 7 do anything. Code 7 opens the ALLSFreespin popup and every
        /// other code is ignored.
        /// </summary>
        public override void OnEffectShow(int value)
        {
			Debug.Log("OnEffectShow:" + value.ToString());


			SpinData sd = m_gm.CurrentSpinData;

			if (value == 2)
            {
                CEffect.Show(value);
            }
			else if(value == 5)
			{
				SlotPopup.Show(5);
			}
			else if(value == 6)
			{
				SlotPopup.Show(6);
			}
			else if(value == 7)
			{
				ALLSFreespin.Show(value);
			}
		}
        
        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();
            UpdateUI();
			SpinData sd = CGameManager.Instance.CurrentSpinData;

			if (Slot.GameWin > 0)
            {
				WinEFF.SetActive(true);
				
				// The same duration drives the balance animation and the win counter, so the two
				// finish together.
				float coin_time = getTweenTime(0);

				TopUI.SetCoinBalance(Slot.Balance, 0, coin_time, false);

				// The bonus check comes first, so a bonus pay wins over the jackpot and big win
				// branches below.
				if ((Slot as ALLSSlot).isBonusCheck())
				{
					int type = -1;

					// BonusValue 4, 5 and 6 map to popup types 1 to 3. Any other value becomes
					// type 4, including 0, which isBonusCheck sets when the spin also hit a
					// jackpot.
					if((Slot as ALLSSlot).BonusValue == 4)
						type = 1;
					else if ((Slot as ALLSSlot).BonusValue == 5)
						type = 2;
					else if ((Slot as ALLSSlot).BonusValue == 6)
						type = 3;
					else
						type = 4;


					ALLSFreespin.ShowCoin(sd.isBigwin, coin_time, type);

					SoundPlayer.Instance.SoundPlayByName("Win_BGM",0, true);
				}

				else if(sd!=null && sd.jackpot == 1)
				{
					//잭팟
					onStartEffect(1);
					// The jackpot branch passes 5 as the third argument; the big win branches
					// leave it out.
					CEffect.ShowCoin(sd.isBigwin, coin_time, 5);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);
				}
				else if (sd.isBigwin > 1)
				{
					//빅윈
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, coin_time);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);

				}
				else if(sd.isBigwin ==1)
				{
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, coin_time);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);

				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
				}
			}



			// Multiplier and mystery notices are shown whether or not the spin won.
			if (sd.isChangeMultiplier == true)
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			if (sd.isChangeMystery == true)
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);


			// The debug string is cleared after ordinary spins and at the last free spin, and kept
			// in the middle of free spins or choice rounds.
			if (sd != null && !sd.isFreeSpin && !sd.isChoice)
				CGameManager.Instance.SlotDebugStr = string.Empty;
			else if (sd != null && sd.isFreeSpin == true && sd.isEndFreeSpin == true)
				CGameManager.Instance.SlotDebugStr = string.Empty;
		}

		IEnumerator DelayCallOnSpinEnd()
        {
            // Polls once per frame until effect slot 1 is no longer 1, then runs the same win
            // presentation as OnSpinEnd without the bonus branch.
            while (Slot.EffectCount[1] == 1)
                yield return null;

            UpdateUI();
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Slot.GameWin > 0)
            {
                float coin_time = getTweenTime();
                TopUI.SetCoinBalance(Slot.Balance, 0, coin_time, false);
                if (sd != null && sd.jackpot == 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, coin_time);
                }
                else if (sd.isBigwin > 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, coin_time);

                }
                else if (sd.isBigwin == 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, coin_time);

                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
                }
            }

            if (sd != null && !sd.isFreeSpin && !sd.isChoice)
                CGameManager.Instance.SlotDebugStr = string.Empty;
            else if (sd != null && sd.isFreeSpin == true && sd.isEndFreeSpin == true)
                CGameManager.Instance.SlotDebugStr = string.Empty;
        }

        public override IEnumerator SlotEffectHide( int value, float fDelay)
        {
            // Delays of 0.01 seconds or less skip the wait and finish in the same frame.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
                
            // Clears this effect slot and advances EffectActive so the slot can move on to its
            // next effect.
            Slot.EffectCount[value] = 0;
            Slot.EffectActive++;
            Slot.InEffectShow = false;
        }

        public override void PlaySoundAcc(int value) //Default
        {
			// Only accelerator event 1 is handled, and only while activeScatter1 is set.
			if (value != 1)
				return;

			if (activeScatter1)
			{
				// Mutes the current looping spin sound so the acceleration sound is heard over it.
				if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
				{
					SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
				}

				SoundPlayer.Instance.SoundPlayByName("Reel_Acc");
				reelAccel.SetActive(true);
			}
        }

        public override void OnReelStop(int value)
        {
            SpinData sd = m_gm.CurrentSpinData;
			// Free spins always use ReelStop1. Otherwise ReelStop1 plays only while the
			// Reel_Spin_On1 loop is playing, and ReelStop2 plays for the other spin loops.
			if (sd.isFreeSpin)
			{
				SoundPlayer.Instance.SoundPlayByName("ReelStop1");

			}
			else
			{
				if (SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On1"))
					SoundPlayer.Instance.SoundPlayByName("ReelStop1");
				else
					SoundPlayer.Instance.SoundPlayByName("ReelStop2");
			}
				

            SpinData var = m_gm.CurrentSpinData;

            // Stopping the last reel (index 2) ends the acceleration effect; stopping reel 0
            // clears the scatter flag.
            if (value == 2)
				reelAccel.SetActive(false);

            if (value == 0)
				activeScatter1 = false;

			// Base handling runs after the sounds and flags are updated.
			base.OnReelStop(value);

        }
        
        
		public int GetPayout(int[] pSyms)
		{
			// Returns 0 whatever symbols are passed.
			int ret = 0;

			return ret;
		}
        public override void okBetCallback(JsonData obj)
		{
            // Results with a GameKind below 1 are ignored.
            if (CGameManager.Instance.GameKind < 1)
                return;

            _endTime = Time.realtimeSinceStartup - _startTime;
            AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, _endTime);
            ButtonEnable(true);
            UpdateUI();

			var progs = obj["progs"];

			// The sized array is replaced at once by the parsed "progs" values.
			long[] before = new long[progs.Count];
			before = JsonMapper.ToObject<long[]>(progs.ToJson());

			// Counters read the array from the end: with 3 counters, counter 0 takes progs[2].
			// Each starts at 90% of its value, so a value of 1000 starts at 900.
			for(var i = 0; i < (Slot as ALLSSlot).JackPotTextAnimation.Count; i++)
			{
				(Slot as ALLSSlot).JackPotTextAnimation[i].setCurrent((ulong)(before[(Slot as ALLSSlot).JackPotTextAnimation.Count - (i+1)]*0.9));
			}

			(Slot as ALLSSlot).setProgressive(before);
			// Rebuilds the fixed reel strips after each bet response.
			Slot.setReelStrip();
		}

		public override void onEndEffect(int Type)
		{
			// Clears the popup flag whatever Type is given.
			Slot.InEffectPopup = false;
		}
    }
}
