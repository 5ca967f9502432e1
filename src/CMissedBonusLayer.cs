/*
 * Popup whose Play button only closes it; Init does not read the spin data it receives.
 */
namespace SytaTo
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CMissedBonusLayer : CPopupLayer
    {
        public CMissedBonusLayer()
        {

        }

        public void Init(SpinData sp)
        {
            Button btn = ObjectUtil.Find(gameObject, "BT_Play", true).GetComponent<Button>();
            btn.onClick.AddListener(OnButtonClose);
        }
    }
}
