/*
 * Drives the timed-bonus panel: a fill bar showing how much of the bonus period has passed, a
 * countdown text, a multiplier badge and a collect button. `Init` must run first, because it finds
 * the child objects and caches the bar width that the other methods rely on. `SetButtonAniActive`
 * reads the shared `TimeBonusData` to show either the countdown or the collect button. A tap sends
 * a claim request, and the reply callback writes the server data back into `TimeBonusData` before
 * the text and bar are refreshed.
 */
using System.Collections;
using LitJson;
using SytaTo.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class CTimeBonusLayer : MonoBehaviour
	{
		long    _lastTime;

		Text    _txtReadyTime;
		string _leftTime = "00:00:00";
		/// <summary>
		/// Set while a claim request is pending, so repeated taps are ignored until one of the two
		/// callbacks clears it.
		/// </summary>
		bool    _touchCollect;
		GameObject _collectBtn;
		GameObject _aniCollect;
		GameObject _partCollect;
		GameObject _sideEff;

		float _deltaTime;
		int _paycoin;
		Text _coinValue;
		bool _notiPush;

		GameObject _timeBar;
		GameObject _collectMulti;
		RectTransform _transBar;
		/// <summary>
		/// Full width of the fill bar, read before `InitTimeBonusBar` shrinks the bar to zero;
		/// every later width is a fraction of this value.
		/// </summary>
		float _barWidth;
		/// <summary>
		/// Multiplier last applied to the badges; it starts at 0, so the first call with a
		/// multiplier of 1 or more refreshes them.
		/// </summary>
		double _multiplier;

		public CTimeBonusLayer()
		{
		}

		/// <summary>
		/// `InitTimeBonusBar` must run before any `SetTimeBonusBar` call, and `InitCollectButton`
		/// before any code that uses `_collectBtn`, `_partCollect` or `_coinValue`.
		/// </summary>
		public void Init()
		{
			InitTimeBonusBar();

			InitCollectButton ();
			InitTimeBG ();

			_collectBtn.SetActive (false);
		}

		long GetRemainTime()
		{
			TimeBonusData data = CGameManager.Instance.TimebonusData;

			return data.remain;
		}

		void InitCollectButton()
		{
			TimeBonusData data = CGameManager.Instance.TimebonusData;

			_collectBtn = ObjectUtil.Find(gameObject, "CollectBtn");
			_collectBtn.SetActive(false);

			Button btn = _collectBtn.GetComponent<Button>();
			btn.onClick.AddListener(OnButtonCollect);

			_partCollect = ObjectUtil.Find(gameObject, "CollectParticle");
			if (_partCollect != null)
			{
				_partCollect.SetActive(false);
			}
				
			_coinValue = ObjectUtil.Find(_collectBtn, "Value").GetComponent<Text>();
			_coinValue.text = "0";

			_paycoin = data.nextcoin;
			// The final 0 placeholder makes 0 show as "0", and grouping shows 12345 as "12,345".
			_coinValue.text = string.Format("{0:##,##0}", _paycoin);

			_sideEff = ObjectUtil.Find(gameObject, "SideEFF");

			_collectMulti = ObjectUtil.Find(_collectBtn, "Multiplier");
		}

		public void OnButtonCollect()
		{
			if (_touchCollect == true)
				return;

			long nowTime = GetRemainTime();

			// A claim is sent only when no time remains; earlier taps do nothing.
			if (nowTime == 0)
            {
                AppLogEvent.Instance.ActionTimebonusEvent();

				_touchCollect = true;
				CWebProtocol.TimeBonus("claim").Call(okWebEnterCallback, errWebEnterCallBack, false);
			}
		}

		void InitTimeBG()
		{

			GameObject timeBg = ObjectUtil.Find (gameObject, "TimeBG");

			_txtReadyTime = ObjectUtil.Find (timeBg, "Time").GetComponent<Text>();
			_txtReadyTime.text = "00:00:00";
		}


		void okWebEnterCallback(JsonData data)
		{
			_touchCollect = false;
			TimeBonusData bonus = CGameManager.Instance.TimebonusData;

			// This updates the shared bonus data, so the remaining time read further down is the
			// one from the server reply.
			bonus.SetJsonData(data);

			if (bonus.is_valid == "ok")
			{  // 정상값 체크
				Hashtable tbl = new Hashtable();
				tbl["coins"] = bonus.paycoin.ToString("##.##");
				AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "timely_bonus", "claim", null);
				_collectBtn.SetActive(false);
				_partCollect.SetActive(false);

				GameUser user = GameUser.Instance;
				ulong prevBalance = user.Coin;
				ulong toBalance = (ulong)bonus.paycoin;
                CTopScene.Instance.SetCoinBalance(prevBalance, toBalance, 1, true , "TimeBonus");
				if(CGameManager.Instance.GameKind > 0)
				{
					// The same paid amount is also added to the slot's own balance whenever
					// `GameKind` is above 0.
					CSlot.Instance.Balance += toBalance;
				}

				
				AppLogEvent.Instance.FreeCoinTimeBonusEvent(bonus.paycoin, bonus.indx);
				SoundPlayer.Instance.SoundPlayByName("CommonTimebonus");


				long nowTime = GetRemainTime();
				_leftTime = TimeUtil.GetLeftTime(nowTime);
				_txtReadyTime.text = _leftTime;
				_notiPush = false;
			}
			// Runs whether or not the reply was valid, so the bar always matches the stored data.
			SetTimeBonusBar();
				

		}

		void errWebEnterCallBack(string obj)
		{
			_touchCollect = false;
			CProtocolManager.Instance.CheckProtocolStatus(obj);
		}

		void InitTimeBonusBar()
		{
			_timeBar = ObjectUtil.Find(gameObject, "TimeBar");
			GameObject fill = ObjectUtil.Find(_timeBar, "Bar");
			_transBar = fill.GetComponent<RectTransform>();
			// The width must be read here, before `sizeDelta` sets it to zero below.
			_barWidth = _transBar.rect.width;

			float width = 0;
			float height = _transBar.rect.height;
			_transBar.sizeDelta = new Vector2(width, height);
		}

		public void SetTimeBonusBar()
		{
			TimeBonusData bonus = CGameManager.Instance.TimebonusData;
			double multi = GameUser.Instance.Multiplier;
			if (bonus != null)
			{
				// Elapsed share of the period: with `every` 3600 and `remain` 900, the ratio is
				// 2700/3600 = 0.75, so the bar is three quarters of `_barWidth`.
				float diffRemain = bonus.every - bonus.remain;
				float now = bonus.every;
				float ratio = diffRemain / now;
				float width  = ratio * _barWidth;
				float height = _transBar.rect.height;
				_transBar.sizeDelta = new Vector2(width, height);

				// Only the integer parts are compared, so a change from 2.0 to 2.5 leaves the
				// badges as they are.
				if (((int)_multiplier) != ((int)multi))
				{
					_multiplier = multi;
					int bonusMulti = (int)_multiplier;

					// Badges are named "1x" to "20x" under both the bar and the button's
					// Multiplier child; only the one matching the integer multiplier is made
					// active, and names that are not found are skipped.
					for (int n=1; n<=20; ++n)
					{
						string bonusText = string.Format("{0}x", bonusMulti);
						string imgName   = string.Format("{0}x", n);
						// 타임 바
						GameObject multiSelect = ObjectUtil.Find(_timeBar, imgName);
						if (multiSelect != null)
						{
							if (bonusText == imgName)
							{
								multiSelect.SetActive(true);
							}
							else
							{
								multiSelect.SetActive(false);
							}
						}
						// 받기 버튼 배율
						multiSelect = ObjectUtil.Find(_collectMulti, imgName);
						if (multiSelect != null)
						{
							if (bonusText == imgName)
							{
								multiSelect.SetActive(true);
							}
							else
							{
								multiSelect.SetActive(false);
							}
						}
					}
				}
			}
		}

		public void SetButtonAniActive()
		{
			TimeBonusData bonus = CGameManager.Instance.TimebonusData;
			long remainTime = GetRemainTime();
			// At zero the countdown is pinned to 00:00:00, and the shown amount is refreshed from
			// `nextcoin`.
			if (remainTime == 0)  //받기 버튼이 노출가능 할 때 
			{
				_txtReadyTime.text = "00:00:00";

				_paycoin = bonus.nextcoin;
				_coinValue.text = _paycoin.ToString("##,##0");

				_collectBtn.SetActive(true);
				_partCollect.SetActive(true);
				_collectBtn.GetComponent<Button>().enabled = true;
			}
			else
			{
				// Otherwise the button and particle are hidden, and the countdown is formatted
				// from the remaining time.
				_leftTime = TimeUtil.GetLeftTime(remainTime);
				_txtReadyTime.text = _leftTime;

				_collectBtn.SetActive(false);
				_partCollect.SetActive(false);
				_collectBtn.GetComponent<Button>().enabled = false;
			}		

			SetTimeBonusBar();	
		}
	}
}
