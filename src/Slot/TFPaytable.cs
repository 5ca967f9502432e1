/*
 * Hides both pay-number objects while the paytable is shown and shows them again when it is
 * hidden.
 */
using UnityEngine;
using DG.Tweening;
using SytaTo;

namespace SytaTo.Slot
{
	public class TFPaytable : CPaytable
	{
		public GameObject PayNumber;
		public GameObject WinPayNumber;
		
		public override void _Show()
		{
			PayNumber.SetActive(false);
			WinPayNumber.SetActive(false);
			base._Show ();
		}
		
		public override void Hide()
		{
			PayNumber.SetActive(true);
			WinPayNumber.SetActive(true);
			base.Hide();
		}
	}
}
