/*
 * Popup confirming sign-out. The sign-out button calls the login manager's Logout, and the cancel
 * button closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CSignOutLayer : CPopupLayer
    {
        // Use this for initialization
        void Start()
        {
            Button btnSignin = ObjectUtil.Find(this.gameObject, "BT_SignOut", true).GetComponent<Button>();
            btnSignin.onClick.AddListener(OnButtonSignOut);

            Button btnSkip = ObjectUtil.Find(this.gameObject, "BT_Cancel", true).GetComponent<Button>();
            btnSkip.onClick.AddListener(OnButtonClose);
        }

        private void OnButtonSignOut()
        {
            CLoginManager.Instance.Logout();
        }
    }
}
