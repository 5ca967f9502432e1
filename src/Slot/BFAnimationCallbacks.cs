/*
 * Animation-event handlers: ending the free-spin intro opens the type 8 start popup, and ending
 * the result animation closes it as type 4.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class BFAnimationCallbacks : MonoBehaviour
    {
        public void onEndFreeIntor()
        {
            (SingletonMonoBehaviour<CGame>.Instance as BFGames).freeIntro.SetActive(false);
            BFFreespin.Show(8);
        }
        public void onEndExtra()
        {

        }

        public void onEndResult()
        {
            BFFreespin.onEndResult(4);
        }
    }
}
