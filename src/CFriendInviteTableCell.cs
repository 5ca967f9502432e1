/*
 * Shows two invitable friends side by side in one row of the invite table and keeps their check
 * state in step with the friend objects and the parent view. Initialize must succeed before
 * SetData does anything. It looks up both halves and returns false, leaving the cell unready, if
 * Left or Right is missing. SetData binds the row; the toggle handlers then write each choice back
 * into the friend's IsChecked, swap the profile frame highlight, and tell the parent to update its
 * check-all state and the gift reward coins.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class CFriendInviteTableCell : TableViewCell
	{
        /// <summary>
        /// Serializable so this UnityEvent with an int and a float argument can be set up in the
        /// inspector.
        /// </summary>
        [Serializable]
        public class CellHeightChangedEvent : UnityEngine.Events.UnityEvent<int,float>{}

        public class CFriendInviteUI
		{
			public Image profile;
			public GameObject frameDefault;
			public GameObject frameActive;
			public Text name;
			public Toggle check;
		}

		/// <summary>
		/// Set only at the end of a successful Initialize; until then SetData returns early.
		/// </summary>
		private bool _initialize;

		private Image _bg;
		private GameObject _leftCell;
		private GameObject _rightCell;

		CFriendInviteUI _leftUI;
		CFriendInviteUI _rightUI;

		CFriendInviteTableView _parent;

		/// <summary>
		/// Friends currently bound to the two halves; either may be null when a row has only one
		/// friend.
		/// </summary>
		FBInvitableFriend _leftFriend;
		FBInvitableFriend _rightFriend;

        public CellHeightChangedEvent onCellHeightChanged;

        void Start()
        {
        }

        public bool Initialize(CFriendInviteTableView parent)
		{
			_parent = parent;

            _bg = ObjectUtil.Find(gameObject, "BG", true).GetComponent<Image>();
            _leftCell = ObjectUtil.Find (gameObject, "Left", true);
			if (_leftCell == null) {
				return false;
			}
			_leftUI = new CFriendInviteUI ();
			GameObject profileLeft = ObjectUtil.Find (_leftCell, "Profile", true);
			GameObject imageMaskLeft = ObjectUtil.Find(profileLeft, "Mask", true);
			GameObject imageProfileleft = ObjectUtil.Find(profileLeft, "Frame", true);
			_leftUI.profile = ObjectUtil.Find(imageMaskLeft, "Profile", true).GetComponent<Image>();
			_leftUI.frameDefault = ObjectUtil.Find(imageProfileleft, "Default", true);
			_leftUI.frameDefault.SetActive (true);
			_leftUI.frameActive = ObjectUtil.Find(imageProfileleft, "Actrive", true);
			_leftUI.frameActive.SetActive (false);

			_leftUI.name = ObjectUtil.Find(_leftCell, "Name", true).GetComponent<Text>();
			_leftUI.check = ObjectUtil.Find (_leftCell, "Toggle", true).GetComponent<Toggle> ();
			// Removing before adding keeps a repeated Initialize from registering the handler
			// twice.
			_leftUI.check.onValueChanged.RemoveListener (OnCheckLeft);
			_leftUI.check.onValueChanged.AddListener (OnCheckLeft);

            _rightCell = ObjectUtil.Find(gameObject, "Right", true);
            if (_rightCell == null) {
				return false;
			}
			_rightUI = new CFriendInviteUI ();
			GameObject profileRight = ObjectUtil.Find (_rightCell, "Profile", true);
			GameObject imageMaskRight = ObjectUtil.Find(profileRight, "Mask", true);
			GameObject imageProfileRight = ObjectUtil.Find(profileRight, "Frame", true);
			_rightUI.profile = ObjectUtil.Find(imageMaskRight, "Profile", true).GetComponent<Image>();
			_rightUI.frameDefault = ObjectUtil.Find(imageProfileRight, "Default", true);
			_rightUI.frameDefault.SetActive (true);
			_rightUI.frameActive = ObjectUtil.Find(imageProfileRight, "Actrive", true);
			_rightUI.frameActive.SetActive (false);

			_rightUI.name = ObjectUtil.Find(_rightCell, "Name", true).GetComponent<Text>();
			_rightUI.check = ObjectUtil.Find (_rightCell, "Toggle", true).GetComponent<Toggle> ();
			_rightUI.check.onValueChanged.RemoveListener (OnCheckRight);
			_rightUI.check.onValueChanged.AddListener (OnCheckRight);
			_initialize = true;

            return true;
		}

		public void SetData(int row, FBInvitableFriend leftFriend, FBInvitableFriend rightFriend)
		{
			if (!_initialize) {
				return;
			}

            _leftFriend = leftFriend;
            _rightFriend = rightFriend;

			// Even and odd rows get different background colors, so rows alternate.
			if (row % 2 == 0) {
                _bg.color = new Color32(61, 0, 112, 255);
            } else {
                _bg.color = new Color32(39, 0, 65, 255);
            }

			// Both halves are hidden first, so a half whose friend is null stays hidden; a last
			// row with one friend shows only the left half.
			if (_leftCell != null)
				_leftCell.SetActive(false);
			if (_rightCell != null)
				_rightCell.SetActive(false);
			if (leftFriend != null && _leftCell != null) {
				_leftCell.SetActive (true);
				// CImageManager loads the profile image and hands the texture and target Image to
				// LoadImage.
				SytaTo.CImageManager.Instance.LoadInviteFriendImage(leftFriend.Id, leftFriend.PictureUrl, _leftUI.profile, LoadImage);
				_leftUI.name.text = leftFriend.Name;
				_leftUI.check.isOn = leftFriend.IsChecked;
				// Called directly because setting isOn raises no change event when the value is
				// unchanged, and the frame would otherwise keep the state of the friend previously
				// shown.
				OnCheckLeft (leftFriend.IsChecked);
			}
			if (rightFriend != null && _rightCell != null) {
				_rightCell.SetActive (true);
				SytaTo.CImageManager.Instance.LoadInviteFriendImage(rightFriend.Id, rightFriend.PictureUrl, _rightUI.profile, LoadImage);
				_rightUI.name.text = rightFriend.Name;
				_rightUI.check.isOn = rightFriend.IsChecked;
				OnCheckRight (rightFriend.IsChecked);
			}
		}

		void LoadImage(string url, Image target, Texture2D texture)
		{
			// A null texture leaves the current sprite in place; otherwise the whole texture
			// becomes a sprite with a centered pivot.
			if (texture != null)
				target.overrideSprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}

		public void OnCheckLeft(bool isOn)
		{
			// The choice is written back to the friend first, so the parent receives the updated
			// IsChecked.
			if (_leftFriend != null) {
				_leftFriend.IsChecked = isOn;
			}
			if (isOn == true)
			{
				_leftUI.frameDefault.SetActive (false);
				_leftUI.frameActive.SetActive (true);

				_parent.SetCheckAll (true);
				_parent.GiftLayer.AppendOrRemoveRewardCoin (_leftFriend.IsChecked);
			} else
			{
				_leftUI.frameDefault.SetActive (true);
				_leftUI.frameActive.SetActive (false);

				_parent.SetCheckAll (false);
				_parent.GiftLayer.AppendOrRemoveRewardCoin (_leftFriend.IsChecked);
			}
		}

		public void OnCheckRight(bool isOn)
		{
			if (_rightFriend != null) {
				_rightFriend.IsChecked = isOn;
			}
			if (isOn == true)
			{
				_rightUI.frameDefault.SetActive (false);
				_rightUI.frameActive.SetActive (true);

				_parent.SetCheckAll (true);
				_parent.GiftLayer.AppendOrRemoveRewardCoin (_rightFriend.IsChecked);
			} else
			{
				_rightUI.frameDefault.SetActive (true);
				_rightUI.frameActive.SetActive (false);

				_parent.SetCheckAll (false);
				_parent.GiftLayer.AppendOrRemoveRewardCoin (_rightFriend.IsChecked);
			}
		}

		public void SetCheck(bool check)
		{
			// Copies each bound friend's IsChecked into its toggle; OnCheckLeft or OnCheckRight
			// fires only where the value actually changes.
			if (_leftFriend != null) {
				_leftUI.check.isOn = _leftFriend.IsChecked;
			}
			if (_rightFriend != null) {
				_rightUI.check.isOn = _rightFriend.IsChecked;
			}
		}
	}
}
