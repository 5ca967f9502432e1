/*
 * Exit confirmation popup: the close and No buttons both close it, and Yes quits via
 * Application.Quit, which does nothing inside the Unity editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// 앱종료 팝업
    /// </summary>
    public class CExitAppLayer : CPopupLayer
	{
		public CExitAppLayer()
		{
		}

		/// <summary>
		/// Buttons are looked up by name in Start, so BT_Close, BT_No and BT_Yes must exist under
		/// this object.
		/// </summary>
		void Start()
		{
			GameObject obj = ObjectUtil.Find (this.gameObject, "BT_Close", true);
			Button closeBtn = obj.GetComponent<Button>();
			closeBtn.onClick.AddListener(OnButtonClose);

			GameObject obj2 = ObjectUtil.Find (this.gameObject, "BT_No", true);
			Button noBtn = obj2.GetComponent<Button>();
			noBtn.onClick.AddListener(OnButtonClose);
			
			GameObject obj3 = ObjectUtil.Find (this.gameObject, "BT_Yes", true);
			Button yesBtn = obj3.GetComponent<Button>();
			yesBtn.onClick.AddListener(OnButtonAppExit);
		}

		void OnButtonAppExit()
		{
			Application.Quit();
		}
	}
}
