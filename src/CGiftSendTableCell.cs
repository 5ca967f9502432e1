/*
 * Fills one row of the gift-send friend list, which is either a heart-gift banner row or a pair of
 * friends side by side. Initialize must run first: it finds the child objects built from the
 * prefab and wires each friend toggle to its handler. After that, the table view calls SetData
 * each time the cell is reused for a row. A toggle change writes the check state back onto the
 * FBFriend entry, swaps that half's frame highlight and reports the new state to the parent table
 * view. That shared flag is what SetCheck later reads to resync the toggles.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.Purchasing;

namespace SytaTo
{
    public class CGiftSendTableCell : TableViewCell
    {
        private Image _bg = null;

        /// <summary>
        /// Left and right halves of the row; each is null until Initialize finds it.
        /// </summary>
        private GameObject _centerCell = null;
        private GameObject _leftCell = null;
        private GameObject _rightCell = null;
        private CGiftSendUI _leftUI = null;
        private CGiftSendUI _rightUI = null;
        private CGiftSendTableView _parent;
        /// <summary>
        /// These hold references to entries in the parent's list, so check changes made here land
        /// in that list directly.
        /// </summary>
        private FBFriend _leftFriend = null;
        private FBFriend _rightFriend = null;
        /// <summary>
        /// Set only when Initialize succeeds; the two-friend SetData does nothing until then.
        /// </summary>
        private bool _initialize = false;

        /// <summary>
        /// Marked serializable so a UnityEvent carrying an int and a float can be edited in the
        /// Inspector.
        /// </summary>
        [System.Serializable]
        public class CellHeightChangedEvent : UnityEvent<int, float>
        {
        };

        /// <summary>
        /// Widget handles for one friend half; the left and right halves are filled the same way.
        /// </summary>
        public class CGiftSendUI
        {
            public Image profile;
            public GameObject frameDefault;
            public GameObject frameActive;
            public Text name;
            public Text level;
            public Toggle check;
        }

        public CellHeightChangedEvent onCellHeightChanged;

        //////////////////////////////////////////////////////////////////////////////////////
        //                     Loading  
        //////////////////////////////////////////////////////////////////////////////////////
        private void Start ()
        {
        }

        /// <summary>
        /// Returns true on success. If "BG" is missing, the cell counts as ready only when a
        /// "Banner" child exists, and no friend widgets are bound. Otherwise both "Left" and
        /// "Right" must exist, or it returns false with _initialize still unset.
        /// </summary>
        public bool Initialize (CGiftSendTableView parent)
        {
            _parent = parent;

            var bg = ObjectUtil.Find (this.gameObject, "BG");
            if (bg == null) {
                GameObject banner = ObjectUtil.Find (this.gameObject, "Banner");
                if (banner == null)
                {
                    return false;
                }
                _initialize = true;
                return true;
            }

            _bg = bg.GetComponent<Image> ();

            _leftCell = ObjectUtil.Find (this.gameObject, "Left");
            if (_leftCell == null) {
                return false;
            }

            _leftUI = new CGiftSendUI ();

            GameObject pr = ObjectUtil.Find (_leftCell, "Profile");
            GameObject mask = ObjectUtil.Find (pr, "Mask");
            GameObject frame = ObjectUtil.Find (pr, "Frame");

            _leftUI.profile = ObjectUtil.Find (mask, "Profile").GetComponent<Image> ();
            _leftUI.frameDefault = ObjectUtil.Find (frame, "Default");
            _leftUI.frameDefault.SetActive (true);
            // The child is looked up by the exact name "Actrive", so the prefab must use that
            // spelling.
            _leftUI.frameActive = ObjectUtil.Find (frame, "Actrive");
            _leftUI.frameActive.SetActive (false);

            _leftUI.name = ObjectUtil.Find (_leftCell, "Name").GetComponent<Text> ();
            _leftUI.level = ObjectUtil.Find (_leftCell, "Level").GetComponent<Text> ();
            _leftUI.level.gameObject.SetActive (true);
            _leftUI.check = ObjectUtil.Find (_leftCell, "Toggle").GetComponent<Toggle> ();
            // Adding the listener after the widgets are set up means the handler always has frames
            // to switch.
            _leftUI.check.onValueChanged.AddListener (OnCheckLeft);

            _rightCell = ObjectUtil.Find (this.gameObject, "Right");
            if (_rightCell == null) {
                return false;
            }

            _rightUI = new CGiftSendUI ();

            pr = ObjectUtil.Find (_rightCell, "Profile");
            mask = ObjectUtil.Find (pr, "Mask");
            frame = ObjectUtil.Find (pr, "Frame");

            _rightUI.profile = ObjectUtil.Find (mask, "Profile").GetComponent<Image> ();
            _rightUI.frameDefault = ObjectUtil.Find (frame, "Default");
            _rightUI.frameDefault.SetActive (true);
            _rightUI.frameActive = ObjectUtil.Find (frame, "Actrive");
            _rightUI.frameActive.SetActive (false);

            _rightUI.name = ObjectUtil.Find (_rightCell, "Name").GetComponent<Text> ();
            _rightUI.level = ObjectUtil.Find (_rightCell, "Level").GetComponent<Text> ();
            _rightUI.level.gameObject.SetActive (true);
            _rightUI.check = ObjectUtil.Find (_rightCell, "Toggle").GetComponent<Toggle> ();
            _rightUI.check.isOn = false;
            _rightUI.check.onValueChanged.AddListener (OnCheckRight);

            _initialize = true;
            return true;
        }

        /// <summary>
        /// Banner row: shows the HeartGift child and hides SendGift. The row and friend arguments
        /// are not used.
        /// </summary>
        public void SetData(int row, FBFriend heartGiftBar)
        {
            GameObject hgPrefab = ObjectUtil.Find (this.gameObject, "HeartGift");
            hgPrefab.SetActive (true);
            GameObject sendPrefab = ObjectUtil.Find (this.gameObject, "SendGift");
            sendPrefab.SetActive (false);
        }

        /// <summary>
        /// A null friend leaves its half hidden. For example, with an odd number of friends, the
        /// last row has no right friend, so only the left half shows.
        /// </summary>
        public void SetData (int row, FBFriend leftFriend, FBFriend rightFriend)
        {
            if (!_initialize) {
                return;
            }

            _leftFriend = leftFriend;
            _rightFriend = rightFriend;

            GameObject hgPrefab = ObjectUtil.Find (this.gameObject, "HeartGift");
            hgPrefab.SetActive (false);
            GameObject sendPrefab = ObjectUtil.Find (this.gameObject, "SendGift");
            sendPrefab.SetActive (true);

            // Even and odd rows get two different background colours so that rows alternate.
            if (row % 2 == 0) {
                _bg.color = new Color32 (0x3d, 0x00, 0x70, 0xff);
            } else {
                _bg.color = new Color32 (0x27, 0x00, 0x41, 0xff);
            }

            // Both halves are hidden first, because a reused cell may still show the friends of
            // its previous row.
            if (_leftCell != null) {
                _leftCell.SetActive (false);
            }
            if (_rightCell != null) {
                _rightCell.SetActive (false);
            }

            if (leftFriend != null && _leftCell != null) {
                _leftCell.SetActive (true);
                // The portrait arrives later through the LoadImage callback, so the old sprite can
                // show until it loads.
                CImageManager.Instance.LoadFriendImage (leftFriend.Id, _leftUI.profile, LoadImage);
                _leftUI.name.text = leftFriend.Name;
                if (leftFriend.Level > 0) {
                    _leftUI.level.text = string.Format ("Level {0}",leftFriend.Level);
                }
                else {
                    _leftUI.level.text = string.Empty;
                }
                // Setting isOn to the value it already has does not fire onValueChanged in Unity,
                // so the handler is also called directly to keep the frame and parent in step.
                _leftUI.check.isOn = leftFriend.IsChecked;
                OnCheckLeft (leftFriend.IsChecked);
            }

            if (rightFriend != null && _rightCell != null) {
                _rightCell.SetActive (true);
                CImageManager.Instance.LoadFriendImage (rightFriend.Id, _rightUI.profile, LoadImage);
                _rightUI.name.text = rightFriend.Name;
                if (rightFriend.Level > 0) {
                    _rightUI.level.text = string.Format ("Level {0}",rightFriend.Level);
                }
                else {
                    _rightUI.level.text = string.Empty;
                }
                _rightUI.check.isOn = rightFriend.IsChecked;
                OnCheckRight (rightFriend.IsChecked);
            }
        }

        /// <summary>
        /// Builds a sprite from the whole texture with a centred pivot. It does nothing if the
        /// download failed or there is no target image.
        /// </summary>
        private void LoadImage (string url, Image target, Texture2D texture)
        {
            if (texture != null && target != null) {
                target.overrideSprite = Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
            }
        }

        /// <summary>
        /// Runs from the toggle listener and from SetData. It changes only the friend's flag and
        /// the frame, so running it twice with the same value gives the same result.
        /// </summary>
        public void OnCheckLeft (bool isOn)
        {
            if (_leftFriend != null) {
                _leftFriend.IsChecked = isOn;
            }
            if (isOn) {
                _leftUI.frameDefault.SetActive (false);
                _leftUI.frameActive.SetActive (true);
                // The parent passes this flag on to the gift layer's send-check-all state.
                _parent.SetCheckAll (true);
            } else {
                _leftUI.frameDefault.SetActive (true);
                _leftUI.frameActive.SetActive (false);
                _parent.SetCheckAll (false);
            }
        }

        public void OnCheckRight (bool isOn)
        {
            if (_rightFriend != null) {
                _rightFriend.IsChecked = isOn;
            }
            if (isOn) {
                _rightUI.frameDefault.SetActive (false);
                _rightUI.frameActive.SetActive (true);
                _parent.SetCheckAll (true);
            } else {
                _rightUI.frameDefault.SetActive (true);
                _rightUI.frameActive.SetActive (false);
                _parent.SetCheckAll (false);
            }
        }

        /// <summary>
        /// The argument is not read. Each toggle is set from its friend's IsChecked flag, which the
        /// table view's SetCheckAllList updates before calling this.
        /// </summary>
        public void SetCheck (bool check)
        {
            if (_leftFriend != null && _leftUI != null) {
                _leftUI.check.isOn = _leftFriend.IsChecked;
            }
            if (_rightFriend != null && _rightUI != null) {
                _rightUI.check.isOn = _rightFriend.IsChecked;
            }
        }
    }
}
