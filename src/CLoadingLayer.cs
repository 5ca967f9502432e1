namespace SytaTo
{
    using UnityEngine;
    using DG.Tweening;

    /// <summary>
    /// Loading popup with no behaviour beyond the CPopupLayer base.
    /// </summary>
    public class CLoadingLayer : CPopupLayer
    {
        public CLoadingLayer() :
            base()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
