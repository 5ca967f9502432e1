/*
 * Runs the daily attendance popup from CGameManager's stamp data: five day units and three gift
 * boxes. Claiming a day sends a "claim" request, and okWebEnterCallback stores the reply. On days
 * 2 and 4 the reply slides the gift-box panel in; on other days it credits the coins at once.
 * Picking a box reveals the claimed amount and fills the other two boxes with values drawn from
 * _BoxData. Collecting credits the coins, slides the panels back and rebuilds the day units.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using LitJson;
using SytaTo.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	//매일 출석 체크
	public class CDailyStampLayer : CPopupLayer
	{
		GameObject _days;
		GameObject _giftbox;
		CDailyStampUnit[] _dayList;
		CRandomBox[] _giftList;

		const int STAMP_TOTAL_DAY = 5;
		const int GIFTBOX_COUNT = 3;
		/// <summary>
		/// Ascending table; OpenRandomBox draws decoys from indices 0–4, 5–8 and 9 to the end.
		/// </summary>
		public int[] _BoxData = new int[] { 500, 1000, 1500, 2000, 3000, 5000, 6000, 7000, 7500, 10000, 15000, 20000, 30000, 50000 };
		GameObject _collectBtn;
		Button _BoxCollectBtn;

		public List<int> Result;

		protected override void OnInit()
		{
			base.OnInit ();

			InitDaysBtn ();
		}

		/// <summary>
		/// Builds the day units with the final flag true, unlike the later rebuilds. The gift-box
		/// panel stays hidden until a claim reply asks for it.
		/// </summary>
		void InitDaysBtn()
		{
			DailyStampData data = CGameManager.Instance.DailyStampData;
			_days = ObjectUtil.Find (gameObject, "Days");
			_giftbox = ObjectUtil.Find (gameObject, "GiftBox");
			_giftbox.SetActive (false);

			_dayList = new CDailyStampUnit[STAMP_TOTAL_DAY];
			_giftList = new CRandomBox[GIFTBOX_COUNT];

			for(int i=0; i<STAMP_TOTAL_DAY; i++)
			{
				_dayList [i] = new CDailyStampUnit ();
				_dayList [i].SetUi (this, i, ObjectUtil.Find (_days, "Day0" + (i + 1)), data,true);
			}

			for (int i = 0; i < GIFTBOX_COUNT; i++) 
			{
				_giftList [i] = new CRandomBox();
				_giftList [i].SetUi (this, i, ObjectUtil.Find (_giftbox, "Gift0" + (i + 1)),data);
			}

			_BoxCollectBtn = ObjectUtil.Find (_giftbox, "CollectBT").GetComponent<Button>();
			if (_BoxCollectBtn != null) 
			{
				_BoxCollectBtn.onClick.AddListener(OnBoxCollect);
			}
			_BoxCollectBtn.gameObject.SetActive (false);
			// Needs SetCloseClickListerner to have set _collectBtn before this runs.
			_collectBtn.gameObject.SetActive(false);
			ObjectUtil.Find (_giftbox, "CollectBT").SetActive (false);
			Result = new List<int> ();

		}
		/// <summary>
		/// Clearing the box's listeners keeps the same box from being clicked again while the claim
		/// request is in flight.
		/// </summary>
		public void ClickRandomBox(Button ramdomBox)
		{
			ramdomBox.onClick.RemoveAllListeners ();
			CWebProtocol.DailyStamp("claim").Call(okWebEnterCallback, errWebEnterCallBack, false);

		}

		public void ClickToDay()
		{
			DailyStampData data = CGameManager.Instance.DailyStampData;
			for (int i=0; i<STAMP_TOTAL_DAY; i++)
			{
				_dayList [i] = new CDailyStampUnit ();
				_dayList [i].SetUi (this, i, ObjectUtil.Find (_days, "Day0" + (i + 1)), data,false);
			}
			_BoxCollectBtn.gameObject.SetActive (false);
			_collectBtn.gameObject.SetActive (true);
			CWebProtocol.DailyStamp ("claim").Call (okWebEnterCallback, errWebEnterCallBack, false);
		}

		/// <summary>
		/// Example: paycoin 1000 sits at index 1, below 9, so Result gets 1000, a pick from indices
		/// 0–4 (say 2000) and a pick from index 9 on (say 15000). Removing 1000 leaves [2000,
		/// 15000], and the unpicked boxes take these in box order. A paycoin missing from the table
		/// leaves testResult 0. Remove drops only the first equal entry, so a low pick equal to
		/// paycoin still leaves one copy.
		/// </summary>
		public void OpenRandomBox(int index)
		{
			SoundPlayer.Instance.SoundPlayByName ("DailyStampBoxOpen", 0);
			DailyStampData data = CGameManager.Instance.DailyStampData;
			Result.Add (data.paycoin);
			int testResult = 0;
			for (int i = 0; i < _BoxData.Length; i++) 
			{
				if (_BoxData [i] == data.paycoin) 
				{
					testResult = i;
					break;
				}
			}
			int ran;
			ran = _BoxData [UnityEngine.Random.Range (0, 5)];
			Result.Add (ran);
			if (testResult < 9) 
			{
				ran = _BoxData [UnityEngine.Random.Range (9, _BoxData.Length)];
				Result.Add (ran);
			}
			else if (testResult >= 9) 
			{
				ran = _BoxData [UnityEngine.Random.Range (5, 9)];
				Result.Add (ran);
			}
			Result.Remove(data.paycoin);
			for (int i = 0; i < GIFTBOX_COUNT; i++) 
			{
				if (i == index) 
				{
					_giftList [i].Open (data.paycoin);
				} 
				else 
				{
					ran = Result [0];

					_giftList [i].Close (ran);
					Result.Remove(ran);
				}
			}
			ObjectUtil.Find (_giftbox, "CollectBT").SetActive (true);
		}
		/// <summary>
		/// Credits paycoin to the top scene, and to the slot balance too while GameKind is above 0.
		/// After 2.5 s it slides the days back and the gift box out, and BoxCollectComplete runs
		/// once that slide ends.
		/// </summary>
		public void OnBoxCollect()
		{
			_BoxCollectBtn.gameObject.SetActive (false);
			DailyStampData data = CGameManager.Instance.DailyStampData;
			GameUser user = GameUser.Instance;
			ulong prevBalance = user.Coin;
			ulong toBalance = (ulong)data.paycoin;
			CTopScene.Instance.SetCoinBalance(prevBalance, toBalance, 1, true , "DailySpin");
			if (CGameManager.Instance.GameKind > 0)
			{
				CSlot.Instance.Balance += toBalance;
			}
			SoundPlayer.Instance.SoundPlayByName ("CommonTimebonus", 0);
			_days.transform.DOLocalMoveX (0, 0.5f).SetDelay(2.5f);
			_giftbox.transform.DOLocalMoveX(1100,0.5f).SetDelay(2.5f).OnComplete(BoxCollectComplete);
		}
		public void BoxCollectComplete()
		{
			_giftbox.SetActive (false);
			DailyStampData data = CGameManager.Instance.DailyStampData;
			for (int i=0; i<STAMP_TOTAL_DAY; i++)
			{
				_dayList [i] = new CDailyStampUnit ();
				_dayList [i].SetUi (this, i, ObjectUtil.Find (_days, "Day0" + (i + 1)), data,false);
			}
			_BoxCollectBtn.gameObject.SetActive (false);
			_collectBtn.gameObject.SetActive(true);
		}

		public override void OnButtonClose()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
			AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "daily_stamp", "close", null);
			DailyStampData data = CGameManager.Instance.DailyStampData;


			if (data.days == 1 || data.days == 3 || data.days == 5) {
				Hide (false);
			} else {

				Hide (false);
			}
		}
		/// <summary>
		/// Stores the reply in the shared stamp data first, so every later read of paycoin and days
		/// sees the new claim. Replies whose is_valid isn't "ok" change nothing on screen.
		/// </summary>
		void okWebEnterCallback(JsonData data)
		{
			DailyStampData daily = CGameManager.Instance.DailyStampData;
			daily.SetJsonData(data);

			if (daily.is_valid == "ok") 
			{
				if (daily.days == 2 || daily.days == 4 ) 
				{		
					_giftbox.SetActive (true);
					_days.transform.DOLocalMoveX (-1624, 0.5f);
					_giftbox.transform.DOLocalMoveX (0, 0.5f);
				} 
				else
				{
					Hashtable tbl = new Hashtable();
					tbl["coins"] = daily.paycoin.ToString("##.##");
					AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "daily_stamp", "claim", tbl);
					GameUser user = GameUser.Instance;
					ulong prevBalance = user.Coin;
					ulong toBalance = (ulong)daily.paycoin;
					CTopScene.Instance.SetCoinBalance(prevBalance, toBalance, 1, true , "DailySpin");
					if (CGameManager.Instance.GameKind > 0)
					{
						CSlot.Instance.Balance += toBalance;
					}
					SoundPlayer.Instance.SoundPlayByName ("CommonTimebonus", 0);
				}
			}
		}

		void errWebEnterCallBack(string obj)
		{
			CProtocolManager.Instance.CheckProtocolStatus(obj);
			Hide(false);
		}


		void Start()
		{
			AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "daily_stamp", "open", null);
		}

		void Update()
		{
		}

		/// <summary>
		/// CollectBT doubles as the close button; _collectBtn is kept for the methods that show or
		/// hide it.
		/// </summary>
		protected override void SetCloseClickListerner() 
		{
			_collectBtn = ObjectUtil.Find( gameObject, "CollectBT" );
			if ( _collectBtn != null )
			{
				_btnClose = _collectBtn.GetComponent<Button>();
				if ( _btnClose != null )
				{
					_btnClose.onClick.AddListener( OnButtonClose );
				}
			}
		}
	}
}
