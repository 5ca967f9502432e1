/*
 * Empty subclass of CPaytable, so this game uses the base paytable as it is.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class ALLSPaytable : CPaytable
    {
    }
}
