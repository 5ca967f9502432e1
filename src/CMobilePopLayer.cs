/*
 * Popup layer with no behavior beyond what CPopupLayer provides.
 */
namespace SytaTo
{
    using UnityEngine;
    using DG.Tweening;
    using UnityEngine.SceneManagement;

    public class CMobilePopLayer : CPopupLayer
    {
        public CMobilePopLayer()
            : base()
        {
        }

        // Use this for initialization
        void Start()
        {

        }
    }
}
