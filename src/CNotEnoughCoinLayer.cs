/*
 * Popup whose BT_OK button, wired in Start, sends the player back to the lobby through
 * CTopScene.ToLobby.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo
{
    public class CNotEnoughCoinLayer : CPopupLayer
    {

        private void Start()
        {
            Button btnok = ObjectUtil.Find(gameObject, "BT_OK").GetComponent<Button>();
            btnok.onClick.AddListener(OnButtonReconnect);
        }

        private void OnButtonReconnect()
        {
            CTopScene.Instance.ToLobby();
        }
    }
}
