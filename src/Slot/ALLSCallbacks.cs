/*
 * Hooks the slot's spin events while the component is enabled. On spin start it refreshes the pay
 * table, hides match-line effects and the win and jackpot-win objects, and re-shows the jackpot
 * displays. On the spin sound event it picks random variants of the reel loop and reel start
 * sounds. The current slot, cast on enable, is its shared state.
 */
using System;
using UnityEngine;

namespace SytaTo.Slot
{
	public class ALLSCallbacks : CSlotCallbacks		
	{
		[HideInInspector]
		public ALLSSlot _slot;
		
		private void OnEnable()
		{
			// The cast throws if the current slot instance is not an ALLSSlot; every event added
			// here is removed again in OnDisable.
			_slot = (ALLSSlot)CSlot.Instance;
			CSlot.OnSpinBeginSound += OnSpinBeginSound;
			CSlot.OnSpinBegin += OnSpinBegin;
			CSlot.OnEffectStart += OnEffectStart;
		}
		
		private void OnDisable()
		{
			CSlot.OnSpinBeginSound -= OnSpinBeginSound;
			CSlot.OnSpinBegin -= OnSpinBegin;
			CSlot.OnEffectStart -= OnEffectStart;
		}

		private void OnEffectStart()
		{
		}
		
		private void OnSpinBegin()
		{
			_slot.CheckPayTable();
			_slot.MatchLineHide();

			ALLSGame game = (ALLSGame)CGame.Instance;

			game.WinEFF.SetActive(false);

			for( int i = 0 ; i < _slot.JackpotWinUI.Count ; ++i )
			{
				_slot.JackpotWinUI[i].SetActive(false);
			}
			for( int i = 0 ; i < _slot.JackpotUI.Count ; ++i )
			{
				_slot.JackpotUI[i].gameObject.SetActive(true);
			}
		}
		
		private void OnSpinBeginSound()
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;

			int randomCount = 1;
			if( SoundPlayer.Instance.CheckByName( "Reel_Spin_On2" ) )
				randomCount++;
			if( SoundPlayer.Instance.CheckByName( "Reel_Spin_On3" ) )
				randomCount++;

			// Integer Random.Range excludes its maximum, so a count of 3 yields 0 to 2 and names
			// ending 1 to 3. The count only grows per name found, so a found 3 with a missing 2
			// still picks only 1 or 2.
			int rand = UnityEngine.Random.Range( 0 , randomCount );

			// The loop sound starts when there is no spin data, on a spin that is neither free nor
			// a choice, or on the spin ending free spins; its name is stored on the slot.
			if(sd == null || sd != null && (sd.isFreeSpin == false && sd.isChoice == false) || sd.isEndFreeSpin == true)
			{
				if( randomCount > 1 )
				{
					SoundPlayer.Instance.SoundPlayByName( "Reel_Spin_On" + (rand+1) , 0.0f, true );
					_slot.reelSpinSoundName = "Reel_Spin_On" + (rand+1);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName( "Reel_Spin_On1" , 0.0f, true );
					_slot.reelSpinSoundName = "Reel_Spin_On1";
				}
					
			}
				
			
			
			int randomCount2 = 1;
			if( SoundPlayer.Instance.CheckByName( "ReelSpinStart2" ) )
				randomCount2++;
			if( SoundPlayer.Instance.CheckByName( "ReelSpinStart3" ) )
				randomCount2++;
			
			rand = UnityEngine.Random.Range( 0 , randomCount2 );
			
			if( randomCount2 > 1 )
				SoundPlayer.Instance.SoundPlayByName( "ReelSpinStart" + (rand+1) , 0.0f, false );
			else
				SoundPlayer.Instance.SoundPlayByName( "ReelSpinStart1" , 0.0f, false );
			
		}
	}
}
