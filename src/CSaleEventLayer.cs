/*
 * Announces a sale in a popup whose go button opens the store popup, passing on this popup's
 * initial-popup state. As an initial popup, this one is deactivated and handed to the store as its
 * parent together with its close callback; otherwise it is simply hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// 세일 이벤트 팝업.
    /// </summary>
    public class CSaleEventLayer : CPopupLayer
    {
        private void Start()
        {
            Button storeBtn = ObjectUtil.Find(this.gameObject, "BT_Go", true).GetComponent<Button>();
            storeBtn.onClick.AddListener(OnButtonGo);
        }

        protected override void OnShow()
        {
            SoundPlayer.Instance.SoundPlayByName("OpenToAll");
        }

        protected override void OnShowAfter()
        {
            ShowBG(true);
        }

        /// <summary>
        /// 버튼_상점 이동.
        /// </summary>
        void OnButtonGo()
        {
            ShowBG(false);
            // The background goes off first. OnShowAfter turns it back on whenever this popup
            // appears.
            CStoreLayer popup = CPopupManager.Instance.CreateStorePopup_AOS(CTopScene.Instance.PopUI, this.InitialPopup);
            if (popup != null)
            {
                if(this.InitialPopup == true)
                {
                    this.gameObject.SetActive(false);
                    popup.InitialPopup = this.InitialPopup;
                    popup.SetParentLayer(this);
                    popup.SetCloseCallback(this.GetCloseCallback());
                }
                else
                {
                    Hide(true);
                }
                popup.Show(CTopScene.Instance.PopUI);
            }
        }
    }
}
