/*
 * Bottom info panel that hides itself on Start. AnimationShow later shows it, and AnimationHide or
 * InfoHide hide it, all by toggling its GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SytaTo.Slot
{
    public class CBottomInfo : SingletonMonoBehaviour<CBottomInfo>
    {

        // Use this for initialization
        void Start()
        {
            gameObject.SetActive(false);
        }

        public void AnimationShow()
        {
            gameObject.SetActive(true);
        }
        public void AnimationHide()
        {
            gameObject.SetActive(false);
        }
        public void InfoStop()
        {
        }
        public void InfoHide()
        {
            gameObject.SetActive(false);
        }
    }
}
