using UnityEngine;

namespace SytaTo.Slot
{
    /// <summary>
    /// jackpot 심볼이 join되는 애니메이션이 끝나고 jackpot심볼을 이동시킨다.
    /// </summary>
    public class WJAnimaitionCall : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// Called from an animation event when the jackpot join clip ends. It moves the jackpot
        /// symbol first, then swaps it.
        /// </summary>
        public void OnCompleteJackpotAni()//animation event
        {
            (CGame.Instance as WJGame).jackpotSymMove();
            (CSlot.Instance as WJSlot).changeJackpotSym();
        }
        /// <summary>
        /// Animation event that hides the top animation when its clip finishes.
        /// </summary>
        public void OnCompleteTopMoonAni()
        {
            (CGame.Instance as WJGame).topMoonAni.SetActive(false);
        }
    }
}
