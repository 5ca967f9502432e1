/*
 * Drives one slot game's reels and result presentation on top of CSlot. setEnterProtocol loads
 * paylines and bets and caches the stack-wild, accelerator and reel-stop objects, setReelStrip
 * picks five strips for the base or a free game, and ScatterCheck marks a reel for a longer spin
 * before results land. Each frame Update stops reels left to right, then CheckWin queues effects
 * in EffectCount and Update walks those slots while cycling win-line displays, ending through
 * EffectEndCallback. ShowWild and ShowWildEnd run the EXTRA effect.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;

namespace SytaTo.Slot
{
    public class QASlot : CSlot
    {
        // Effect slots, as QAGame.OnEffectShow routes them: 1 ShowWild, 3 total win, 7 choice, 8 more free spins
        enum EFFECT_TYPE { WIN = 0, EXTRA = 1, FREESPIN_END = 3, FROZEN = 7, REINIT_FREE_SPIN = 8 }
        /// <summary>
        /// Passed to QAFreespin.Show when StartMissFreeSpin reopens an unfinished choice.
        /// </summary>
        public const int FreeSpinReInit     = 10;

        /// <summary>
        /// Limits the Wild2x sound to one play per spin; ShowAllPayLine sets it and ScatterCheck
        /// clears it.
        /// </summary>
        private bool isWild2xSound = false;

        /// <summary>
        /// Same once-per-spin guard for the StackWild sound in ShowWild, also cleared by
        /// ScatterCheck.
        /// </summary>
        private bool isStackWildSound = false;

        /// <summary>
        /// Filled in setEnterProtocol from Reel01 to Reel04, so entry 0 belongs to reel index 1;
        /// ShowWild and playStackWinAni subtract one from the reel index to reach an entry.
        /// </summary>
        public List<GameObject> StackWild = new List<GameObject>();
        public List<GameObject> StackWild2x = new List<GameObject>();
        /// <summary>
        /// Filled only in setEnterProtocol: three ACC entries (ACC02 to ACC04) and five ReelStop
        /// entries (Reel0 to Reel4).
        /// </summary>
        public List<GameObject> ReelACC = new List<GameObject>();
        public List<GameObject> ReelStop = new List<GameObject>();

        public QASlot() { ; }

        /// <summary>
        /// Resumes an unfinished free game. A free-spin state restores ChoiceNum from freekind
        /// before setReelStrip so the matching free strips load; a choice state reopens the choice
        /// screen instead.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                ChoiceNum = sd.freekind;
                setReelStrip();
                StartFreeSpin();
            }
            else if (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                QAFreespin.Show(FreeSpinReInit);
                // With InEffectShow and InResult set, Update's effect walk cannot advance while
                // the choice is open.
                InEffectShow = true;
                InResult = true;
            }
        }

        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            // The check keeps a repeated call from restarting the looping free-game music.
            if( !SoundPlayer.Instance.IsSoundPlaying( "FreeGame_BGM" ) ){
                SoundPlayer.Instance.SoundPlayByName( "FreeGame_BGM", 1, true );
            }
        }

        /// <summary>
        /// Rebuilds ConstReel with five strips. Base strips serve a spin that is neither choice nor
        /// free; a choice or free spin takes the set for ChoiceNum 1 or 2. Every other case,
        /// including no spin data or another ChoiceNum, reaches the last branch, which repeats the
        /// base strips.
        /// </summary>
        public override void setReelStrip()
        {

            SpinData cSpinData = CGameManager.Instance.CurrentSpinData;

            // Created on first use and cleared afterwards, so strips from an earlier mode never
            // remain.
            if(ConstReel == null){
                ConstReel = new List<int[]>();
            }else {
                ConstReel.Clear();
            }

            if (cSpinData != null && !cSpinData.isChoice && !cSpinData.isFreeSpin)
            {
                ConstReel.Add(new[] { 1024, 4, 2, 2, 2, 256, 32, 512, 2, 64, 256, 32, 128, 128, 128, 4, 256, 4096, 1, 64, 16, 64, 128, 1, 1, 1, 512, 32, 64, 1024, 1024, 1024, 1024, 2, 128, 1, 4096, 64, 256, 8, 128, 128, 128, 16, 4096, 256, 64, 64, 64, 32, 128, 256, 64, 1, 256, 256, 4096, 1024, 2, 128, 16, 512, 512, 512, 64, 16, 1024, 4, 4096, 8, 1024, 32, 64, 8, 256, 4096, 8 });
                ConstReel.Add(new[] { 32, 4096, 16, 512, 4, 8, 128, 4, 4, 4, 512, 32, 2048, 64, 8, 256, 4096, 64, 8, 256, 1, 1024, 1024, 1024, 1024, 16, 256, 128, 1, 256, 256, 256, 128, 32, 2048, 4, 64, 256, 512, 512, 512, 8, 4, 4, 4, 16, 2048, 1, 256, 8, 4096, 1024, 256, 64, 32, 1024, 2, 128, 256, 64, 4, 128, 64, 1024, 2, 64, 128, 1, 4096, 256, 4, 4, 4, 2, 64, 64, 64, 2, 256 });
                ConstReel.Add(new[] { 512, 64, 4, 1024, 32, 512, 2, 64, 8, 8, 4096, 32, 256, 4, 16, 16, 16, 128, 64, 1024, 1024, 8, 256, 64, 32, 16, 64, 256, 128, 512, 2, 128, 1024, 64, 1, 2048, 256, 2, 4096, 16, 128, 2048, 2, 256, 4096, 16, 128, 128, 128, 32, 128, 512, 8, 4096, 16, 256, 64, 1, 1024, 256, 2048, 8, 64, 64, 64, 1, 128, 256, 64, 1024, 1024, 1024, 1024, 4, 512, 1, 64, 4, 2, 2, 2, 32 });
                ConstReel.Add(new[] { 32, 4096, 4, 4, 16, 4096, 4, 128, 8, 8, 512, 32, 2048, 8, 64, 16, 256, 8, 4096, 64, 256, 1, 1024, 1024, 1024, 1024, 16, 512, 256, 128, 2048, 1, 256, 256, 256, 128, 32, 2048, 4, 64, 256, 512, 512, 512, 8, 1, 1, 1, 16, 1, 256, 32, 4096, 1024, 256, 64, 32, 1024, 128, 256, 2048, 4, 128, 64, 1024, 2, 64, 128, 1, 2, 256, 8, 8, 8, 2, 64, 64, 64, 2, 256});
                ConstReel.Add(new[] { 1024, 4, 2, 2, 2, 256, 32, 512, 2, 64, 256, 32, 128, 128, 128, 4, 256, 4096, 1, 64, 16, 64, 128, 1, 1, 1, 512, 32, 64, 1024, 1024, 1024, 1024, 2, 128, 1, 4096, 64, 256, 8, 128, 128, 128, 16, 4096, 256, 64, 64, 64, 32, 128, 256, 64, 1, 256, 256, 4096, 1024, 2, 128, 16, 512, 512, 512, 64, 16, 1024, 4, 4096, 8, 1024, 32, 64, 8, 256, 4096, 8 });
            }
            else
            {
                if (cSpinData != null && (cSpinData.isChoice || cSpinData.isFreeSpin) && ChoiceNum == 1)
                {
                    ConstReel.Add(new[] { 128, 1024, 1024, 64, 64, 256, 512, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 64, 256, 128, 128, 1024, 256, 128, 64, 1024, 128, 256, 1024, 64, 128, 256, 512, 512, 512, 512, 128, 64, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 256 });
                    ConstReel.Add(new[] { 256, 64, 128, 512, 64, 4096, 128, 64, 64, 64, 256, 2048, 64, 512, 512, 512, 512, 128, 256, 2048, 64, 1024, 128, 256, 64, 64, 64, 512, 128, 2048, 1024, 64, 128, 1024, 1024, 1024, 1024, 256, 128, 64, 512, 256, 256, 256, 128, 1024, 256, 128, 128, 128 });
                    ConstReel.Add(new[] { 64, 2048, 128, 256, 1024, 64, 64, 256, 4096, 64, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 512, 64, 256, 512, 128, 256, 256, 256, 128, 64, 64, 2048, 512, 256, 256, 128, 64, 64, 64, 1024, 256, 128, 128, 128, 512, 64, 256, 128, 128, 512, 1024, 128, 512 });
                    ConstReel.Add(new[] { 512, 128, 256, 2048, 64, 64, 1024, 4096, 128, 128, 128, 512, 256, 64, 512, 512, 512, 64, 2048, 256, 64, 1024, 128, 64, 64, 64, 128, 256, 64, 64, 128, 1024, 1024, 1024, 4096, 128, 64, 256, 1024, 128, 64, 256, 256, 256, 128, 64, 256, 128, 4096, 64, 128, 512 });
                    ConstReel.Add(new[] { 128, 256, 512, 4096, 128, 64, 512, 128, 64, 64, 64, 128, 256, 64, 128, 1024, 256, 256, 64, 128, 256, 64, 4096, 128, 256, 128, 128, 128, 512, 512, 512, 512, 256, 64, 128, 1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 64, 256, 512, 64, 64, 4096 });
                }
                else if (cSpinData != null && (cSpinData.isChoice || cSpinData.isFreeSpin) && ChoiceNum == 2)
                {
                    ConstReel.Add(new[] { 1, 4, 64, 64, 8, 512, 2, 128, 128, 64, 256, 256, 16, 64, 64, 4096, 16, 64, 4, 2, 128, 128, 32, 16, 1024, 1024, 128, 512, 32, 128, 128, 16, 8, 256, 256, 8, 64, 64, 1, 128, 64, 64, 8, 4, 512, 512, 256, 4, 2, 128, 32, 64 });
                    ConstReel.Add(new[] { 16, 64, 256, 8, 128, 128, 1, 64, 64, 64, 32, 2048, 64, 64, 256, 256, 256, 128, 4, 8, 64, 64, 4, 8, 4096, 64, 16, 2, 128, 128, 16, 512, 128, 1024, 1024, 1024, 64, 2, 128, 64, 1, 512, 512, 512, 1024, 32, 4096, 128, 128, 128, 32, 256});
                    ConstReel.Add(new[] { 512, 2048, 32, 512, 16, 256, 128, 4, 4096, 64, 64, 64, 128, 16, 1024, 1024, 1024, 8, 64, 64, 128, 128, 8, 64, 128, 128, 512, 64, 128, 2, 256, 256, 512, 4, 1, 128, 128, 128, 32, 4096, 64, 64, 64, 2, 128, 8, 64, 64, 256, 256, 256, 1 });
                    ConstReel.Add(new[] { 2, 512, 16, 64, 64, 8, 32, 4096, 128, 128, 128, 1, 256, 128, 512, 512, 512, 64, 2048, 4, 64, 8, 128, 64, 64, 64, 256, 32, 16, 128, 2, 1024, 1024, 1024, 4, 64, 64, 8, 16, 1024, 64, 256, 256, 256, 128, 32, 4, 128, 4096, 1, 64, 64 });
                    ConstReel.Add(new[] { 64, 16, 8, 64, 64, 128, 2, 32, 128, 128, 128, 64, 32, 128, 64, 256, 256, 256, 128, 2, 4, 128, 4096, 64, 1, 64, 64, 64, 128, 512, 512, 512, 4, 128, 64, 1024, 1024, 1024, 4, 8, 256, 16, 32, 64, 128, 8, 16, 128, 1, 4096});
                }
                else
                {
                    ConstReel.Add(new[] { 1024, 4, 2, 2, 2, 256, 32, 512, 2, 64, 256, 32, 128, 128, 128, 4, 256, 4096, 1, 64, 16, 64, 128, 1, 1, 1, 512, 32, 64, 1024, 1024, 1024, 1024, 2, 128, 1, 4096, 64, 256, 8, 128, 128, 128, 16, 4096, 256, 64, 64, 64, 32, 128, 256, 64, 1, 256, 256, 4096, 1024, 2, 128, 16, 512, 512, 512, 64, 16, 1024, 4, 4096, 8, 1024, 32, 64, 8, 256, 4096, 8 });
                    ConstReel.Add(new[] { 32, 4096, 16, 512, 4, 8, 128, 4, 4, 4, 512, 32, 2048, 64, 8, 256, 4096, 64, 8, 256, 1, 1024, 1024, 1024, 1024, 16, 256, 128, 1, 256, 256, 256, 128, 32, 2048, 4, 64, 256, 512, 512, 512, 8, 4, 4, 4, 16, 2048, 1, 256, 8, 4096, 1024, 256, 64, 32, 1024, 2, 128, 256, 64, 4, 128, 64, 1024, 2, 64, 128, 1, 4096, 256, 4, 4, 4, 2, 64, 64, 64, 2, 256 });
                    ConstReel.Add(new[] { 512, 64, 4, 1024, 32, 512, 2, 64, 8, 8, 4096, 32, 256, 4, 16, 16, 16, 128, 64, 1024, 1024, 8, 256, 64, 32, 16, 64, 256, 128, 512, 2, 128, 1024, 64, 1, 2048, 256, 2, 4096, 16, 128, 2048, 2, 256, 4096, 16, 128, 128, 128, 32, 128, 512, 8, 4096, 16, 256, 64, 1, 1024, 256, 2048, 8, 64, 64, 64, 1, 128, 256, 64, 1024, 1024, 1024, 1024, 4, 512, 1, 64, 4, 2, 2, 2, 32 });
                    ConstReel.Add(new[] { 32, 4096, 4, 4, 16, 4096, 4, 128, 8, 8, 512, 32, 2048, 8, 64, 16, 256, 8, 4096, 64, 256, 1, 1024, 1024, 1024, 1024, 16, 512, 256, 128, 2048, 1, 256, 256, 256, 128, 32, 2048, 4, 64, 256, 512, 512, 512, 8, 1, 1, 1, 16, 1, 256, 32, 4096, 1024, 256, 64, 32, 1024, 128, 256, 2048, 4, 128, 64, 1024, 2, 64, 128, 1, 2, 256, 8, 8, 8, 2, 64, 64, 64, 2, 256 });
                    ConstReel.Add(new[] { 1024, 4, 2, 2, 2, 256, 32, 512, 2, 64, 256, 32, 128, 128, 128, 4, 256, 4096, 1, 64, 16, 64, 128, 1, 1, 1, 512, 32, 64, 1024, 1024, 1024, 1024, 2, 128, 1, 4096, 64, 256, 8, 128, 128, 128, 16, 4096, 256, 64, 64, 64, 32, 128, 256, 64, 1, 256, 256, 4096, 1024, 2, 128, 16, 512, 512, 512, 64, 16, 1024, 4, 4096, 8, 1024, 32, 64, 8, 256, 4096, 8 });
                }
            }
        }

        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;

            // Appends every betchans row in order, e.g. rows {1,2} and {5,10} give 1, 2, 5, 10.
            for (int i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (int k = 0; m_paylines.betchans[i].Length > k; k++)
                {
                    BetTable.Add(m_paylines.betchans[i][k]);
                }
            }

            // Bet Setting
            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                // An unlocked bet index above -1 wins; otherwise the index is derived from the
                // initial total bet.
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(this.setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CSlotProtocol.SlotBet().Call(new global::System.Action<JsonData>(okBetCallback), null, false);
            // Each entry is found by walking StackWild, then the reel node, then the overlay.
            StackWild.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel01", true), "StackWild", true));
            StackWild.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel02", true), "StackWild", true));
            StackWild.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel03", true), "StackWild", true));
            StackWild.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel04", true), "StackWild", true));

            StackWild2x.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel01", true), "StackWild2X", true));
            StackWild2x.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel02", true), "StackWild2X", true));
            StackWild2x.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel03", true), "StackWild2X", true));
            StackWild2x.Add(ObjectUtil.Find(ObjectUtil.Find(ObjectUtil.Find(gameObject, "StackWild", true), "Reel04", true), "StackWild2X", true));

            ReelACC.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ACC", true), "ACC02", true));
            ReelACC.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ACC", true), "ACC03", true));
            ReelACC.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ACC", true), "ACC04", true));

            ReelStop.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ReelStop", true), "Reel0", true));
            ReelStop.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ReelStop", true), "Reel1", true));
            ReelStop.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ReelStop", true), "Reel2", true));
            ReelStop.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ReelStop", true), "Reel3", true));
            ReelStop.Add(ObjectUtil.Find(ObjectUtil.Find(gameObject, "ReelStop", true), "Reel4", true));
        }

        /// <summary>
        /// Stops reels early on request. Nothing happens unless a result has arrived and no
        /// level-up effect runs. With a result, SpinAge becomes 0.51 and a waiting ActiveReel of -1
        /// becomes 0.
        /// </summary>
        public override void ReelSnap()
        {

            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect) return;

            if (InResult)
            {
                SpinAge = 0.51f;

                if (ActiveReel < 0) ActiveReel = 0;
            }

            // Reels from the first one ScatterCheck flagged onward keep turning; with no flag,
            // every reel from ActiveReel is stopped.
            var slotIndicateReelTime = Reels.Count;

            for (var i = 0; i < Reels.Count; i++)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    slotIndicateReelTime = i;
                    break;
                }
            }


            for (var i = ActiveReel; i < slotIndicateReelTime; i++)
            {
                if (!Reels[i].Completed())
                {
                    // The distance is zeroed only when it still equals the slot default, so a
                    // raised distance is kept.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance )
                    {
                        Reels[i].MinimumRotateDistance = 0;
                    }

                    Reels[i].Stop();

                }

            }

        }

        /// <summary>
        /// Re-enables every symbol sprite and hides its Win child, so a new payline display starts
        /// with no earlier highlight.
        /// </summary>
        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows all winning lines at once. Each pay's pos is turned into a binary string, e.g. 6
        /// becomes "110", which the symbol and stack animations read bit by bit.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();

            // Plays Wild2x once if any cell holds code 8192; the flag stays set until ScatterCheck
            // runs on the next spin.
            for (int i = 0; i < m_gm.CurrentSpinData.symn; i++)
            {
                if (m_gm.CurrentSpinData.syms[i] == 8192 && !isWild2xSound)
                {
                    SoundPlayer.Instance.SoundPlayByName("Wild2x", 0f, false);
                    isWild2xSound = true;
                }

            }

            for (int j = 0; j < m_gm.CurrentSpinData.pays.Length; j++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[j];
                string indexBin = System.Convert.ToString(pd.pos, 2);
                playSymbolAni(indexBin);
                playStackWinAni(indexBin);
            }
        }

        /// <summary>
        /// Restarts the Win animation on overlays hit by a pay. Characters run left to right, so
        /// bit = Length - (i + 1) counts from the low end. The overlay index is bit % Reels.Count -
        /// 1: with five reels "110" gives bits 2 and 1, hence overlays 1 and 0, while a bit in
        /// column 0 gives -1 and is skipped.
        /// </summary>
        void playStackWinAni( string index )
        {
            var bit = 0;
            var stack = 0;

            for (var i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    bit = index.Length - (i + 1);
                    stack = bit % Reels.Count - 1;

                    if (stack < 0)
                    {
                        continue;
                    }

                    if (StackWild[stack].activeSelf && ObjectUtil.Find(StackWild[stack], "Win", true))
                    {
                        // Switching Win off and on restarts its animation even when it is already
                        // showing.
                        ObjectUtil.Find(StackWild[stack], "Win", true).SetActive(false);
                        ObjectUtil.Find(StackWild[stack], "Win", true).SetActive(true);
                    }

                    if (StackWild2x[stack].activeSelf && ObjectUtil.Find(StackWild2x[stack], "Win", true))
                    {
                        ObjectUtil.Find(StackWild2x[stack], "Win", true).SetActive(false);
                        ObjectUtil.Find(StackWild2x[stack], "Win", true).SetActive(true);
                    }
                }
            }

        }

        /// <summary>
        /// Shows one pay at a time, with WinOffset 1 showing pays[0]. While EffectActive is still
        /// 0, the call also clears InEffectShow and moves past the WIN slot, letting Update's
        /// effect walk go on while lines keep cycling.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }

            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
            {
                return;
            }

            PayData pd = m_gm.CurrentSpinData.pays[(WinOffset) - 1];
            string indexBin = System.Convert.ToString(pd.pos, 2);

            stopSymbolAni();
            playSymbolAni(indexBin);

            playStackWinAni(indexBin);
        }

        /// <summary>
        /// Per-frame state machine, in order: a popup or scene change pauses everything; GameKind
        /// below 1 does nothing; a pending EXTRA effect is shown first and blocks the rest while
        /// shown; win lines cycle; the effect slots are walked; last, reels are stopped while
        /// spinning.
        /// </summary>
        public override void Update()
        {
            if ( ( CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() ) || CSceneManager.Instance.ReplaceScene )
            {
                return;
            }

            if (CGameManager.Instance.GameKind < 1)
            {
                return;
            }

            if (!InSpin && !InEffectShow && InResult && EffectCount[(int)EFFECT_TYPE.EXTRA] == 1)
            {
                InEffectShow = true;
                EffectShowCallback.Invoke((int)EFFECT_TYPE.EXTRA);
                return;
            }

            if (InEffectShow && EffectCount[(int)EFFECT_TYPE.EXTRA] == 1)
            {
                return;
            }

            // Win Check
            if (!InSpin && EffectCount[(int)EFFECT_TYPE.WIN] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                {
                    return;
                }

                // WinShowAge of 0 starts a display period. Offset 0 shows all lines together,
                // later offsets one pay each; with three pays the cycle is all, 1, 2, 3, then all
                // again.
                if (WinShowAge == 0f)
                {
                    if (WinOffset == 0)
                    {
                        // Set only while EffectActive is still 0; a big win also sets
                        // InEffectPopup.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;

                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup = false;
                            }
                        }

                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EFFECT_TYPE.FROZEN] == 1)
                        {
                            ShowAllPayLine();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        ShowEachPayLine();
                    }

                }
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0f;
                    WinOffset++;
                    if (m_gm != null && m_gm.CurrentSpinData != null && WinOffset > m_gm.CurrentSpinData.pays.Length) WinOffset = 0;
                }
            }

            // EffectActive steps through slots 0 to 8, skipping zero counts. A queued slot raises
            // InEffectShow and calls EffectShowCallback, except WIN, which ShowEachPayLine
            // releases; with no callback the slot is cleared and skipped. At 9 the result ends
            // through OnEffectEnd and EffectEndCallback.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                if (EffectActive >= ((int)EFFECT_TYPE.REINIT_FREE_SPIN + 1))
                {
                    if (EffectEndCallback != null)
                    {
                        // FspinGap passes 0 on the first frame with positive deltaTime, so this
                        // fires then and resets the gap.
                        FspinGap += Time.deltaTime;
                        if (FspinGap > 0f)
                        {
                            InResult = false;
                            FspinGap = 0f;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }

                    }
                }
                else if (EffectCount[(int)EffectActive] == 0)
                {
                    EffectActive++;
                }
                else if (EffectShowCallback != null)
                {
                    InEffectShow = true;
                    if (EffectActive != (int)EFFECT_TYPE.WIN)
                        EffectShowCallback.Invoke((int)EffectActive);
                }
                else
                {
                    EffectCount[(int)EffectActive] = 0;
                    EffectActive++;
                }
                return;
            }

            if (!InSpin) return;

            // ActiveReel -1 means no reel is stopping: reel 0 is stopped once SpinAge passes
            // FirstReelStopTime and a result exists. Afterwards each PreCompleted reel fires
            // ReelStopCallback and the next reel is stopped.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if ((SpinAge > FirstReelStopTime) && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if (Reels[ActiveReel].PreCompleted())
            {
                if (ReelStopCallback != null) ReelStopCallback.Invoke(ActiveReel);

                ActiveReel++;

                if (ActiveReel >= Reels.Count)
                {
                    InSpin = false;

                    // CheckWin runs before SpinEndCallback, so the callback sees the queued
                    // effects and the new balance.
                    CheckWin();
                    if (SpinEndCallback != null) SpinEndCallback.Invoke();
                }
                else
                {
                    Reels[ActiveReel].Stop();
                }
            }
        }


        /// <summary>
        /// Books the result and queues effects. totalPay is added to Balance and GameWin, and to
        /// FreeSpinTotalWins for a free or choice spin. Each queued effect sets its slot to 1, and
        /// this method clears none. InResult true with EffectActive 0 starts Update's effect walk.
        /// </summary>
        public override void CheckWin()
        {

            WinOffset   = 0;
            WinShowAge  = 0f;
            var cSpinData = m_gm.CurrentSpinData;

            // Game Total Result 
            Balance += cSpinData.totalPay;                // Operator remain credit

            GameWin += cSpinData.totalPay;                // Result totalPay amount

            if( cSpinData.isFreeSpin)
                FreeSpinTotalWins += cSpinData.totalPay;

            if (cSpinData.isChoice)
                FreeSpinTotalWins += cSpinData.totalPay;

            // A total above 0.001 or any pay entry queues the win display, so a zero pay still
            // shows its lines.
            if (cSpinData.totalPay > 0.001 || (cSpinData.pays != null && cSpinData.pays.Length > 0))
            {
                EffectCount[(int)EFFECT_TYPE.WIN] = 1;
            }

            // 공용 조건
            if (cSpinData.isChoice)
                EffectCount[(int)EFFECT_TYPE.FROZEN]  = 1;

            // extras is read without a null check, so it must be set here.
            if (cSpinData.extras.Length > 0)
                EffectCount[(int)EFFECT_TYPE.EXTRA]     = 1;
            // A re-init queues only when the previous spin still had free spins left.
            if (cSpinData.isReinitFreeSpin && m_gm.LastSpinData != null && m_gm.LastSpinData.freespin > 0)
                EffectCount[(int)EFFECT_TYPE.REINIT_FREE_SPIN] = 1;

            // Shows progress as freeindx/freespin, e.g. 3/10, unless a re-init is queued.
            if (cSpinData.isFreeSpin && EffectCount[(int)EFFECT_TYPE.REINIT_FREE_SPIN] != 1)
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = cSpinData.freeindx + "/" + cSpinData.freespin;

            if (cSpinData.isEndFreeSpin)
                EffectCount[(int)EFFECT_TYPE.FREESPIN_END]  = 1;

            InResult = true;
            EffectActive = 0;
        }

        public void HideWild()
        {
            // Hides the plain and 2x overlay and both Win children for every cached reel.
            for (int i = 0; i < StackWild.Count; i++)
            {
                StackWild[i].SetActive(false);
                ObjectUtil.Find(StackWild[i], "Win", true).SetActive(false);
                StackWild2x[i].SetActive(false);
                ObjectUtil.Find(StackWild2x[i], "Win", true).SetActive(false);
            }
        }

        /// <summary>
        /// Runs the EXTRA effect. extras holds one code per reel: 2048 shows the plain overlay and
        /// 8192 the 2x overlay, at entry i - 1. The StackWild sound plays once per spin, and
        /// DOVirtual.DelayedCall runs ShowWildEnd after two seconds.
        /// </summary>
        public void ShowWild()
        {
            SpinData cSpinData = m_gm.CurrentSpinData;

            //Wild 이펙트 영역
            for (int i = 0; i < Reels.Count; i++)
            {
                if (cSpinData.extras[i] == 2048)
                {
                    StackWild[i - 1].SetActive(true);
                    if (!isStackWildSound)
                    {
                        isStackWildSound = true;
                        SoundPlayer.Instance.SoundPlayByName("StackWild", 0f, false);
                    }
                }
                else if (cSpinData.extras[i] == 8192)
                {
                    StackWild2x[i - 1].SetActive(true);
                    if (!isStackWildSound)
                    {
                        isStackWildSound = true;
                        SoundPlayer.Instance.SoundPlayByName("StackWild", 0f, false);
                    }
                }
            }

            DOVirtual.DelayedCall(2f, ShowWildEnd);
        }

        public void ShowWildEnd()
        {
            // Hands EXTRA to CGame.OnEffectHide only while it is still queued.
            if (EffectCount[(int)EFFECT_TYPE.EXTRA] == 1)
            {
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide((int)EFFECT_TYPE.EXTRA);
            }
        }

        /// <summary>
        /// Copies each reel's FinalValues into RealtimeValues index by index, so live values match
        /// the landed result.
        /// </summary>
        public override void OnSpinEnd()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }
        }

        public override void OnEffectEnd()
        {
            // Base handling runs first, then JackPotAniHide, whose body is empty.
            base.OnEffectEnd();
            JackPotAniHide();
        }

        public void JackPotAniHide() { }


        /// <summary>
        /// Prepares the spin: resets QAGame's scatter counters and both sound flags, then scans the
        /// grid. syms is stored row by row, so reel i, row j is syms[Reels.Count * j + i]; cells
        /// equal to GetSatterCode() or 2048 add to scatterCount.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData cSpinData = CGameManager.Instance.CurrentSpinData;
            QAGame cGame = (QAGame)SingletonMonoBehaviour<CGame>.Instance;
            cGame.ScatterCntReel = 0;
            cGame.ScatterCnt = 0;
            isWild2xSound = false;
            isStackWildSound = false;

            var scatterCount = 0;
            var wildCount = 0;
            var slotIndicate = false;

            for (var i = 0; i < Reels.Count; i++)
            {
                // A reel gets MinimumRotateDistancePredict when the count from earlier reels is at
                // least 2 and equals its index; one hit on each of reels 0 and 1 gives 2 at reel
                // 2. The first such reel is flagged, and ReelSnap stops before it.
                if ((global::System.Math.Max(scatterCount, wildCount) >= 2) &&
                    (global::System.Math.Max(scatterCount, wildCount) == i))
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;

                    if (!slotIndicate)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        slotIndicate = true;
                    }
                }

                for (var j = 0; j < RowCount; j++)
                {
                    int symbolPos = cSpinData.syms[Reels.Count * j + i];

                    if (symbolPos == GetSatterCode() || symbolPos == 2048)
                        scatterCount++;

                }
            }
        }

        public override void setChoicefromInfo()
        {
            // Always shows 1/10 here, whatever the spin data holds.
            SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/10";
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
        }

    }
}
