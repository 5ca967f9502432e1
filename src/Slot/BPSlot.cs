/*
 * Runs one slot variant on top of CSlot. It shows server-reported progressive jackpot values
 * through count-up number animations bound to the JackpotUI fields, and it defines three fixed
 * reel strips. Each spin's pay is added to the balance, effect flags are set, and any jackpot hits
 * are revealed when the spin ends. InitSlot has to run before a bet reply or spin result arrives,
 * because those handlers index JackPotTextAnimation, which InitSlot fills with one entry per
 * JackpotUI field. Progressive arrays are read in reverse, so display i takes progs[Count-1-i]. A
 * jackpot pay entry is one with line -2 and bucks of 5 or more, and bucks-5 is its display index.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class BPSlot : CSlot
    {
        /// <summary>
        /// Jackpot text fields; position i here, in JackPotTextAnimation, and in the game's
        /// AnyAnimation array all refer to the same jackpot.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

        public BPSlot() : base() { }

        // @override
        public override void InitSlot()
        {
            for(int i = 0; i < JackpotUI.Count; i++)
            {
                // One animator is appended per UI field, so indices line up with JackpotUI;
                // calling InitSlot again would append a second set after the first.
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0ul, 10000000000000ul, 0ul));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }

        public override void StartMissFreeSpin(SpinData sd)
        {
            // Free spins resume only for the free-spin freegame value; any other value leaves the
            // slot unchanged.
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
            }
        }

        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
        }

        public override void okBetCallback(JsonData obj)
        {
            // When GameKind is below 1 the reply is dropped before the base handler runs.
            if (CGameManager.Instance.GameKind < 1)
                return;
            base.okBetCallback(obj);

            JsonData data = obj["progs"];
            long[] newProgs = new long[data.Count];

            newProgs = JsonMapper.ToObject<long[]>(data.ToJson());
            for (int i = 0; i < JackPotTextAnimation.Count; i ++)
            {
                // Each display is preset to 90% of its new value so that setProgressive counts up
                // only the last tenth. For example, with four displays and progs [5000, 20000,
                // 100000, 1000000], display 0 starts at 900000 and rises to 1000000; the
                // double-to-ulong cast truncates fractions.
                JackPotTextAnimation[i].setCurrent((ulong)(newProgs[JackPotTextAnimation.Count - (i + 1)] * 0.9));
            }
            // progs must hold at least as many values as there are displays, or the reversed index
            // falls outside the array.
            setProgressive(newProgs);
        }

        public override void setReelStrip()
        {
            ConstReel = new List<int[]>();
            // Replaces any previous strips with three fixed strips of different lengths, one per
            // reel position.
            ConstReel.Add(new[] { 0x10, 0x01, 0x0400, 0x04, 0x02, 0x20, 0x0200, 0x08, 0x01, 0x0100, 0x80, 0x10,
                                    0x01, 0x0800, 0x08, 0x40, 0x04, 0x1000, 0x02, 0x08, 0x40, 0x10, 0x80, 0x04,
                                    0x80, 0x80, 0x80, 0x02, 0x20, 0x0800 });
            ConstReel.Add(new[] { 0x10, 0x02, 0x0400, 0x04, 0x10, 0x02, 0x0200, 0x08, 0x10, 0x0100, 0x04, 0x80,
                                    0x20, 0x0800, 0x01, 0x04, 0x10, 0x1000, 0x01, 0x40, 0x08, 0x80, 0x80, 0x80, 
                                    0x10, 0x80, 0x02, 0x08, 0x0800 });
            ConstReel.Add(new[] { 0x80, 0x01, 0x0400, 0x08, 0x01, 0x20, 0x0200, 0x04, 0x08, 0x0100, 0x10, 0x40,
                                    0x02, 0x0800, 0x08, 0x04, 0x01, 0x1000, 0x04, 0x20, 0x02, 0x10, 0x80, 0x01,
                                    0x80, 0x80 });
        }

        // @override
        public override void ApplyResult(JsonData data)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;
            base.ApplyResult(data);

            SpinData sd = m_gm.CurrentSpinData;
            // Unlike the bet reply, there is no 90% preset here, so each display counts from
            // whatever value it currently shows.
            setProgressive(sd.progs);
        }

		/// <summary>
		/// Updates the result.
		/// 결과를 계산해주는 부분
		/// </summary>
		public override void CheckWin()
		{
			// Clears the win-display counters so that the new result's presentation starts from
			// the beginning.
			WinOffset = 0;
			WinShowAge = 0;

			SpinData sd = m_gm.CurrentSpinData;

			// Player Balance에 해당 라운드의 win금액을 추가
			Balance += sd.totalPay;
			GameWin += sd.totalPay;

			if (sd.isFreeSpin)
			{
				FreeSpinTotalWins += sd.totalPay;
				// Shows free-spin progress as index/total, e.g. "3/10".
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = string.Format(@"{0}/{1}", sd.freeindx, sd.freespin);
			}

			// 승 연출 타입별 이펙트 정하기.
			if (sd.totalPay > 0.001f)
			{
				// The flags are independent, so a single spin can set win, free-spin start,
				// retrigger and end together; a pay above 0.001 counts as a win.
				EffectCount[( int ) WAIT_CATE.WIN] = 1;
			}

			if (sd.initFreeSpin)
			{
				// 프리스핀 Start
				EffectCount[( int ) WAIT_CATE.FREEIN] = 1;  // Step 2
			}

			if (sd.isReinitFreeSpin)
			{
				// 프리스핀 More
				EffectCount[( int ) WAIT_CATE.MORE_FREE] = 1;  // Step 2
			}

			if (sd.isEndFreeSpin)
			{
				// 프리스핀 Win
				EffectCount[( int ) WAIT_CATE.FREEOUT] = 1;  // Step 3
			}

			// 결과 연출 진행
			InResult = true;
			EffectActive = 0;		// 승연출을 바로 시작
		}



        public override void OnSpinEnd()
        {
            // The cast throws if the current game is not a BPGame.
            BPGame game = (BPGame)CGame.Instance;
            base.OnSpinEnd();
            SpinData sd = CGameManager.Instance.CurrentSpinData;
         
            if (sd.pays != null)
            {
                for(int i = 0; i < sd.pays.Length; i ++)
                {
                    // bucks 5 maps to index 0; for example, bucks 7 turns on AnyAnimation[2] and
                    // hides JackpotUI[2] after writing the won amount into it. OnEffectEnd hides
                    // those animations again.
                    if(sd.pays[i].line == -2 && sd.pays[i].bucks > 4)
                    {
                        game.AnyAnimation[sd.pays[i].bucks - 5].SetActive(true);
                        JackpotUI[sd.pays[i].bucks - 5].gameObject.SetActive(false);
                        JackpotUI[sd.pays[i].bucks - 5].text = sd.pays[i].prog.ToString("#,###");
                    }
                }
            }
        }

        public override void OnEffectEnd()
        {
            base.OnEffectEnd();
            BPGame game = (BPGame)CGame.Instance;
            game.HideAnyAnimation();
        }


        public override void ScatterCheck()
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            // Scatters are counted per reel from the settled symbol data. At the top of each reel
            // the test uses the count from reels to its left only, so with scatters on reels 0 and
            // 1 it is reel 2 and later reels that get the predicted minimum rotate distance, and
            // reel 2 is flagged as the first.
            int nSatterCnt = 0;
            int nScatterLimitCnt = 0;
            bool bScatterCheck = false;         // 스캐터가 나왔는가의 체크 

            // 릴피니시 사운드 관련
            for (int nReelIdx = 0; nReelIdx < Reels.Count; nReelIdx++)
            {
                // 스캐터 개수
                if (Math.Max(nSatterCnt, nScatterLimitCnt) >= 2)
                {
                    Reels[nReelIdx].MinimumRotateDistance = MinimumRotateDistancePredict;
                    if (!bScatterCheck)
                    {
                        Reels[nReelIdx].bSlotIndicateFirst = true;      // 첫 스캐터가 나타나는 것을 알리기 위해
                        bScatterCheck = true;
                    }
                }

                for (int rowIdx = 0; rowIdx < RowCount; rowIdx++)
                {
                    // syms is laid out row by row, so with 3 reels, row 1 of reel 2 sits at 3*1+2
                    // = 5.
                    int code = data.syms[Reels.Count * rowIdx + nReelIdx];      // reel의 symbol보다 실제 정산 데이터를 참조해야 오류 발생 가능성 낮음
                    if (code == GetSatterCode())        // 스캐터 심볼일 때
                    {
                        nSatterCnt++;
                    }
                }
            }
        }

        public void setProgressive(long[] progs)
        {
            for(int i = 0; i < JackPotTextAnimation.Count; i ++)
            {
                // Moves each display to its new value over a duration of 3000, in the same
                // reversed order as okBetCallback.
                JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i + 1)], 3000);
            }
        }
        /// <summary>
        /// Passes the call to the third reel, which must be a BPReel.
        /// </summary>
        public void ReelAcc()
        {
            (Reels[2] as BPReel).ReelAcc();
        }
        /// <summary>
        /// Uses the same jackpot-entry test as OnSpinEnd and restarts each hit display from 90% of
        /// its prog up to the full amount; sd.pays must not be null here.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2 && sd.pays[i].bucks > 4)
                {
                    JackPotTextAnimation[sd.pays[i].bucks - 5].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[sd.pays[i].bucks - 5].ChangeTo((ulong)sd.pays[i].prog, 3000);
                }
            }
        }
    }
}
