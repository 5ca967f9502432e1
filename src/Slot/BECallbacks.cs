/*
 * Subscribes to the shared slot's spin-begin events while enabled. At each spin it resets the
 * BESlot wild-animation flags, hides earlier match lines, rebuilds the coin font after a bet
 * change and records the spin time, then plays the reel-start sounds.
 */
using UnityEngine;

namespace SytaTo.Slot
{
public class BECallbacks : CSlotCallbacks{
	
	private BESlot beSlot;
	
	void OnEnable()
	{
		slot	= CSlot.Instance;
        // The as-cast leaves beSlot null when the running slot is not a BESlot, and both handlers
        // read it.
        beSlot = CSlot.Instance as BESlot;

        CSlot.OnSpinBeginSound  	+= OnSpinBeginSound;
        CSlot.OnSpinBegin			+= OnSpinBegin;
    }

    void OnDisable()
	{
		CSlot.OnSpinBeginSound  -= OnSpinBeginSound;
        CSlot.OnSpinBegin       -= OnSpinBegin;
    }

	void OnEffectStart()
	{
		
	}
	
	void OnSpinBegin()
	{
		slot.CheckPayTable();

        beSlot.isFreeSpinWildAni = false;
        beSlot.isFreeSpinWildAniStart = false;

        slot.MatchLineHide();

        // The coin font is rebuilt only on the first spin after a bet change; the flag is cleared
        // on every spin.
        if( (CGame.Instance as BEGame).isBetChange )
        {
            beSlot.initCoinImgFont((int.Parse(slot.RealBet.ToString())));
        }
        (CGame.Instance as BEGame).isBetChange = false;

        (CGame.Instance as BEGame).spinTime = Time.realtimeSinceStartup;
        // 스핀 간격 너무 짧음.
        (CGame.Instance as BEGame).spinEndTime2 = (CGame.Instance as BEGame).spinTime;
    }
	
	void OnSpinBeginSound()
    {       
		SpinData cSpinData = CGameManager.Instance.CurrentSpinData;

        if( beSlot.startOnSoundIndex > 7 )
        {
            beSlot.startOnSoundIndex = 0;
        }

		// The start-on sound plays with no spin data, outside free and choice spins, or on the
		// spin that ends a free spin.
		if( cSpinData == null || 
			( cSpinData != null && ( !( cSpinData.isFreeSpin || cSpinData.isChoice ) || cSpinData.isEndFreeSpin ) ) )
		{
			SoundPlayer.Instance.SoundPlayByName( "Reel_Spin_On1", 0 ,false );
		}
        
        int soundCount = 1;
        if( SoundPlayer.Instance.CheckByName( "ReelSpinStart2" ) ){
            ++soundCount;
        }
        if( SoundPlayer.Instance.CheckByName( "ReelSpinStart3" ) ){
            ++soundCount;
        }
        // Range excludes its upper bound, so with three clips found ranSound is 0 to 2 and picks
        // ReelSpinStart1 to ReelSpinStart3.
        int ranSound = UnityEngine.Random.Range( 0, soundCount );
        if( soundCount > 1 ){
            SoundPlayer.Instance.SoundPlayByName( "ReelSpinStart" + ( ranSound + 1 ), 0, false );
        }else{
            SoundPlayer.Instance.SoundPlayByName( "ReelSpinStart1", 0, false );
        }			
    }
}
}
