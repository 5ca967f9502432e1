/*
 * Paytable class for this game that only calls the CPaytable constructor.
 */
using UnityEngine;

namespace SytaTo.Slot {
	public class GDPaytable : CPaytable {
    public GDPaytable()
      : base() {

    }
  }
}
