/*
 * Popup asking whether to give up and return to the lobby. Yes sends a GiveUP request to the
 * server and, on success, hides the popup and moves to the lobby. No just hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CToLobbyLayer : SytaTo.CPopupLayer
{
    public CToLobbyLayer()
    {

    }

    void Start()
    {
        InitButtons();
    }

    void Update()
    {

    }

    private void InitButtons()
    {
        Button okBtn = SytaTo.ObjectUtil.Find(gameObject, "BT_YES", true).GetComponent<Button>();
        okBtn.onClick.AddListener(OnYesClick);

        Button cancelBtn = SytaTo.ObjectUtil.Find(gameObject, "BT_No", true).GetComponent<Button>();
        cancelBtn.onClick.AddListener(delegate {
            Hide(false);
        });
    }

    void OnYesClick()
    {
        SytaTo.CWebProtocol.GiveUP().Call(SuccessServerCallback, ErrorServerCallback, false);        
    }

    void SuccessServerCallback(JsonData data)
    {
        Hide(true);
        SytaTo.CTopScene.Instance.ToLobby();
    }

    /// <summary>
    /// A server error leaves the popup open and unchanged.
    /// </summary>
    void ErrorServerCallback(string obj)
    {
        
    }
}
