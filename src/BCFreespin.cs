/*
 * Shows one popup that, by type code, is a free-spin intro, a coin-bonus panel, an extra-spins
 * panel, or an end-of-free-spins total or fail panel. Callers use the static Show, which runs init
 * either after 2 seconds (types 8 and 9) or at once; init enables the object and picks the panel,
 * sounds and lifetime fLife. Update counts fAge up while the object is active and calls Hide once
 * it passes fLife. Hide turns every panel off and hands control back to the game or the slot
 * according to Type. Start must run before Show, since it sets the static instance.
 */
using UnityEngine;
using SytaTo;
using SytaTo.Slot;

public class BCFreespin : MonoBehaviour {
	/// <summary>
	/// Set in Start; the static Show reaches the popup only through this.
	/// </summary>
	private static BCFreespin instance;
	public GameObject intro;
	public GameObject totalwin;
	public GameObject fail;
	public GameObject more;
	public GameObject bonus;
	int Type = -1;
	int choice = -1;
	/// <summary>
	/// Seconds since init; init resets it so each showing gets its full fLife.
	/// </summary>
	float fAge = 0f;
	float fLife = 5f;
	ImageFont ScoreText;
	// Use this for initialization
	void Start () {
		instance = this;

		GameObject obj = ObjectUtil.Find (this.gameObject, "ScoreNum", true);
		ScoreText = obj.GetComponent<ImageFont> ();
		// Hidden right after the lookup, so Update does not run until init activates the object.
		gameObject.SetActive (false);
		
		intro.SetActive (false);
		totalwin.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		fAge += Time.deltaTime;
		if (fAge > fLife) {
			Hide ();
		}
	}

	public void init(int type){
		
		// Lifetimes below: 2.5 s for the intro (8), 2.635 s for the coin bonus (1), 2 s for extra
		// spins (9), 5 s for any other code.
		fAge = 0f;
		Type = type;

		gameObject.SetActive (true);
		if (Type == 8) { //프리스핀 인트로
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide ();
			fLife = 2.5f;

			SoundPlayer.Instance.SoundPlayByName ("FreeGame_Popup");
			SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 5f, true);
			((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).stopSymbolAni ();
				
			intro.SetActive (true);
			more.SetActive (false);
			totalwin.SetActive (false);
			fail.SetActive (false);
			bonus.SetActive (false);
		}else if (Type == 1) { //코인 보너스
			fLife = 2.635f;
			SoundPlayer.Instance.SoundPlayByName ("CoinBonusPopup");
			intro.SetActive (false);
			more.SetActive (false);
			totalwin.SetActive (false);
			fail.SetActive (false);
			bonus.SetActive (true);
		} else if (Type == 9) { //추가 프리스핀 멤버십 확률에 의해
			fLife = 2f;
			SoundPlayer.Instance.SoundPlayByName ("MoreGame_Popup");
			intro.SetActive (false);
			more.SetActive (true);
			totalwin.SetActive (false);
			fail.SetActive (false);
			bonus.SetActive (false);
		} else { // 프리스핀  승리 실패
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide ();
			fLife = 5f;

			SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");

			// Removes the saved FreespinIndex key once the end panel is shown.
			if (PlayerPrefs.HasKey ("FreespinIndex")) {
				PlayerPrefs.DeleteKey ("FreespinIndex");
			}

			intro.SetActive (false);
			bonus.SetActive( false);
			// The total win panel appears only for a positive free-spin total; a total of zero
			// shows the fail panel.
			if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0) {
				SoundPlayer.Instance.SoundPlayByName ("TotalWin_Popup");
				totalwin.SetActive (true);
				fail.SetActive (false);
				// The format groups thousands and drops decimals, e.g. 1234567 shows as 1,234,567
				// under a culture with comma grouping.
				string appendZero="#,##0";
				ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(appendZero);
			} else {
				fail.SetActive (true);
				totalwin.SetActive (false);
			}
		}
	}

	public void ClickFreeGame(int val){
		
		SoundPlayer.Instance.SoundPlayByName ("FreeGame_Select");
		choice = val;
		// Hide runs 1.5 s later unless the fLife timeout in Update reaches it first.
		Invoke ("Hide", 1.5f);
		SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 1f, true);
	}

	public void Hide()
	{
		// Drops a pending Hide from ClickFreeGame so the popup is not closed a second time.
		CancelInvoke ("Hide");
		gameObject.SetActive (false);
		intro.SetActive (false);
		totalwin.SetActive (false);
		fail.SetActive (false);
		bonus.SetActive (false);
		more.SetActive( false);
		
		if (Type == 8) {
			SpinData data = CGameManager.Instance.CurrentSpinData;
			// The counter starts at the first spin, e.g. freespin 10 gives "1/10".
			SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;

			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow ();

			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide (Type);
		} else if (Type == 1) {
			((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).stopBonusSymbolAni (1);

			((BCGame)SingletonMonoBehaviour<CGame>.Instance).bannerOnOff (false);
			((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).IsBonus = true;
			((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).setDimmed (false);
			((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).initCoinImgFont ();
			
			// The coin animation starts 1 second after the bonus panel closes; this path does not
			// call OnEffectHide.
			DG.Tweening.DOVirtual.DelayedCall (1, ((BCSlot)SingletonMonoBehaviour<CSlot>.Instance).CoinAnimation);
		} else {
			SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");
			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide (Type);
		}
	}

	public static void Show(int type){
		// Types 8 and 9 first sound the scatter alert and draw its pay line, then wait 2 seconds
		// before the popup appears.
		if (type == 8 || type == 9) {
			SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound ();
			SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine ();
			DG.Tweening.DOVirtual.DelayedCall (2, delegate() {
				instance.init(type);
			});
		} else {
			instance.init (type);
		}
	}
}
