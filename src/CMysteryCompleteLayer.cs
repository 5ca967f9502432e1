/*
 * Mystery completion popup. Its close plays a click, deactivates the object, runs
 * OnActivatedFromBack if one is set, and destroys the object when _selfDestroy is set.
 */
namespace SytaTo
{
    using UnityEngine;
    using DG.Tweening;
    using UnityEngine.SceneManagement;

    public class CMysteryCompleteLayer : CPopupLayer
    {
        public CMysteryCompleteLayer()
        {
        }

        public override void OnButtonClose()
        {
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            gameObject.SetActive(false);

            if (OnActivatedFromBack != null)
            {
                OnActivatedFromBack();
            }

            if (_selfDestroy)
            {
                GameObject.DestroyObject(gameObject);
            }
        }
    }
}
