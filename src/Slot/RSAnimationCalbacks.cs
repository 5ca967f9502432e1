/*
 * Public callbacks: ending the start effect hides it and opens free-spin popup type 8, ending the
 * result popup closes type 4, another starts the rain effect.
 */
namespace SytaTo.Slot {
    using UnityEngine;
    using DG.Tweening;
    using UnityEngine.UI;

	public class RSAnimationCalbacks : MonoBehaviour {

        public void onEndStartFreeSpinEffect() { 
			(CGame.Instance as RSGames).freeStart.SetActive(false);

			RSFreespin.Show(8);
		}
		public void onEndResultPopup() {
            RSFreespin.onEndResult(4);
        }

        public void onEndFreeDefault02() {
            (CSlot.Instance as RSSlot).showRainnigEff();
        }
    }
}
