/*
 * Popup whose OK button either leaves a running game for the login scene, after clearing spin data
 * and stopping all sound, or just hides itself when no game is running.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// 연결 오류 팝업 (팝업이 제거가 된 상태이므로 사용되지 않음.)
    /// </summary>
	public class CConnectErrorLayer : CPopupLayer
	{
		public CConnectErrorLayer()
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
			// Only a positive GameKind triggers the reset and scene change. Zero or negative only
			// hides the popup.
			if (CGameManager.Instance.GameKind > 0)
			{
				CGameManager.Instance.ClearSpinData();
				SoundPlayer.Instance.MusicStop();
				SoundPlayer.Instance.StopAllEffect();
                CSceneManager.Instance.ReplaceLoginScene(null);
            }
			else
			{
				Hide(false);
			}
		}

	}
}
