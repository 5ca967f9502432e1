/*
 * Runs a rate-us prompt with three child panels: a question, and two follow-up panels that each
 * have an OK button. Yes records the store setting, opens an external store page and, when
 * RateUsBonus is 0, requests a bonus claim from the server. The claim reply fills the coin fields,
 * and OK later pushes them to the top balance display before hiding.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SytaTo
{

	public class CRateUsLayer : CPopupLayer
	{
		private const string LOG_TAG = "RATE_US";

		GameObject _question;
		GameObject _bonusCoinNo;
		GameObject _bonusCoinYes;

		long _usercoin = 0;
		long _paycoin = 0;
		bool _supportOSver = false;

		void CheckOSVer()
		{
			string osver = SystemInfo.operatingSystem;
			string[] split;
			split = osver.Split(' ');

			if (split != null)
			{
				for (int i=0; i<split.Length; ++i)
				{
					var str = split[i];
					if (str != null && str.Contains("."))
					{
						System.Version ver1 = new System.Version(str);
						System.Version ver2 = new System.Version("10.2");
						if (ver1 > ver2)
						{
							_supportOSver = true;
						}
					}
				}
			}
		}

		void Start()
		{
			_question = ObjectUtil.Find(gameObject, "01", true);
			_bonusCoinNo = ObjectUtil.Find(gameObject, "02", true);
			_bonusCoinYes = ObjectUtil.Find(gameObject, "03", true);

			_question.SetActive(true);
			_bonusCoinNo.SetActive(false);
			_bonusCoinYes.SetActive(false);

			Button yes = ObjectUtil.Find(_question, "BT_Yes", true).GetComponent<Button>();
			Button no = ObjectUtil.Find(_question, "BT_No", true).GetComponent<Button>();
			yes.onClick.AddListener(OnButtonYes);
			no.onClick.AddListener(OnButtonNo);
			
			Button ok_no = ObjectUtil.Find(_bonusCoinNo, "BT_OK", true).GetComponent<Button>();
			ok_no.onClick.AddListener(OnButtonOk);

			Button ok_yes = ObjectUtil.Find(_bonusCoinYes, "BT_OK", true).GetComponent<Button>();
			ok_yes.onClick.AddListener(OnButtonOk);
		}

		protected override void OnShow()
		{
			//update rateus level
			GameUser gameUser = GameUser.Instance;
			// Stores the level one above the current one, so a user at level 9 saves 10.
			int level = gameUser.Level + 1;
			Settings.Instance.SetUserLevel(level);
		}

		private void okWebEnterCallback(LitJson.JsonData data)
		{
			RateUs rateus = CWebProtocolParser.ParseRateUs(data);

			// A check reply sets RateUsBonus to 0 when the state is ok and to 1 otherwise.
			// OnButtonYes only requests a claim while it is 0.
			if (rateus.kind == "check")
			{
				if (rateus.state == "ok")
				{
					GameUser.Instance.RateUsBonus = 0;
				}
				else
				{
					GameUser.Instance.RateUsBonus = 1;
				}
			}
			else if (rateus.kind == "claim")
			{
				// A claim reply keeps the new coin total and the bonus for OnButtonOk.
				_usercoin = rateus.coin;
				_paycoin = rateus.bonus;
				
				AppLogEvent.Instance.FreeCoinRateUsEvent(rateus.bonus);
			}
		}

		private void errWebEnterCallBack(string obj)
		{
			// On a request error, the popup hides itself before the protocol status is checked.
			Hide(false);
			CProtocolManager.Instance.CheckProtocolStatus(obj);
		}

		public void OnButtonYes()
		{
			_question.SetActive(false);
			Settings.Instance.SetRateUsStore(1);

			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.slots");

			if (GameUser.Instance.RateUsBonus == 0)
			{
				CWebProtocol.RateUsBonus("claim").Call(okWebEnterCallback, errWebEnterCallBack, false);
				
				_bonusCoinNo.SetActive(true);
				_bonusCoinYes.SetActive(false);
			}
			else
			{
				_bonusCoinYes.SetActive(true);
				_bonusCoinNo.SetActive(false);
			}
		}

		public void OnButtonNo()
		{
			_question.SetActive(false);
			_bonusCoinYes.SetActive(true);
			_bonusCoinNo.SetActive(false);		
		}

		public void OnButtonOk()
		{
			// _paycoin stays 0 until a claim reply arrives. Pressing OK before that, or after No,
			// hides the popup without touching the balance.
			if (_paycoin > 0)
			{
				CTopScene.Instance.SetCoinBalance(_usercoin, 0, 1.0f);
			}

			Hide(false);
		}
	}
}
