/*
 * Paytable for this slot; adds nothing to CPaytable.
 */
using UnityEngine;
namespace SytaTo.Slot
{
	public class MRPaytable : CPaytable
    {
        
        public MRPaytable()
        {        
        }
    }
}
