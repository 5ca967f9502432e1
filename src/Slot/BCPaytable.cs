/*
 * Declares BCPaytable as a CPaytable subclass that adds no members.
 */
using SytaTo.Common;
using UnityEngine;

namespace SytaTo.Slot
{
    public class BCPaytable : CPaytable
    {
    }
}
