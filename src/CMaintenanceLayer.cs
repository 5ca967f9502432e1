/*
 * Maintenance notice that toggles an extra UI object passed to Init. Showing the popup activates
 * that object, and both the OK button and close deactivate it before the base close runs.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CMaintenanceLayer : CPopupLayer
    {
        private GameObject _popUI;

        public CMaintenanceLayer() :
            base()
        {
        }

        // Use this for initialization
        void Start()
        {
            Button okBt = ObjectUtil.Find(gameObject, "BT_OK", true).GetComponent<Button>();
            okBt.onClick.AddListener(OnButtonClose);
        }

        public void Init(GameObject popUI)
        {
            // Must be called before the popup is shown or closed, because both paths use _popUI
            // without a null check.
            _popUI = popUI;
        }

        protected override void OnShow()
        {
            _popUI.SetActive(true);
        }

        public override void OnButtonClose()
        {
            _popUI.SetActive(false);
            base.OnButtonClose();
        }
    }
}
