using UnityEngine;
namespace SytaTo.Slot
{
	/// <summary>
	/// 프리스핀 관리.
	/// 프리스핀을 보여줌.
	/// </summary>
	public class BEFreespin : MonoBehaviour
	{
		public GameObject intro;
		/// <summary>
		/// 토탈윈 오브젝트
		/// </summary>
		public GameObject totalwin;
		/// <summary>
		/// 실패 메시지.
		/// </summary>
		public GameObject fail;
		/// <summary>
		/// 더많은 게임.
		/// </summary>
		public GameObject more;
		
		/// <summary>
		/// Seconds since the current popup opened; Update hides the popup once this passes fLife.
		/// </summary>
		float fAge;
		/// <summary>
		/// Popup type. 9 is the free-spin intro, 10 the extra-spins notice, anything else the
		/// result; -1 until the first init, so Hide before any Show takes neither branch.
		/// </summary>
		int Type = -1;
		float fLife = 5.0f;
		
		static BEFreespin instance;

		ImageFont freeSpinCnt;
		ImageFont totalWinScore;
		ImageFont moreGameCnt;

		void Start ()
		{
			// Show is static and goes through this field, so calling Show before Start has run on
			// this object would dereference null.
			instance = this;	// 객체 저장. 정적 호출지원
			// Deactivating here stops Update, so the lifetime timer only runs while a popup is
			// shown.
			gameObject.SetActive(false);
			intro.SetActive(false);
			totalwin.SetActive(false);
			more.SetActive(false);
			freeSpinCnt = ObjectUtil.Find(intro, "Value", true).GetComponent<ImageFont>();
			freeSpinCnt.text = "10";
			totalWinScore = ObjectUtil.Find(totalwin, "Value", true).GetComponent<ImageFont>();
			moreGameCnt = ObjectUtil.Find(more, "Value", true).GetComponent<ImageFont>();
		}
		
		void Update ()
		{
			fAge += Time.deltaTime;
			if (fAge > fLife)
				Hide();
		}
		/// <summary>
		/// 프리스핀 보여주기
		/// </summary>
		/// <param name="type"></param>
		public static void Show (int type)
		{
			instance._show (type);
		}
		/// <summary>
		/// 프리스핀을 보여주기
		/// 스캐터 보상인 경우. 패이라인을 보여준후 축하 팝업을 보여줌
		/// </summary>
		/// <param name="type">Type.</param>
		public void _show (int type)
		{
			if (type == 9)
			{// 스캐터 보상
				// 프리스핀 경조사 스타트
				SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
				SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
				// The scatter payline plays for 1.5 seconds before the intro popup opens; the
				// sound below starts right away, not after the delay.
				DG.Tweening.DOVirtual.DelayedCall (1.5f, () =>{
					instance.init (type);		// 1.5초후에 팝업을 보여줌
				});
				playFreeGmaeSound ();
			}
			else
				instance.init (type);
		}

		void playFreeGmaeSound()
		{
			SoundPlayer.Instance.SoundPlayByName("Free game popup", 0.0f, false);
		}

		/// <summary>
		/// Init the specified type.
		/// 프리스핀을 타입에 알맞게 처리
		/// 9: 시작
		/// 10: 추가 된 프리 게임 횟수에 대해서
		/// 그 외: 결과
		/// </summary>
		/// <param name="type">Type.</param>
		public void init(int type)
		{
			fAge = 0.0f;
			Type = type;
			gameObject.SetActive(true);
			SpinData lastData = CGameManager.Instance.CurrentSpinData;
			if (Type == 9)
			{
				// The intro closes after 2.5 seconds, and its Hide is what starts the free spins.
				fLife = 2.5f;
				intro.SetActive(true);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(false);
			}
			else if (Type == 10)
			{
				SoundPlayer.Instance.SoundPlayByName("MoreGame_Popup", 0.0f, false);
				fLife = 3.0f;
				intro.SetActive(false);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(true);
				// Shows the count the server sent for this spin, not a count kept on the client.
				moreGameCnt.text = lastData.rependingcnt.ToString();
			}
			else
			{
				fLife = 5.0f;
				SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
				if (PlayerPrefs.HasKey ("FreespinIndex"))
				{
					// Clears the saved free-spin position once the result popup opens.
					PlayerPrefs.DeleteKey ("FreespinIndex");
				}
				intro.SetActive(false);
					if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
					{
						// The popup closes a little before the 5 second count would end.
						fLife = 4.58f; // 카운팅이 5초 걸려서
						SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0.0f, false);
						// The free-game BGM stops only when the result popup opens, so it keeps
						// playing through the intro and extra-spin popups.
						SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
						totalwin.SetActive(true);
						fail.SetActive(false);
						more.SetActive(false);
						string strDecimalFormat = "#,##0";
							//활성화 되는 시점의 코인양이 변경될때 안바껴서 보여주고 있다.
							totalWinScore.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString (strDecimalFormat);
					}
					else
					{
						SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
						totalwin.SetActive(false);
						fail.SetActive(true);
						more.SetActive(false);
					}
			}
		}

		/// <summary>
		/// 프리스핀 팝업을 감추기.
		/// </summary>
		public void Hide ()
		{
			gameObject.SetActive(false);
			intro.SetActive(false);
			totalwin.SetActive(false);
			fail.SetActive(false);
			more.SetActive(false);

			if (Type == 9)
			{
				SpinData lastData = CGameManager.Instance.CurrentSpinData;
				// The counter starts at 1 out of the server's free-spin total.
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + lastData.freespin;
				SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

				// StartFreeSpin waits for the intro to close, so the reels only turn after the
				// popup is gone.
				SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
			}
			else if (Type == 5) // 무료 게임 이후
			{
				SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
				SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
				SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
			}

			// Runs for every type so CGame can clear its effect state, even when neither branch
			// above ran.
			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
		}
	}

}
