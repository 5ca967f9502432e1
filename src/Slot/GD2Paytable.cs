/*
 * Declares a paytable type that adds nothing of its own and inherits everything from CPaytable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class GD2Paytable : CPaytable
    {

    }
}
