/*
 * Confirmation popup whose BT_OK button, wired in Start, closes it through the inherited
 * OnButtonClose handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SytaTo
{
public class CSupportSuccessLayer : CPopupLayer
{
    // Use this for initialization
	void Start () {
        Button closeBtn = ObjectUtil.Find(this.gameObject, "BT_OK").GetComponent<Button>();
        closeBtn.onClick.AddListener(OnButtonClose);
    }
	
}

}
