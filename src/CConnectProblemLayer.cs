/*
 * Popup whose OK button sends a player in a game (positive GameKind) back to the lobby after
 * clearing spin data and stopping sound. Any other GameKind just hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// Webclient 서버에 문제가 발생한 경우 (팝업이 제거되서 현재는 사용되지 않음.)
    /// </summary>
	public class CConnectProblemLayer : CPopupLayer
	{
		private const string LOG_TAG = "ConnectionProblemLayer";

		public CConnectProblemLayer()
		{
		}

		void Start()
		{
			GameObject obj = ObjectUtil.Find(this.gameObject, "BT_OK", true);
			Button okBtn = obj.GetComponent<Button>();
			okBtn.onClick.AddListener(OnButtonReconnect);
		}

		void OnButtonReconnect()
		{
			// Negative and zero GameKind both end in Hide(false). Only a positive value changes
			// scenes, and the target is the lobby rather than the login scene.
			if (CGameManager.Instance.GameKind > 0)
			{
				CGameManager.Instance.ClearSpinData();
				SoundPlayer.Instance.MusicStop();
				SoundPlayer.Instance.StopAllEffect();
				CSceneManager.Instance.ReplaceLobbyScene(null, true);
			}
			else if (CGameManager.Instance.GameKind < 0)
			{
				Hide(false);
			}
			else
			{
				Hide(false);
			}
		}
	}
}
