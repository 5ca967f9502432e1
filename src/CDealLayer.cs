using Coffee.UIExtensions;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
    /// <summary>
    /// Popup layer that adds no behaviour of its own to CPopupLayer.
    /// </summary>
    public class CDealLayer : CPopupLayer
    {
        public CDealLayer()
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
