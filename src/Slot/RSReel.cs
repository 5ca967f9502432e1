/*
 * Animates one reel's motion for this game. ReelIntor plays a short bobbing sequence on each
 * symbol, Stop1 switches a spinning reel into stopping mode, and the UpdateReel coroutine moves
 * the strip every frame. The reel first spins at full speed and, once the minimum distance after
 * Stop1 is used up, shifts the final symbols in. It then eases through a damping zone and hands
 * off to the bounce.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace SytaTo.Slot
{
	public class RSReel: CReel
	{
		public Sequence[] reelAction = new Sequence[5];

		public void ReelIntor() {
			for (int i = 0; i < reelAction.Length; i++) {
				reelAction [i] = DOTween.Sequence ();
			}
			for (int i = 0; i < reelAction.Length; i++) {
			
				// Each reel gets seven dips of 0.2 units down over 0.05 s and back over 0.02 s,
				// about 0.49 s in all.
				for(var j = 0; j < 7;++j)
				{
					reelAction [i].Append (Symbols [i].transform.DOLocalMoveY (SymbolPos[i].y-0.2f, 0.05f).SetEase (Ease.InOutSine));
					reelAction [i].Append (Symbols [i].transform.DOLocalMoveY (SymbolPos[i].y, 0.02f).SetEase (Ease.InOutSine));
				}
			}
			for(var i = 0; i < Symbols.Length; ++i)
			{
				reelAction [i].Play ();
			}
		}

		public void Stop1()
		{
			if(State != REEL_STATE_SPIN)
				return;
			
			State         = REEL_STATE_STOPPING;
			// The reel keeps turning 4 more units at full speed before the final symbols are fed
			// in.
			MinimumRotateDistance = 4;
			InStop        = true;
			BreakY        = tr.localPosition.y;
		}

		public override IEnumerator UpdateReel()
		{
			// The symbol step is SymbolSizePlusMargin divided by 100. Each time the strip moves
			// past one step, it wraps up and a new symbol is shifted in.
			float symSize = game.SymbolSizePlusMargin / 100f;

			while(State != REEL_STATE_BOUNCE_DN)
			{
				// The frame time is capped at 0.03 s so that a long frame cannot jump the strip
				// further than Speed * 0.03.
				float dt     = Mathf.Min(Time.deltaTime, 0.03f);
				float yPos   = tr.localPosition.y;

				if(InStop && MinimumRotateDistance <= 0f	)
				{
					Speed = SpeedMax;
					float distance = Speed * dt;
					yPos  -= distance;
			
					//--------------
					// stopping
					BreakY -= distance;
					// StopOffset 0 to RowCount - 1 shift in FinalValues and one more strip symbol
					// follows, making RowCount + 1 shifts before damping.
					if(StopOffset < (game.RowCount + 1))
					{
						if(yPos < -symSize)
						{
							yPos  += symSize;
							BreakY += symSize;
							if(StopOffset < game.RowCount)
							{
								SymbolShiftDown(FinalValues[StopOffset], true);
							}
							else
							{
								SymbolShiftDown(GetReelStripSymbol());
							}

							StopOffset++;
						}
					}
					else if(BreakY < -game.DampingHeight*2) // doing stop 
					{
						yPos -= UpBounceY;
						InStop = false;
						ReelBounceDN();
					}
					else if(BreakY < -game.DampingHeight) // stopping
					{
						// Between one and two DampingHeight the position mirrors BreakY so the
						// reel moves back up. For example, with DampingHeight 0.1 and BreakY
						// -0.15, yPos = -0.2 + 0.15 = -0.05.
						yPos = (-game.DampingHeight*2) - BreakY;
					}
					else  // dimming speed
					{
						yPos = BreakY;
					}
				}
				else
				{
					Speed = SpeedMax;
					float distance = Speed * dt;

					yPos       -= distance;
					if(InStop)
					{	
						MinimumRotateDistance -= distance;
					}

					//----------------
					// normal spin
					if(yPos < -symSize)
					{
						yPos  += symSize;
						SymbolShiftDown(GetReelStripSymbol());
					}
				}

				//------
				// move
				yPos       -= tr.localPosition.y;
				tr.Translate(0, yPos, 0);


				yield return null;
			}
		}

	}

}
