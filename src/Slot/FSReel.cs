/*
 * Reel subclass with no members, behaving as CReel does.
 */
using UnityEngine;

namespace SytaTo.Slot {
    public class FSReel : CReel {
    }
}
