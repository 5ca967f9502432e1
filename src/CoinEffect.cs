/*
 * Plays coin-burst effects on an object named CoinCanvas. GotoCoinPlay(string) refreshes the
 * aspect-dependent positions, picks a start point by type, and passes it to one of two burst
 * methods. Each burst spawns coins through NewCoin plus one light object. Every coin flies out to
 * a random nearby point, then to ENDPOINT, and is destroyed when that tween completes; the light
 * is destroyed when its last scale tween ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

namespace SytaTo
{
	public class CoinEffect : MonoBehaviour 
	{
		public const string DEFAULT			= "Default";		
		public const string DAILYSPIN		= "DailySpin";
		public const string GUESTDAILYSPIN	= "GuestDailySpin";
		public const string TIMEBONUS		= "TimeBonus";
		public const string LEVELUP			= "LevelUp";
		public const string BUYCOIN			= "BuyCoin";

		public GameObject _coinPrefab;
		public GameObject _coinLightPrefab;

		/// <summary>
		/// These are local positions under CoinCanvas. setScreenAspectRatio overwrites
		/// TIMEBONUS_POS and ENDPOINT from the ratio-specific sets.
		/// </summary>
		private Vector3 DEFAULT_POS			= new Vector3(0f, -145f);
		private Vector3 DAILYSPIN_POS		= new Vector3(0f, -115f);		
		private Vector3 TIMEBONUS_POS		= new Vector3(500f, -320f);
		private Vector3 TIMEBONUS_POS_2_1	= new Vector3(500f, -320f);
		private Vector3 TIMEBONUS_POS_16_9	= new Vector3(500f, -320f);
		private Vector3 TIMEBONUS_POS_16_10	= new Vector3(515f, -320f);
		private Vector3 TIMEBONUS_POS_3_2	= new Vector3(410f, -320f);
		private Vector3 TIMEBONUS_POS_4_3	= new Vector3(400f, -320f);
		private Vector3 LEVELUP_POS			= new Vector3(200f, 220f);		
		private Vector3 ENDPOINT			= new Vector3(-530f, 343f);
		private Vector3 ENDPOINT_2_1		= new Vector3(-470f, 343f);
		private Vector3 ENDPOINT_16_9		= new Vector3(-470f, 343f);
		private Vector3 ENDPOINT_16_10		= new Vector3(-400f, 343f);
		private Vector3 ENDPOINT_3_2		= new Vector3(-355f, 343f);
		private Vector3 ENDPOINT_4_3		= new Vector3(-350f, 343f);

		/// <summary>
		/// Bands are checked in order against the SystemUtil ratios. For example, an aspect above
		/// 16_9 and at most 16_10 takes (515, -320) and (-400, 343). The last two branches assign
		/// the same 4_3 pair, so anything above 3_2, or a value that matches no band, ends up
		/// there.
		/// </summary>
		public void setScreenAspectRatio()
		{
			float dAspect = SystemUtil.GetScreenAspectRatio();
			if(SystemUtil.SCREEN_RATIO_2_1 >= dAspect)
			{
				TIMEBONUS_POS = TIMEBONUS_POS_2_1;
				ENDPOINT = ENDPOINT_2_1;
			}
			else if(SystemUtil.SCREEN_RATIO_2_1 < dAspect && dAspect <= SystemUtil.SCREEN_RATIO_16_9)
			{
				TIMEBONUS_POS = TIMEBONUS_POS_16_9;
				ENDPOINT = ENDPOINT_16_9;
			}			
			else if(SystemUtil.SCREEN_RATIO_16_9 < dAspect && dAspect <= SystemUtil.SCREEN_RATIO_16_10)
			{
				TIMEBONUS_POS = TIMEBONUS_POS_16_10;
				ENDPOINT = ENDPOINT_16_10;
			}
			else if(SystemUtil.SCREEN_RATIO_16_10 < dAspect && dAspect <= SystemUtil.SCREEN_RATIO_3_2)
			{
				TIMEBONUS_POS = TIMEBONUS_POS_3_2;
				ENDPOINT = ENDPOINT_3_2;
			}
			else if(SystemUtil.SCREEN_RATIO_3_2 < dAspect && dAspect < SystemUtil.SCREEN_RATIO_4_3)
			{
				TIMEBONUS_POS = TIMEBONUS_POS_4_3;
				ENDPOINT = ENDPOINT_4_3;
			}
			else 
			{
				TIMEBONUS_POS = TIMEBONUS_POS_4_3;
				ENDPOINT = ENDPOINT_4_3;
			}
		}

		public void GotoCoinPlay(string type)
		{
			// Runs on every play, so a changed screen shape is picked up before any position is
			// read.
			setScreenAspectRatio();

			if(type == DAILYSPIN)
			{
				GotoCoinPlay(DAILYSPIN_POS);
			}
			else if(type == TIMEBONUS)
			{
				GotoCoinPlay(TIMEBONUS_POS);
			}
			else if(type == LEVELUP)
			{
				GotoCoinPlay1(LEVELUP_POS);
			}
			else
			{
				// Every other type, including GUESTDAILYSPIN and BUYCOIN, starts at DEFAULT_POS.
				GotoCoinPlay(DEFAULT_POS);
			}
		}

		/// <summary>
		/// Spawns ten coins. The light grows from zero to 1.5 in one second, then after a 1.3 s
		/// delay shrinks to 0.1 over one second and is destroyed.
		/// </summary>
		public void GotoCoinPlay(Vector3 trP)
		{
			int count = 10;
			for (int i = 0; i < count; i++)
			{
				NewCoin(i, trP);
			}

			GameObject go = (GameObject)Instantiate(_coinLightPrefab);
			// GameObject.Find returns null when no active CoinCanvas exists, and the next line
			// then throws.
			GameObject parent = GameObject.Find("CoinCanvas");
			go.transform.SetParent(parent.transform);
			go.transform.localPosition = trP;
			go.transform.localScale = Vector3.zero;

			go.transform.DOScale(1.5f, 1f).SetEase(Ease.OutQuint);
			go.transform.DOScale(0.1f, 1f).SetDelay(1.3f).SetEase(Ease.OutQuint).OnComplete(() =>
			                                                                              {
				EndLight(go);
			});
		}

		/// <summary>
		/// Spawns five coins. The light only tweens from zero to 0.1 over half a second before
		/// being destroyed.
		/// </summary>
		public void GotoCoinPlay1(Vector3 trP)
		{
			int count = 5;
			for (int i = 0; i < count; i++)
			{
				NewCoin(i, trP);
			}

			GameObject go = (GameObject)Instantiate(_coinLightPrefab);
			GameObject parent = GameObject.Find("CoinCanvas");
			go.transform.SetParent(parent.transform);
			go.transform.localPosition = trP;
			go.transform.localScale = Vector3.zero;

			go.transform.DOScale(0.1f, 0.5f).SetEase(Ease.OutQuint).OnComplete(() =>
			                                                                 {
				EndLight(go);
			});
		}
		
		private void EndLight(GameObject go)
		{
			Destroy (go);
		}
		
		private void NewCoin(int i, Vector3 trP)
		{
			GameObject go = (GameObject)Instantiate(_coinPrefab);
			GameObject parent = GameObject.Find("CoinCanvas");
			go.transform.SetParent(parent.transform);
			go.transform.localPosition = trP;
			go.transform.localScale = new Vector3(0, 0, 1);
			float r = UnityEngine.Random.Range(0f, 1f);
			
			// Starting the clip at a random normalized time keeps the coins out of step with each
			// other.
			Animator anim = go.GetComponent<Animator>();
			anim.Play("CommonCoinEX", 0, r);
			
			// num runs from 0 to 358 and goes straight into Sin and Cos. Range(4, 6) yields 4 or
			// 5, so each axis offset is 80 or 100 times its sine or cosine, drawn separately for x
			// and y.
			int num = UnityEngine.Random.Range(0, 359);
			float x = UnityEngine.Random.Range(4, 6) * 20 * Mathf.Sin(num) + trP.x;
			float y = UnityEngine.Random.Range(4, 6) * 20 * Mathf.Cos(num) + trP.y;
			Vector3 v3 = Vector3.zero;
			v3.x = x;
			v3.y = y;
			
			// Coin i bursts out from i*0.1 s for one second, then flies to ENDPOINT starting at 1
			// + i*0.1 s. For example, coin 3 bursts from 0.3 s to 1.3 s, lands at 2.3 s, and is
			// destroyed.
			go.transform.DOLocalMove(v3, 1).SetDelay(i * 0.1f).SetEase(Ease.OutQuint);
			go.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 1).SetDelay(i * 0.05f).SetEase(Ease.OutQuint);
			go.transform.DOLocalMove(new Vector3(ENDPOINT.x, ENDPOINT.y, 1), 1).SetDelay(1 + i * 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
			                                                                                                                                 {
				EndCoin(go);
			});
			
			go.transform.DOScale(new Vector3(0.3f, 0.3f, 1), 1).SetDelay(1 + i * 0.1f).SetEase(Ease.Linear);
		}
		private void EndCoin(GameObject go)
		{
			Destroy (go);
		}
	}
}
