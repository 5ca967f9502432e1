/*
 * Paytable that hides the free-spin popup while it is shown and re-activates it when hidden.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class BFPaytalble : CPaytable
    {
        public override void _Show()
        {
            base._Show();
            BFFreespin.setVisible(false);
        }

        public override void Hide()
        {
            base.Hide();
            BFFreespin.setVisible(true);
        }
    }
}
