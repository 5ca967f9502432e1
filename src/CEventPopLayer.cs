/*
 * Shows a downloaded event image whose click action depends on the web item's target. NEWSLOT
 * scrolls the lobby to the first slot marked NEW, or opens the market when a newer version exists.
 * SALE opens the store popup, and anything else closes the popup. Init wires the buttons, the
 * daily check toggle and the image download. Show starts a coroutine that keeps the popup
 * transparent and unscaled until the image has loaded and the popup is shown, then plays the open
 * sound and shows the background. The object's name holds the target, and the close button handler
 * reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// 이벤트 팝업
    /// </summary>
    public class CEventPopLayer : CPopupLayer
    {
        /// <summary>
        /// _item is the web item whose popup-check state the toggle reads and writes. _lobby
        /// supplies the page view used to scroll to a new slot.
        /// </summary>
        private WebItem _item = null;
        private CLobbyScene _lobby = null;

        private Image _popImg;
        /// <summary>
        /// Set only by LoadImage when it receives a non-null texture. ActiveState waits on this
        /// flag.
        /// </summary>
        private bool _imageDownload = false;

        public CEventPopLayer()
        {
        }

        public void Init(WebItem item, CLobbyScene scene)
        {
            _item = item;
            _lobby = scene;

            // Renaming the object to the target lets SetCloseClickListerner pick the close handler
            // by name.
            gameObject.name = item.target;
            GameObject toObj = ObjectUtil.Find(this.gameObject, "PopImg", true);
            _popImg = toObj.GetComponent<Image>();
            // The image starts fully transparent and becomes opaque in LoadImage once the texture
            // arrives.
            _popImg.color = new Color32(0, 0, 0, 0);

            _imageDownload = false;
            CImageManager.Instance.LoadNormalImage(item.resurl, _popImg, LoadImage);

            // The click handler sits on the PopImg object itself, so tapping the image performs
            // the target's action.
            Button okBtn = toObj.GetComponent<Button>();
            if (item.target == "NEWSLOT")
            {
                okBtn.onClick.AddListener(OnButtonNewSlot);
            }
            else if (item.target == "OPENTOALL")
            {
                okBtn.onClick.AddListener(OnButtonClose);
            }
            else if (item.target == "SALE")
            {
                okBtn.onClick.AddListener(OnButtonSale);
            }
            else
            {
                okBtn.onClick.AddListener(OnButtonClose);
            }

            // The check toggle stays hidden unless the views value is EVERYTIME.
            GameObject obj = ObjectUtil.Find(gameObject, "Check", true);
            obj.SetActive(false);

            Toggle check = obj.GetComponent<Toggle>();
            check.onValueChanged.AddListener(OnOneDayCheck);

            // ONCE marks the item as checked at once without showing the toggle. Any views value
            // other than ONCE or EVERYTIME leaves the toggle hidden and the check untouched.
            if (item.views == "ONCE")
            {
                _item.SetPopupCheck();
            }
            else if (item.views == "EVERYTIME")
            {
                obj.SetActive(true);
                // The listener is already registered, so the isOn assignment below calls
                // OnOneDayCheck again whenever it changes the toggle's value. This keeps the
                // stored state matching the toggle.
                OnOneDayCheck(check.isOn);

                if (_item.GetPopupCheck())
                {
                    check.isOn = true;
                }
                else
                {
                    check.isOn = false;
                }
            }
        }

        protected override void SetCloseClickListerner()
        {
            if (gameObject == null)
            {
                return;
            }

            _closeBtn = ObjectUtil.Find(this.gameObject, "BT_Close", true);
            if (_closeBtn != null)
            {
                _btnClose = _closeBtn.GetComponent<Button>();
                if (_btnClose != null)
                {
                    // Relies on the name set in Init: on a SALE popup, the close button opens the
                    // store just as the image does, instead of only closing.
                    if (gameObject.name == "SALE")
                    {
                        _btnClose.onClick.AddListener(OnButtonSale);
                    }
                    else
                    {
                        _btnClose.onClick.AddListener(OnButtonClose);
                    }
                }
            }
        }

        void OnButtonNewSlot()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // When HasNewVersion is true, the market page opens and the popup stays open.
            // Otherwise the lobby scrolls to the new slot, or the popup hides if no slot is marked
            // NEW.
            if (_item.HasNewVersion())
            {
                Application.OpenURL(Constants.MARKET_LINK);
            }
            else
            {
                SlotData slot = GetNewSlot();
                if (slot != null)
                {
                    QuickLookNewSlot(slot, _lobby.StagePageView);
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Returns the first non-null slot with landingBadge NEW in the dictionary's enumeration
        /// order. Returns null when nothing matches or the list is empty.
        /// </summary>
        private SlotData GetNewSlot()
        {
            SlotData slot = null;

            Dictionary<int, SlotData> list = CGameManager.Instance.SlotList;
            foreach (KeyValuePair<int, SlotData> item in list)
            {
                SlotData gameItem = item.Value;
                if (gameItem != null)
                {
                    if (gameItem.landingBadge == "NEW")
                    {
                        slot = gameItem;
                        break;
                    }
                }
            }

            return slot;
        }

        private void QuickLookNewSlot(SlotData slot, PageView stage)
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // stagePosition is treated as 1-based: position 3 scrolls to page index 2, and a
            // position of 0 or below clamps to page 0.
            int pageIndex = slot.stagePosition - 1;
            if (pageIndex < 0) { pageIndex = 0; }
            stage.ScrollToPageArrow(pageIndex);
            Hide();
        }

        void OnButtonSale()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
            // The background is hidden before the store popup opens over it.
            ShowBG(false);
            CStoreLayer layer = CPopupManager.Instance.CreateStorePopup_AOS(CTopScene.Instance.PopUI, InitialPopup);

            if (layer != null)
            {
                // As the initial popup, this layer is only deactivated: it becomes the store's
                // parent and hands the store its close callback. Otherwise it hides outright. In
                // both cases the store is shown afterwards.
                if (InitialPopup)
                {
                    gameObject.SetActive(false);
                    layer.InitialPopup = InitialPopup;
                    layer.SetParentLayer(this);
                    layer.SetCloseCallback(GetCloseCallback());
                }
                else
                {
                    Hide();
                }

                layer.Show(CTopScene.Instance.PopUI, true);
            }
        }

        void OnOneDayCheck(bool isOn)
        {
            if (isOn)
            {
                _item.SetPopupCheck();
            }
            else
            {
                _item.SetPopupAlways();
            }
        }

        IEnumerator ActiveState()
        {
            // Polls once per frame until the image has loaded and Show has set _isShow. If the
            // texture comes back null, _imageDownload stays false and the loop keeps waiting.
            while (!_imageDownload ||
                !_isShow)
            {
                yield return null;
            }

            SoundPlayer.Instance.SoundPlayByName("OpenToAll");
            ShowBG(true);
            // Full scale is applied only here, after both conditions hold.
            gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        void LoadImage(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                // The sprite covers the whole texture with a centred pivot.
                target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                _popImg.color = new Color32(255, 255, 255, 255);
                _imageDownload = true;
            }
        }

        public override void Show(GameObject parObject, bool useBG = true, float dealyAutoClose = 0.0f, PopupCallback callback1 = null, bool useFade = false)
        {
            _parObject = parObject;
            _useBG = useBG;
            _useFade = useFade;

            if (parObject != null)
            {
                parObject.SetActive(true);
            }

            // The object is inactive while OnInit and OnShow run, then reactivated, because Unity
            // cannot start a coroutine on an inactive object.
            gameObject.SetActive(false);
            OnInit();
            OnShow();
            gameObject.SetActive(true);

            StartCoroutine(ActiveState());

            // _isShow is set after the coroutine starts. The coroutine's first pass may see it
            // unset and yield, so the flag is picked up on a later frame.
            _isShow = true;
        }
    }
}
