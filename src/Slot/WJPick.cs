/*
 * Shows or hides the pick object through a static Show call; Start stores the instance, so Show
 * works only after Start has run.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class WJPick : MonoBehaviour
    {
        public GameObject pick;

        private static WJPick instance = null;
        // Use this for initialization
        void Start()
        {
            instance = this;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public static void Show(bool visible)
        {
            instance._show(visible);
        }

        public void _show(bool visible)
        {
            pick.SetActive(visible);
        }
    }
}
