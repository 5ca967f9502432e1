using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace SytaTo.Slot
{
	/// <summary>
	/// 슬롯 롤
	/// </summary>
	public class BEReel : CReel
	{
		public ImageFont imageFont;
		/// <summary>
		/// 심볼 위에 코인 금액을 표시하는 오브젝트.
		/// </summary>
		public GameObject[] coinFontSymbols;

		/// <summary>
		/// Random coin values on spinning reels are the line bet times one of these multipliers.
		/// For example, a total bet of 300 on 30 lines gives 10 per line, so values range from 60
		/// to 30000.
		/// </summary>
		int[] coinMul = new int[] { 6, 12, 18, 30, 60, 120, 180, 300, 600, 3000 };
		private List<Sprite> coinFontSprit = new List<Sprite>();

		/// <summary>
		/// 릴 업데이트.
		/// </summary>
		public override IEnumerator UpdateReel()
		{
			float symSize = (game.SymbolSizePlusMargin / 100.0f);
			while (State != REEL_STATE_BOUNCE_DN)
			{
				// dt is capped at 0.03 s so one slow frame cannot push the strip past more than a
				// symbol at a time.
				float dt = Mathf.Min(Time.deltaTime, 0.03f);
				float yPos = tr.localPosition.y;
				if (InStop && MinimumRotateDistance <= 0.0f)
				{
					// 멈추고 마지막 릴에 대해서는 멈춤.
					Speed = SpeedMax;
					float d = Speed * dt;
					yPos -= d;
					BreakY -= d;

					// 릴스트립의 마지막 심볼에 대해서는 BreakY에 의해서 
					// bounceDN 상태로 전환되고 릴이 정지한다.
					if (StopOffset < game.RowCount + 1)
					{// StopOffset < game.RowCount + 1 -- 반복 갱신
						if (yPos < -symSize)
						{ // BY -stop yPos < -symSize -- 반복
							yPos += symSize;
							BreakY += symSize;

							if (StopOffset < game.RowCount)
								SymbolShiftDown(FinalValues[StopOffset], true);
							else
								SymbolShiftDown(GetReelStripSymbol(), false);
							StopOffset++;
						}
					}
					else if ( yPos < -BreakY)
					{
						// 멈추는 시점을 더 디테일하게 조정할 필요가 있으면 이 부분을 조정해주시면 됩니다.
						// 멈추는 효과와 음향 시점을 이 부분에 맞춰 주시면 되고 이 부분을 조정하시면 멈추는 위치도 조정됩니다.
						InStop = false;
						ReelBounceDN();
					}
					// 마지막 심볼의 경우는 StopOffset 이 game.RowCount + 1 보다 큰 상태로 Break 로 반복문을 탈출한다.

				}
				else
				{
					// 가속은 일정한 속도로
					Speed = SpeedMax;
					
					// 릴을 위로 올림. -Y쪽으로 스크롤
					float d = Speed * dt;
					yPos -= d;
					
					// 최소 회전 시간이 멈추지 않고 계속 적용 되고 있다.
					// 마지막 릴은 멈춰야함으로, 멈추기 전의 릴들에 대해서 최소 회전 시간을 보장하는 것
					if (InStop)
					{
						// Once a stop is requested, the reel still has to travel
						// MinimumRotateDistance before the stopping phase begins.
						MinimumRotateDistance -= d;
					}
					
					// 각 y 축 1칸을 넘어버리면 
					if (yPos < -symSize)
					{
						yPos += symSize;
						// 릴 스트립 돌리는 부분
						SymbolShiftDown(GetReelStripSymbol());
					}
				}


				// Only the change in y is applied, so the scroll composes with any other movement
				// on the transform.
				float deltaY = yPos - tr.localPosition.y;
				tr.Translate(0, deltaY, 0);
				yield return null;
			}
		}

		/// <summary>
		/// 한칸 아래로 심볼 이동
		/// </summary>
		/// <param name="addedValue">Added value.</param>
		/// <param name="force">If set to <c>true</c> force.</param>
		public override void SymbolShiftDown(int addedValue, bool force = false)
		{
			for (int y = 0; y < game.RowCount + 1; y++)
			{
				if (y == game.RowCount)
				{
					SetSymbol(y, addedValue, force);
				}
				else
				{
					Symbols[y].GetComponent<SpriteRenderer>().sprite = Symbols[y + 1].GetComponent<SpriteRenderer>().sprite;
					// Each coin label moves down with its symbol, so the values stay on the same
					// coins while the reel spins.
					if (coinFontSymbols[y + 1].activeSelf)
					{
						coinFontSymbols[y].GetComponent<SpriteRenderer>().sprite = coinFontSymbols[y + 1].GetComponent<SpriteRenderer>().sprite;
						coinFontSymbols[y].transform.localPosition = coinFontSymbols[y + 1].transform.localPosition;
						coinFontSymbols[y].SetActive (true);
					}
					else
						coinFontSymbols[y].SetActive (false);
				}
			}
		}

		/// <summary>
		/// 릴에 심볼을 배치(?)
		/// </summary>
		/// <param name="y">Y.</param>
		/// <param name="Value">Value.</param>
		/// <param name="lastSym">If set to <c>true</c> last sym.</param>
		public override void SetSymbol (int y, int Value, bool lastSym = false)
		{
			RealtimeValues[y] = Value;
			try
            {
				// A sprite named 2048 above this one means a coin shown across two rows, so its
				// label is copied rather than rolled again.
				if (Value == 2048)
                {
					if (y > 0) // symbol이 map의 맨 끝이 아니라면..
					{
						if (lastSym)
						{// 릴스트립의 마지막 심볼인 경우.
							int quot = 0;
							int idx = 0;
							SpinData lastData = CGameManager.Instance.CurrentSpinData;
							// Final coin values come from extras, a row-by-row 5-column grid. When
							// StopOffset is 0, y lands on row 2; for example, reel 1 at StopOffset
							// 0 reads extras[11].
							idx = 5 * (2 - StopOffset) + ID;
							quot = (int)lastData.extras[idx];

							addCashFont(quot, y);

						}
						else if (Symbols[y-1].GetComponent<SpriteRenderer>().sprite.name == "2048")
                        {
							// 만약에 이전 심볼이 특수 심볼(2048)인 경우
							coinFontSymbols[y].GetComponent<SpriteRenderer>().sprite = coinFontSymbols[y-1].GetComponent<SpriteRenderer>().sprite;
							coinFontSymbols[y].transform.localPosition = coinFontSymbols[y-1].transform.localPosition;
							coinFontSymbols[y].SetActive(true);
						}
                        else
                        {
                            // 이전 심볼은 특수 심볼(2048)이 아닌 경우
							int quot = 0;
							int idx = 0;
							idx = UnityEngine.Random.Range (0, coinMul.Length);
							// A TotalBet smaller than Line gives 0, so the coin shows 0.
							int val = (int)((float)game.TotalBet/game.Line);
							quot = val * coinMul [idx];

							addCashFont(quot, y);
						}
					}
                    else
                    {
						// 릴스트립의 마지막이 아닌 경우 == 처음인 경우..
						int quot = 0;
						int idx = 0;
						idx = UnityEngine.Random.Range (0, coinMul.Length);
						int val = (int)((float)game.TotalBet/game.Line);
						quot = val * coinMul [idx];

						addCashFont(quot, y);
					}
				}
                else
                {
					coinFontSymbols[y].SetActive(false);
                }
				
				Sprite sprit = null;

				sprit = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
				if (sprit == null)
                {
					Symbols[y].GetComponent<SpriteRenderer>().sprite.name = Value.ToString();
                }
				Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
				// The sprite is named after the symbol code so later checks can recognise bonus
				// symbols by name.
				Symbols[y].GetComponent<SpriteRenderer>().sprite.name = Value.ToString();
            }
            catch (Exception ex)
            {
				// Any failure falls back to the symbol with code 1.
				Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(1).prfab);
			}
		}

		void addCashFont(int val, int y)
		{
			Sprite coinSprite = getCashFontSprite(val);

			coinFontSymbols[y].GetComponent<SpriteRenderer>().sprite = coinSprite;
			coinFontSymbols[y].SetActive(true);

			// Each label sprite is kept so destroyCoinFont can release it later.
			coinFontSprit.Add(coinSprite);
		}

		/// <summary>
		/// 릴스트립을 연결함.
		/// 랜덤화 하고 배치.
		/// </summary>
		public override void SetSymbolRandom()
		{
			ReelStripPos = UnityEngine.Random.Range(0, game.ConstReel[ID].Length);

			for (int i = 0; i < game.RowCount + 1; i ++)
			{
				var symbolValue = game.ConstReel[ID][(i + ReelStripPos) % game.ConstReel[ID].Length];
				SetSymbol(i, symbolValue);
				RealtimeValues[i] = symbolValue;
			}
		}

		public override void ChangeSymbol(int y, int Value, bool lastSym = false)
		{
			RealtimeValues[y] = Value;
			try
			{
				GameObject go = CObjectPool.Spawn(
										game.GetSymbolByCode(Value).prfab,
										tr,
										SymbolPos[y]
										);
				Symbols[y] = go;
                if (Value == 2048)
				{
					SpinData lastData = CGameManager.Instance.CurrentSpinData;
					// Same row-major lookup as SetSymbol, but by row y: row 0 reads from the third
					// row of extras.
					int idx = 5 * (2 - y) + ID;
					int quot = (int)lastData.extras[idx];

					Sprite sprit = getCashFontSprite(quot);

					coinFontSprit.Add(sprit);

					if (quot > 0)
					{
						GameObject goCoin = ObjectUtil.Find (go, "coin", true);
						GameObject goCoinFont = ObjectUtil.Find (go, "coinFont", true);
						GameObject goCoinFont1 = ObjectUtil.Find (go, "coinFont1", true);
						goCoin.GetComponent<SpriteRenderer> ().sprite = sprit;
						goCoinFont.GetComponent<SpriteRenderer> ().sprite = sprit;
						goCoinFont1.GetComponent<SpriteRenderer> ().sprite = sprit;
					}
				}

			}
			catch
			{
				GameObject go = CObjectPool.Spawn(game.GetSymbolByCode(1).prfab);
				go.transform.SetParent(tr);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = SymbolPos[y];
				Symbols[y] = go;
				Symbols[y].transform.localScale = Vector3.one;
			}
		}

		void destroyCoinFont()
		{
			for(int i = coinFontSprit.Count - 1; i >= 0; i--)
			{
				Destroy(coinFontSprit[i]);
				coinFontSprit.RemoveAt(i);
			}
		}

		Sprite getCashFontSprite(int value)
		{
			string strFormat = "#,##0";
			string formatted = string.Empty;

			long q = 0;
			int i = 0;
			// Values of 10,000,000 and up are shown in millions, and values from 1,000,000 in
			// thousands. For example, 25,000,000 becomes "25m" and 1,500,000 becomes "1,500k".
			if (value >= 10000000)
			{
				q = value / 1000000;
				formatted = q.ToString (strFormat) + "m";
			}
			else if (value >= 1000000)
			{
				q = value / 1000;
				formatted = q.ToString (strFormat) + "k";
			}
			else
			{
				formatted = value.ToString (strFormat);
			}

			Sprite sprit = null;
			// A value matches a sprite only by exact name, so if no sprite has that formatted name
			// the label gets null.
			for (i = 0; i < (game as BESlot).CoinImgFont.Count; i++)
			{
				if ((((game as BESlot).CoinImgFont)[i]).name == formatted)
				{
					sprit = (game as BESlot).CoinImgFont[i];
				}
			}

			return sprit;
		}
    }
}
