/*
 * Drives one reel's spin, stop and bounce, swapping symbol sprites as the strip scrolls. Spin
 * restores the reel's sprite objects and starts UpdateReel, which moves the reel down. Each time
 * the reel passes one symbol height, UpdateReel shifts the sprites and feeds in the next strip
 * symbol from CSlot.ConstReel. ApplyResult must set FinalValues before Stop. The stop phase feeds
 * those values in, damps the position and calls ReelBounceDN. After the bounce tween,
 * DNBounceComplete swaps in pooled symbol instances for the result.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace SytaTo.Slot{

public class CReel : MonoBehaviour {
	protected Transform tr;
	
	protected CSlot game;
	
	[HideInInspector]
	public bool InSpin = false;
	[HideInInspector]
	public bool InStop = false;
	
	public int ID;

	protected int ReelStripPos;
	public Vector3[] SymbolPos;
	
	public GameObject[] Symbols;
	protected GameObject[] _tmpSymbols;

	[HideInInspector] public int[] FinalValues;
	
	public float BreakY;
	
	public float Speed;
	
	public float BreakAcceleration = 700;
	public float Acceleration = 3000;
	public float SpeedMax = 2000;
	
	public float MinimumRotateDistance;

	public bool bSlotIndicateFirst = false;

	public int StopOffset;
	public int[] RealtimeValues;
	
	public static int REEL_STATE_SPIN = 1, REEL_STATE_BOUNCE_UP = 2, REEL_STATE_BOUNCE_DN = 3, REEL_STATE_STOPPING = 4, REEL_STATE_STOP=0;
	private int _state = REEL_STATE_STOP;

	protected int _curFrames;

	public float UpBounceY;

	protected IEnumerator updateReel;

	public GameObject[] TmpSymbols {
		get {
			return _tmpSymbols;
		}
		set {
			_tmpSymbols = value;
		}
	}

	protected int State{
		get { return _state; }
		set	{ _state = value; }
	}

	public virtual void Awake(){
		this.useGUILayout = false;
		tr = transform;
		
		game = CSlot.Instance;
		updateReel = UpdateReel();
		
		// Symbols holds RowCount rows plus one entry slot at index RowCount; TmpSymbols parks the
		// row objects while pooled instances stand in for them after a stop.
		TmpSymbols = new GameObject[Symbols.Length-1];
	}

	void Start(){
		BreakAcceleration		= game.BreakAcceleration;
		Acceleration			= game.Acceleration;
		SpeedMax				= game.SpeedMax;
	}

	public virtual IEnumerator UpdateReel () {
		float symSize = (float)game.SymbolSizePlusMargin/100f;

		while (State != REEL_STATE_BOUNCE_DN) {
			// So our behaviours kick in even if framerate is low
			float dt = Mathf.Min(Time.deltaTime, 0.03f);
			
			float yPos = tr.localPosition.y;
			
			if(InStop && MinimumRotateDistance <= 0){
				Speed = SpeedMax;
				float dy = Speed * dt;
				yPos -= dy;
				
				BreakY -= dy;
				
				//if there are more final symbols reposition
				if(StopOffset < game.RowCount+1) {
					// With RowCount 3, the first four wraps feed FinalValues 0, 1 and 2 and then
					// one strip symbol. Since each shift moves sprites down one index, the results
					// end at indices 0 to 2 in order, and StopOffset reaches 4, which starts the
					// damping branch.
					if(yPos < -symSize) {
						
						yPos += symSize;
						BreakY += symSize;
						
						if(StopOffset < game.RowCount) {
							SymbolShiftDown(FinalValues[StopOffset], true);
						}
						else {
							SymbolShiftDown(GetReelStripSymbol());
						}
						StopOffset++;
					}
				} else {
					// BreakY keeps falling after the last wrap. The reel first follows it down to
					// -DampingHeight and then mirrors back up: with DampingHeight 0.2 and BreakY
					// -0.3, y is -0.1, and y reaches 0 at twice the damping height.
					if(BreakY < -(game.DampingHeight*2f)) {
						
						yPos -= UpBounceY;
						InStop = false;
						ReelBounceDN();
						
					} else if(BreakY < -(game.DampingHeight)) {
						//bouncing down amount
						yPos = 2f * -game.DampingHeight  - BreakY;
					} else {
						//bouncing up amount
						yPos = BreakY;
					}
				}
			} else{
			
				Speed = SpeedMax;
				float dy = Speed * dt;
				yPos -= dy;
				
				// Reel 0 gets a distance of 0 in Spin and the other reels get
				// game.MinimumRotateDistance, so those reels keep spinning that far after Stop
				// before their results are fed in.
				if(InStop) MinimumRotateDistance				-= dy;
				
				if(yPos < -symSize) {
					yPos += symSize;
					SymbolShiftDown(GetReelStripSymbol());
				}
			}
			// Translate moves by an offset, so the target y is turned into a delta from the
			// current position.
			yPos -= tr.localPosition.y;
			tr.Translate(0, yPos, 0);
			
			yield return null;
		}
	}
	public virtual void ReelBounceDN() {
		SoundPlayer.Instance.SoundPlayByName( "ReelStop", 0.0f);
		// Clears "IsMove" on this reel's background animator for whichever frame is shown: the
		// default frame when it is active, otherwise the free spin frame.
		if (game.DefaultFrame && game.DefaultFrame.activeSelf) {
			if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG [ID]) {
				game.DefaultReelBG [ID].SetBool ("IsMove", false);
			}
		} else {
			if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG [ID]) {
				game.FreeSpinFrameReelBG [ID].SetBool ("IsMove", false);
			}
		}
		
		// This state ends the UpdateReel loop; the tween then settles the reel, and
		// DNBounceComplete runs when it finishes.
		State = REEL_STATE_BOUNCE_DN;
		StopCoroutine(updateReel);
		tr.DOLocalMoveY( UpBounceY * -0.6f, 0.1f).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
	}

	public virtual int GetReelStripSymbol(){
		return game.ConstReel[ID][ReelStripPos++ % game.ConstReel[ID].Length];
	}

	public int GetPosReelStripSymbol(int pos){
		return game.ConstReel[ID][pos % game.ConstReel[ID].Length];
	}

	public virtual void SetSymbolRandom(){
		int rand = Random.Range(0, game.ConstReel[ID].Length);
		ReelStripPos = rand;
		for(int symbol = 0; symbol < game.RowCount + 1; symbol++) {
			int value = game.ConstReel[ID][(symbol + rand) % game.ConstReel[ID].Length];
			SetSymbol(symbol, value, true);
			RealtimeValues[symbol] = value;
		}
	}

	/// <summary>
	/// Only swaps the sprite on the existing object, using the blurred sprite while game.isBlurReel
	/// is set unless lastSym is true. If the lookup throws, the sprite for code 1 is shown while
	/// RealtimeValues still records Value.
	/// </summary>
	public virtual void SetSymbol(int y, int Value, bool lastSym = false) {
		RealtimeValues[y] = Value;
		try {
			if (game.isBlurReel && !lastSym) {
				Symbols [y].GetComponent<SpriteRenderer> ().sprite = CObjectPool.getSprite (game.GetBlurSymbolByCode (Value).prfab);
			} else {
				Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
			}
		} catch {
			Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(1).prfab);										
		}
	}

	public virtual void ChangeSymbol(int y, int Value, bool lastSym=false) {
		RealtimeValues[y] = Value;
		try{
			GameObject temp = CObjectPool.Spawn (game.GetSymbolByCode(Value).prfab, tr, SymbolPos[y]);
			Symbols[y] = temp;
		} catch {
			GameObject temp = CObjectPool.Spawn (game.GetSymbolByCode(1).prfab);
			temp.transform.SetParent (tr);
			temp.transform.localScale = Vector3.one;
			temp.transform.localPosition = SymbolPos[y];
			Symbols[y] = temp;
			Symbols[y].transform.localScale = Vector3.one;
		}
	}

	public void SymbolScaleReset () {
		for (int symbol = 0; symbol < game.RowCount + 1; symbol++) {
			Symbols[symbol].transform.localScale = Vector3.one;
		}
	}

	public virtual void SymbolShiftDown(int addedValue, bool force=false) {
		for(int symbol = 0; symbol < game.RowCount + 1; symbol++) {
			if(symbol == game.RowCount) {
				SetSymbol(symbol, addedValue, force);
			} else {
				// Each slot takes the sprite of the next higher index, and every object is snapped
				// back to its fixed slot position.
				Symbols[symbol].GetComponent<SpriteRenderer>().sprite = Symbols[symbol + 1].GetComponent<SpriteRenderer>().sprite;
			}
			Symbols[symbol].transform.localPosition = SymbolPos[symbol];

		}
	}

	public virtual void Spin() {
		ChangeReel(true);

		//begin rotation
		BreakY = 0;
		Speed = 0;
		
		if(ID == 0) MinimumRotateDistance	= 0;
		else		MinimumRotateDistance	= game.MinimumRotateDistance;

		bSlotIndicateFirst = false;
		StopOffset = 0;
		
		Vector3 tmpVec = tr.localPosition;
		tmpVec.y = 0f;
		tr.localPosition = tmpVec;
		
		SetSymbol(game.RowCount, GetReelStripSymbol());

		InSpin = true;
		InStop = false;

		// No bounce-up animation runs; BounceComplete at once switches to SPIN and starts the
		// coroutine.
		State = REEL_STATE_BOUNCE_UP;
		BounceComplete();
	}

	public virtual void ChangeReel(bool start){
		// At spin start, pooled result instances return to the pool and the parked objects come
		// back, while slots never parked only get their sprite refreshed. At stop, the row objects
		// are hidden and parked, pooled instances for FinalValues take their place, and the entry
		// slot is hidden.
		if(start){
			for(int i=0;i<TmpSymbols.Length;i++){
				if(TmpSymbols[i] == null){
					if( RealtimeValues.Length > i ){
						SetSymbol(i, RealtimeValues[i]);
					}
				}else{
					CObjectPool.Unspawn(Symbols[i]);
					Symbols[i] = TmpSymbols[i];
					Symbols[i].SetActive(true);
					SetSymbol(i, FinalValues[i]);
					TmpSymbols[i] = null;
				}
			}

			if( Symbols.Length == TmpSymbols.Length+1 ) Symbols[FinalValues.Length].SetActive(true);
		} else{
			for(int i = 0; i < FinalValues.Length; i++) {
				TmpSymbols[i] = Symbols[i];
				TmpSymbols[i].SetActive(false);
				Symbols[i] = null;
				ChangeSymbol(i, FinalValues[i]);
			}
			
			if( Symbols.Length == FinalValues.Length+1 ) Symbols[FinalValues.Length].SetActive(false);
		}
	}
	
	protected virtual void DNBounceComplete() {
		ChangeReel(false);

		InSpin = false;
		InStop = false;
		
		State = REEL_STATE_STOP;
	}
	protected void BounceComplete() {	
		State = REEL_STATE_SPIN;
		StartCoroutine(updateReel);
	}
	
	public virtual void ApplyResult(int[] values) {
		FinalValues = values;
	}

	public void Stop() {
		// Ignored outside the SPIN state; BreakY starts from the current offset, so the damping is
		// measured from here.
		if(State == REEL_STATE_SPIN){
			State = REEL_STATE_STOPPING;
			InStop = true;
			BreakY = tr.localPosition.y;
		}
	}

	/// <summary>
	/// True before the first spin and after the bounce tween ends; PreCompleted is also true as
	/// soon as the bounce down has started.
	/// </summary>
	public bool Completed(){
	  if(!InStop && !InSpin) return true;
	  return false;
	}

	public bool PreCompleted(){
	 bool complete = false;
	  
	  if(State == REEL_STATE_BOUNCE_DN){ 
	  complete = true;
	  }else{
	  complete = false;
	  }
	  
	  if(complete == false){
	   if(!InStop && !InSpin){
	   complete = true;
	   }else{
	   complete = false;
	   }
	  
	  }
	  return complete;  
	}
}
}
