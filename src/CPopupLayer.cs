/*
 * Base popup behaviour. Show stores the parent and background flags and activates the parent. It
 * builds the background and the close listener through OnInit, runs the OnShow and OnShowAfter
 * hooks around activation and marks the popup shown. Hide reverses this: it hides the background,
 * lets OnHide drop the close listener, shrinks a background popup to zero scale, runs the
 * activated-from-back callback and then HideCloseCallback. HideCloseCallback deactivates the
 * object, runs the close callback, clears the parent layer's shown state and runs the destroy
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo
{
    public class CPopupLayer : MonoBehaviour
    {
        private const string LOG_TAG = "PopupBaseLayer";

        public delegate void PopupCallback();

        /// <summary>
        /// Hide runs this callback before the close callbacks. Show replaces it with its own
        /// callback1 argument, so a value set by Init or SetActiveFromBackCallback is lost unless
        /// it is passed to Show again.
        /// </summary>
        protected PopupCallback OnActivatedFromBack;
        protected PopupCallback OnCloseCallback;
        protected PopupCallback OnDestroyCallback;

        protected GameObject _prefab;
        protected GameObject _popbg;
        protected GameObject _parObject;
        protected GameObject _closeBtn;
        protected Button _btnClose;
        protected bool _useBG;
        protected bool _useFade;
        protected bool _isShow;
        protected bool _selfDestroy;
        private bool _initialPopup = false;
        private CPopupLayer _parentLayer;

        public GameObject ParentObject
        {
            get { return _parObject; }
            set { _parObject = value; }
        }

        public CPopupLayer ParentLayer
        {
            get
            {
                return _parentLayer;
            }
            set
            {
                _parentLayer = value;
            }
        }

        public Button CloseButton
        {
            get
            {
                return _btnClose;
            }
        }

        public bool InitialPopup
        {
            get
            {
                return _initialPopup;
            }
            set
            {
                _initialPopup = value;
            }
        }

        public bool SelfDestroy
        {
            get
            {
                return _selfDestroy;
            }
            set
            {
                _selfDestroy = value;
            }
        }


        public void SetParentLayer(CPopupLayer parentLayer)
        {
            _parentLayer = parentLayer;
        }

        /// <summary>
        /// Only works after OnInit has found the close button object; until then _closeBtn is
        /// unset.
        /// </summary>
        public void SetCloseButtonActive(bool active)
        {
            _closeBtn.SetActive(active);
        }

        /// <summary>
        /// Stores only the prefab, parent and callbacks. The useBG argument is not stored; Show
        /// sets the background flag.
        /// </summary>
        public virtual void Init(GameObject prefab, GameObject parObject = null,
            bool useBG = true, PopupCallback activeCallback = null,
            PopupCallback closeCallback = null, PopupCallback destroyCallback = null)
        {
            _prefab = prefab;
            _parObject = parObject;

            OnActivatedFromBack = activeCallback;
            OnCloseCallback = closeCallback;
            OnDestroyCallback = destroyCallback;
        }

        protected virtual void OnInit()
        {
            // Each Show with a background creates a new PopBG child and moves it to first sibling,
            // so it draws behind the popup's other children.
            if (_useBG)
            {
                _popbg = CPopupManager.Instance.CreatePrefab(gameObject, "commonpop", "PopBG");
                _popbg.transform.SetAsFirstSibling();
            }
            // Adds the close listener on every Show. OnHide removes it again, so each show keeps
            // one listener.
            SetCloseClickListerner();
        }

        protected virtual void OnShow() { }
        protected virtual void OnShowAfter() { }

        public virtual void OnButtonClose()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            Hide();
        }

        public bool isActive()
        {
            return _isShow;
        }



        public void ShowBG(bool active)
        {
            if (_popbg != null)
            {
                _popbg.SetActive(active);
            }
        }

        protected virtual void SetCloseClickListerner()
        {
            // Unity's == treats destroyed objects as null, so this returns early for a destroyed
            // popup.
            if (this.gameObject == null)
            {
                return;
            }
            _closeBtn = ObjectUtil.Find(this.gameObject, "BT_Close");
            if (_closeBtn != null)
            {
                _btnClose = _closeBtn.GetComponent<Button>();
                if (_btnClose != null)
                {
                    _btnClose.onClick.AddListener(OnButtonClose);
                }
            }
        }

        public void SetActiveFromBackCallback(PopupCallback callback1)
        {
            OnActivatedFromBack = callback1;
        }

        public void SetCloseCallback(PopupCallback callback1)
        {
            OnCloseCallback = callback1;
        }

        public PopupCallback GetCloseCallback()
        {
            return OnCloseCallback;
        }

        public void SetDestroyCallback(PopupCallback callback2)
        {
            OnDestroyCallback = callback2;
        }

        /// <summary>
        /// Waits on realtimeSinceStartup, so the delay still passes when Time.timeScale is 0.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float time)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
            yield break;
        }

        public IEnumerator showPopup()
        {
            yield return StartCoroutine(WaitForRealSeconds(0.8f));
        }

        public virtual void Show(GameObject parObject, bool useBG = true, float dealyAutoClose = 0, PopupCallback callback1 = null, bool useFade = false)
        {
            _parObject = parObject;
            _useBG = useBG;
            _useFade = useFade;
            OnActivatedFromBack = callback1;

            if (parObject != null)
            {
                parObject.SetActive(true);
            }
            // The popup stays inactive while OnInit and OnShow run and is activated afterwards.
            this.gameObject.SetActive(false);
            OnInit();
            OnShow();
            if (_useBG)
            {
                ShowBG(true);
                gameObject.SetActive(true);
                gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                gameObject.SetActive(true);
                // Auto-close only applies without a background. After the delay it calls
                // HideCloseCallback directly and skips Hide, so OnHide and the activated-from-back
                // callback do not run.
                if (dealyAutoClose > 0)
                {
                    DOVirtual.DelayedCall(dealyAutoClose, HideCloseCallback);
                }
            }
            OnShowAfter();
            _isShow = true;
        }

        protected virtual void OnHide()
        {
            if (_btnClose != null)
            {
                _btnClose.onClick.RemoveListener(OnButtonClose);
            }
        }

        public virtual void Hide(bool noDelay = false)
        {
            ShowBG(false);
            OnHide();
            if (_useBG)
            {
                if (gameObject != null)
                {
                    // Zero scale hides a background popup; Show sets the scale back to 1.
                    gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
                }
            }
            if (OnActivatedFromBack != null)
            {
                OnActivatedFromBack();
            }
            HideCloseCallback();
        }

        /// <summary>
        /// Called on a parent layer from HideCloseCallback: it marks that layer not shown and
        /// deactivates it.
        /// </summary>
        private void SetHideStatus()
        {
            _isShow = false;
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                if (_useBG)
                {
                    gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
                }
            }

        }

        public void HideCloseCallback()
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }

            if (OnCloseCallback != null)
            {
                OnCloseCallback();

                // The parent is closed only when a close callback exists. The link is then
                // cleared, so this happens once.
                if (_parentLayer != null)
                {
                    _parentLayer.SetHideStatus();
                    _parentLayer = null;
                }
            }
            if (OnDestroyCallback != null)
            {
                OnDestroyCallback();
            }
            // Reset whether or not any callbacks were set.
            _isShow = false;
            _initialPopup = false;
        }
    }
}
