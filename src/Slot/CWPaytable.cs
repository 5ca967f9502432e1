/*
 * Hides the game's Title object while the pay table is shown and restores it on hide, reaching the
 * game through its CGame singleton.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class CWPaytable : CPaytable
    {

        public override void _Show()
        {
            base._Show();

            ObjectUtil.Find(SingletonMonoBehaviour<CGame>.Instance.gameObject, "Title", true).SetActive(false);
        }

        public override void Hide()
        {
            base.Hide();

            ObjectUtil.Find(SingletonMonoBehaviour<CGame>.Instance.gameObject, "Title", true).SetActive(true);
        }
    }
}
