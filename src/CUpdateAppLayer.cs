/*
 * Popup prompting an app update, with a forced view that offers only Update and an optional view
 * that offers Update or Later. Start wires the buttons of both views and picks one view from
 * GameUser's update flags. Update logs the event and opens the store page. Later replaces the
 * scene with the lobby.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    public class CUpdateAppLayer : CPopupLayer
    {
        public CUpdateAppLayer()
        {
        }

        // Use this for initialization
		void Start () {
            GameUser gameUser = GameUser.Instance;

            GameObject freeObj = ObjectUtil.Find(this.gameObject, "Free", true);
            Button btnFreeLater = ObjectUtil.Find(freeObj, "FreeBT_Later", true).GetComponent<Button>();
            Button btnFreeUpdate = ObjectUtil.Find(freeObj, "FreeBT_Update", true).GetComponent<Button>();
            btnFreeLater.onClick.AddListener(OnButtonLater);
            btnFreeUpdate.onClick.AddListener(OnButtonUpdate);

            GameObject mustObj = ObjectUtil.Find(this.gameObject, "Must", true);
            Button btnMustUpdate = ObjectUtil.Find(mustObj, "MustBT_Update", true).GetComponent<Button>();
            btnMustUpdate.onClick.AddListener(OnButtonUpdate);

            // A forced update shows only the must view, so no Later button can be reached.
            if (gameUser.UpdateVersionForce)
            {
                mustObj.SetActive(true);
                freeObj.SetActive(false);
            }
            else
            {
                // When the check below fails, both views keep the active states they already had.
                int deviceKind = (int)PlatformInfo.GetDeviceKind();
                // The optional view is switched on only when the device kind matches the store id
                // and the supported version compares after "1.3.4". The comparison is numeric,
                // part by part.
                System.Version supportVersion;
                // For example, a supported version of "1.10.0" passes because 10 exceeds 3.
                // "1.3.4" itself does not pass, and a string that does not parse also fails.
                if (deviceKind == gameUser.UpdateStoreId && System.Version.TryParse(gameUser.SupportVersion, out supportVersion) && supportVersion > new System.Version("1.3.4"))
                {
                    mustObj.SetActive(false);
                    freeObj.SetActive(true);
                }
            }
        }

        public void OnButtonUpdate()
        {
            AppLogEvent.Instance.AppUpdateEvent("1.3.4", GameUser.Instance.SupportVersion);
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.slots");
        }

        public void OnButtonLater()
        {
            CSceneManager cSceneManager = CSceneManager.Instance;
            cSceneManager.ReplaceLobbyScene(null, true);
        }

    }
}
