/*
 * Popup for a lost web client connection. Its OK button resets to the login scene every time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// Webclient 연결 끊김에 대한 팝업
    /// </summary>
    public class CConnectLostLayer : CPopupLayer 
	{
		public CConnectLostLayer()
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
            // The loading layer is shown first, so it covers the screen while game state is
            // cleared, sound stops and the login scene replaces the current one.
            CSceneManager.Instance.ShowLoadingLayer(true);
            CGameManager.Instance.ClearAll();
			SoundPlayer.Instance.MusicStop();
			SoundPlayer.Instance.StopAllEffect();
			CSceneManager.Instance.ReplaceLoginScene(null);
        }
	}
}
