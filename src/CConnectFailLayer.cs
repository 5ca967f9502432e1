/*
 * Popup layer that adds no behaviour beyond what CPopupLayer provides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class CConnectFailLayer : CPopupLayer
	{
		public CConnectFailLayer()
		{
		}
	}
}
