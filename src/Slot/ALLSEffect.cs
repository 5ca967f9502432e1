/*
 * Declares an effect type that adds nothing to CEffect.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class ALLSEffect : CEffect
	{
		public ALLSEffect()
		{
		}
	}
}
