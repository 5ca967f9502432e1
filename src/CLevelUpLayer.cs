/*
 * Level-up popup that saves the user's current level to Settings each time it is shown.
 * CInitBetLayer later compares against that saved level to place its New marker.
 */
namespace SytaTo
{
    using UnityEngine;
    using DG.Tweening;
    using DG.Tweening.Plugins.Options;
    using UnityEngine.SceneManagement;

    public class CLevelUpLayer : CPopupLayer
    {
        public CLevelUpLayer() :
            base()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        protected override void OnShow()
        {
            int currLevel = GameUser.Instance.Level;
            Settings.Instance.SetUserLevel(currLevel);
        }
    }
}
