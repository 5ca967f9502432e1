/*
 * Shows a push-notice prompt with two buttons. Either button plays the click sound, hides the
 * object, and reports the choice once through the SetMoreCallback callback, true for turn-on and
 * false for OK. It then destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SytaTo
{
	public class CPushNoticeLayer : CPopupLayer
	{
		public delegate void MoreCallback(bool turnon);
		MoreCallback _moreCallback = null;

		public void SetMoreCallback(MoreCallback callback)
		{
			_moreCallback = callback;
		}

		void Start()
		{
			Button OK = ObjectUtil.Find(gameObject, "BT_OK", true).GetComponent<Button>();
			OK.onClick.AddListener(OnButtonClose);

			Button BT_TurnOn = ObjectUtil.Find(gameObject, "BT_TurnOn", true).GetComponent<Button>();
			BT_TurnOn.onClick.AddListener(OnButtonTurnOn);
		}
		
		void OnButtonTurnOn()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick",0f,false);
			gameObject.SetActive(false);

			if (_moreCallback != null)
			{
				_moreCallback(true);
				// Cleared after the call so the choice is reported at most once.
				_moreCallback = null;
			}

			DestroyObject(gameObject);
		}

		public override void OnButtonClose()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick",0f,false);
			gameObject.SetActive(false);

			if (_moreCallback != null)
			{
				_moreCallback(false);
				_moreCallback = null;
			}

			DestroyObject(gameObject);
		}
	}
}
