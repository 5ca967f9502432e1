/*
 * Scrolls a slot reel by moving its transform down. Each time it travels one symbol height, it
 * shifts every row's sprite down one row and adds a new symbol at the top. Spin resets the
 * position and counters, fills the rows from the strip and starts the bounce cycle. The UpdateReel
 * coroutine then runs once per frame until the state becomes bounce-down. After stopping is
 * requested and MinimumRotateDistance is used up, the reel inserts the FinalValues, then one strip
 * symbol, and BreakY drives a damped overshoot.
 */
using UnityEngine;
using System.Collections;

namespace SytaTo.Slot{
public class DRReel : CReel {
	private int symCnt;
	public DRReel()
	{
	}
	
  
	public override void Spin()
    {
        ChangeReel(true);
        
        BreakY = 0f;
        Speed = 0f;

        symCnt = 0;

        // Reel 0 enters the stop phase as soon as InStop is set. The other reels first travel
        // game.MinimumRotateDistance more units.
        if(ID == 0){
            MinimumRotateDistance = 0f;
        }else{
            MinimumRotateDistance = game.MinimumRotateDistance;
        }

        bSlotIndicateFirst = false;

        StopOffset = 0;

        Vector3 tempPos = tr.localPosition;
        tempPos.y = 0;
        tr.localPosition = tempPos;

        SetSymbol(game.RowCount, GetReelStripSymbol(), false);

        InSpin = true;
        InStop = false;
        State = REEL_STATE_BOUNCE_UP;
        
        BounceComplete();
    }
    
    public override IEnumerator UpdateReel()
    {
        float symSize = game.SymbolSizePlusMargin / 100f;

				while (this.State != REEL_STATE_BOUNCE_DN) {
						// The clamp caps one slow frame's movement at SpeedMax times 0.03.
						float deltaTime = Mathf.Min (Time.deltaTime, 0.03f);
						float deltaY = tr.localPosition.y;

						if (InStop && MinimumRotateDistance <= 0f) {
								Speed = SpeedMax;
								float deltaMove = Speed * deltaTime;

								deltaY -= deltaMove;
								BreakY -= deltaMove;

								// With RowCount 3, shifts at StopOffset 0, 1 and 2 insert
								// FinalValues[0..2], shift 3 inserts a strip symbol, and later
								// frames take the damping branch below.
								if (StopOffset < game.RowCount + 1) {
										if (deltaY < -symSize) {
												deltaY += symSize;
												BreakY += symSize;
												if (StopOffset < game.RowCount) {
														SymbolShiftDown (FinalValues [StopOffset], true);
												} else {
														SymbolShiftDown (GetReelStripSymbol (), false);
                                                }

                                                StopOffset++;
										}
								} else {
                                        // With DampingHeight 0.2, BreakY -0.1 gives deltaY -0.1
                                        // and BreakY -0.3 gives -0.1 again as the reel rises back.
                                        // Past -0.4 the reel bounces down.
                                        if (BreakY < -game.DampingHeight * 2f)
                                        {
                                            deltaY -= UpBounceY;

                                            this.InStop = false;

                                            ReelBounceDN ();
										} else if (BreakY < -game.DampingHeight) {
												deltaY = 2f * -game.DampingHeight - BreakY;
										} else {
												deltaY = BreakY;
										}
								}
						} else {
								Speed = SpeedMax;
								float deltaMove = Speed * deltaTime;

								deltaY -= deltaMove;

                                if (InStop)
                                {
                                    MinimumRotateDistance -= deltaMove;                                           
                                }

								if (deltaY < -symSize) {
										deltaY += symSize;
										SymbolShiftDown (GetReelStripSymbol (), false);
								}
						}

						// Converts the target height into the relative step that Translate needs.
						deltaY -= tr.localPosition.y;
						tr.Translate (0f, deltaY, 0f);
						yield return null;
				}

				yield break;
		}

		public override void ChangeSymbol (int y, int Value, bool lastSym = false)
    {        
        RealtimeValues[y] = Value;

        try {
						int sortOrder = 0;
						// Codes above 64 use the 30s sort band and others the 20s. Lower rows draw
						// on top, so y 0 gets 34 or 24.
						if (Value > 64) {
								sortOrder = 30 + (4 - y);						
						} else {
								sortOrder = 20 + (4 - y);		
						}

						GameObject temp = CObjectPool.Spawn (game.GetSymbolByCode (Value).prfab, tr, SymbolPos [y]);
						temp.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder;

						Symbols [y] = temp;
				} catch {
						GameObject newObj = CObjectPool.Spawn (game.GetSymbolByCode (1).prfab);
						newObj.transform.SetParent (tr);
						newObj.transform.localScale = Vector3.one;
						newObj.transform.localPosition = SymbolPos [y];
						Symbols [y] = newObj;
						Symbols [y].transform.localScale = Vector3.one;
				}
    }

    /// <summary>
    /// Only sprites move down between rows, and the objects stay in place. A row keeps the 30s band
    /// if the row above was 30 or more. The new top row gets a flat 20 or 30.
    /// </summary>
    public override void SymbolShiftDown(int addedValue, bool force = false)
    {
						symCnt = symCnt + 1;
						int temp = 3;
						for (int i = 0; i < game.RowCount + 1; i++) {			
								if (i == game.RowCount) {
										SetSymbol (i, addedValue, force);
										if (addedValue > 64) {
												Symbols [i].GetComponent<SpriteRenderer> ().sortingOrder = 30;
										} else {
												Symbols [i].GetComponent<SpriteRenderer> ().sortingOrder = 20;
										}
								} else {
										Symbols [i].GetComponent<SpriteRenderer> ().sprite = Symbols [i + 1].GetComponent<SpriteRenderer> ().sprite; 
										if ((Symbols [i + 1].GetComponent<SpriteRenderer> ().sortingOrder) >= 30) {
												Symbols [i].GetComponent<SpriteRenderer> ().sortingOrder = 30 + (temp - i);
										} else {
												Symbols [i].GetComponent<SpriteRenderer> ().sortingOrder = 20 + (temp - i);
										}
								}

								Symbols [i].transform.localPosition = SymbolPos [i];
						}
				}
				    
	
	public override int GetReelStripSymbol()
	{
        // ReelStripPos advances on every call, even when a later branch replaces the symbol.
        int symbol = game.ConstReel[ID][(ReelStripPos++) % game.ConstReel[ID].Length];

        if (game.InResult) {
						// The stacked data is read at the already-advanced position, wrapped to 60
						// entries.
						symbol = (game as DRSlot).StackReel [ID, ReelStripPos % 60];
						if ((game as DRSlot).isScatterReel) {
								symbol = 2048;
						}

						// A stack symbol of -1 or less leaves the earlier choice in place, and
						// this override wins over the scatter value.
						if (InStop && MinimumRotateDistance < game.MinimumRotateDistance && (game as DRSlot).StackSymArray [ID] > -1) {			
								symbol = (game as DRSlot).StackSymArray [ID];					
						}
				}
	
        return symbol;
    }

	public void visibleSymbol(int index){
		Symbols [0].SetActive (false);
	}
	/// <summary>
	/// Sets where the next GetReelStripSymbol call reads the strip.
	/// </summary>
	public int setReelStripPos{
		set{ReelStripPos = value;}
	}
}
}
