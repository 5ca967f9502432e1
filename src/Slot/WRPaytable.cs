/*
 * Paytable screen that hides the pay-line object while open, starts on image 0, and on hide
 * restores it and tells the game.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SytaTo.Slot
{
	public class WRPaytable : CPaytable
	{
		public GameObject payLine;
		public override void _Show()
		{
			payLine.SetActive(false);
            ImageShow(0);
            gameObject.SetActive(true);
		}
		public override void Hide()
		{
			payLine.SetActive(true);
			gameObject.SetActive(false);
			CGame.Instance.closePayTables();
		}
	}
}
