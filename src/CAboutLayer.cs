/*
 * A popup layer whose Start looks up three named child buttons in its own hierarchy and connects
 * each one to a handler that opens a fixed web page through Application.OpenURL.
 */
namespace SytaTo
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class CAboutLayer : CPopupLayer
	{
		public CAboutLayer()
		{
		}

		// Use this for initialization
		void Start () 
		{			
			GameObject fanpageBt = ObjectUtil.Find( this.gameObject, "FanpageGo", true );
			// Only the child lookup is null-checked, so a missing child is skipped and the other
			// buttons are still wired. The Button component on a found child is used without a
			// check.
			if( null != fanpageBt )
			{
				Button bt = fanpageBt.GetComponent<Button>();
				bt.onClick.AddListener( OnButtonFanpage );
			}

			GameObject serviceBt = ObjectUtil.Find( this.gameObject, "ServiceGo", true );
			if( null != serviceBt )
			{
				Button bt = serviceBt.GetComponent<Button>();
				bt.onClick.AddListener( OnButtonService );
			}

			GameObject policyBt = ObjectUtil.Find( this.gameObject, "PrivacyPolicyGo", true );
			if( null != policyBt )
			{
				Button bt = policyBt.GetComponent<Button>();
				bt.onClick.AddListener( OnButtonPolicy );
			}

		}

		public void OnButtonFanpage()
		{
			Application.OpenURL( "https://www.facebook.com/examplefanpage" );
		}

		public void OnButtonService()
		{
			string url = "https://games.example/service/terms.php";
			Application.OpenURL( url );
		}

		public void OnButtonPolicy()
		{
			string url = "https://games.example/service/privacy.php";
			Application.OpenURL( url );
		}
	}
}
