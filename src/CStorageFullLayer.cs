/*
 * Notice popup whose only wired button, OK, closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CStorageFullLayer : CPopupLayer
    {
        void Start()
        {
            Button btnOk = ObjectUtil.Find(this.gameObject, "BT_OK", true).GetComponent<Button>();
            btnOk.onClick.AddListener(OnButtonClose);
        }
    }
}
