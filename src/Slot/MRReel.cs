/*
 * Reel for this slot. When a reel stops it plays the stop sound, and a symbol sound if this reel
 * continues the column chain of codes 1024 or 2048 kept in MRGame.ScatterCntReel, then tweens into
 * its downward bounce. It also shifts sprites down by one row, spawns symbol prefabs from the pool
 * with a fallback and moves the Win child of code 2048 symbols in z.
 */
using UnityEngine;
using DG;
using DG.Tweening;
using System.Collections;
namespace SytaTo.Slot
{
	public class MRReel : CReel
    {
        
        /// <summary>
        /// Per-frame downward steps for DNBounce, each applied at a quarter of its value; the last
        /// entry is zero.
        /// </summary>
        private float[] reelDN = new float[] {
                0.01f,
                0.04f,
                0.07f,
                0.1f,
                0.14f,
                0.135f,
                0.13f,
                0.125f,
                0.12f,
                0.115f,
                0.11f,
                0.105f,
                0.1f,
                0.095f,
                0.09f,
                0.085f,
                0.08f,
                0.075f,
                0.07f,
                0.065f,
                0.06f,
                0.055f,
                0.05f,
                0.045f,
                0.04f,
                0.035f,
                0.03f,
                0.025f,
                0.02f,
                0.015f,
                0.01f,
                0.005f,
                0f};
        
        public MRReel()
        {        
        }
        
        /// <summary>
        /// The chain check follows MRGame.OnReelStop, but each column needs exactly the previous
        /// count, and the sound plays at most once per reel. The reel then stops its update
        /// coroutine and tweens to UpBounceY * -0.6 over 0.1 s (e.g. -0.3 for 0.5) before calling
        /// DNBounceComplete.
        /// </summary>
        public override void ReelBounceDN()
        {
            SoundPlayer.Instance.SoundPlayByName("ReelStop", 0f, false);
            MRGame mrgame = (MRGame)SingletonMonoBehaviour<CGame>.Instance;
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            bool scatterInChain = false;
            for (int i = 0; i < currentSpinData.symn; i++)
            {
                if (i % 5 == this.ID && (currentSpinData.syms[i] == 1024 || currentSpinData.syms[i] == 2048))
                {
                    if (i % 5 == 0)
                    {
                        scatterInChain = true;
                        mrgame.ScatterCntReel = 1;
                    }
                    if (i % 5 == 1 && mrgame.ScatterCntReel == 1)
                    {
                        scatterInChain = true;
                        mrgame.ScatterCntReel = 2;
                    }
                    if (i % 5 == 2 && mrgame.ScatterCntReel == 2)
                    {
                        scatterInChain = true;
                        mrgame.ScatterCntReel = 3;
                    }
                    if (i % 5 == 3 && mrgame.ScatterCntReel == 3)
                    {
                        scatterInChain = true;
                        mrgame.ScatterCntReel = 4;
                    }
                    if (i % 5 == 4 && mrgame.ScatterCntReel == 4)
                    {
                        scatterInChain = true;
                        mrgame.ScatterCntReel = 4;
                    }
                }
            }
            if (scatterInChain)
            {
                SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
            }
            this.State = CReel.REEL_STATE_BOUNCE_DN;
            base.StopCoroutine(this.updateReel);
            this.tr.DOLocalMoveY(this.UpBounceY * -0.6f, 0.1f, false).OnComplete(new TweenCallback(this.DNBounceComplete)).SetEase(Ease.OutBounce);
        }
        
        /// <summary>
        /// Frame-by-frame bounce: each frame moves the reel down by reelDN[i] / 4 (0.0025 on the
        /// first frame), then snaps local y to 0, completes the bounce and clears InSpin.
        /// </summary>
        private System.Collections.IEnumerator DNBounce()
        {
            int i = 0;
            while (i < this.reelDN.Length)
            {
                this.tr.Translate(new UnityEngine.Vector3(0f, -this.reelDN[i] / 4f, 0f));
                yield return null;
                i++;
            }
            UnityEngine.Vector3 pos = this.tr.localPosition;
            pos.y = 0f;
            this.tr.localPosition = pos;
            this.DNBounceComplete();
            this.InSpin = false;
            yield break;
        }
        
        /// <summary>
        /// Rows 0 to RowCount - 1 take the sprite of row i + 1, and row RowCount gets addedValue
        /// through SetSymbol; e.g. with 3 rows, rows 0, 1 and 2 copy from 1, 2 and 3. Only sprites
        /// move, and Symbols needs RowCount + 1 entries.
        /// </summary>
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < this.game.RowCount + 1; i++)
            {
                if (i == this.game.RowCount)
                {
                    base.SetSymbol(i, addedValue, force);
                }
                else
                {
                    this.Symbols[i].GetComponent<UnityEngine.SpriteRenderer>().sprite = this.Symbols[i + 1].GetComponent<UnityEngine.SpriteRenderer>().sprite;
                }
            }
        }
        
        /// <summary>
        /// Only code 2048 moves its Win child, to z = 2 * (-0.1 * ID - 0.5 * (2 - y)); e.g. reel 1,
        /// row 0 gives -2.2. The parameter game is the symbol object, not the field.
        /// </summary>
        private void changeZindex(int y, int value, UnityEngine.GameObject game)
        {
            float z = -0f;
            if (value == 2048)
            {
                z = -0.1f * (float)this.ID - 0.5f * (float)(2 - y);
                z *= 2f;
            }
            else
            {
                z = 0f;
            }
            UnityEngine.Vector3 position = default(UnityEngine.Vector3);
            UnityEngine.GameObject gameObject = ObjectUtil.Find(game, "Win", true);
            if (gameObject != null)
            {
                position = gameObject.transform.position;
                gameObject.transform.position = new UnityEngine.Vector3(position.x, position.y, z);
            }
        }
        
        /// <summary>
        /// Records the value first, so RealtimeValues holds it even when spawning fails. Any
        /// exception spawns the prefab for code 1 at the same position instead, without the z
        /// change.
        /// </summary>
        public override void ChangeSymbol(int y, int Value, bool lastSym = false)
        {
            this.RealtimeValues[y] = Value;
            try
            {
                UnityEngine.GameObject gameObject = CObjectPool.Spawn(this.game.GetSymbolByCode(Value).prfab, this.tr, this.SymbolPos[y]);
                this.Symbols[y] = gameObject;
                this.changeZindex(y, Value, this.Symbols[y]);
            }
            catch
            {
                UnityEngine.GameObject gameObject2 = CObjectPool.Spawn(this.game.GetSymbolByCode(1).prfab);
                gameObject2.transform.SetParent(this.tr);
                gameObject2.transform.localScale = UnityEngine.Vector3.one;
                gameObject2.transform.localPosition = this.SymbolPos[y];
                this.Symbols[y] = gameObject2;
                this.Symbols[y].transform.localScale = UnityEngine.Vector3.one;
            }
        }
    }
}
