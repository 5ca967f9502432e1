/*
 * Declares an effect subclass with an empty body, so it behaves exactly as CEffect does.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class GBEffect : CEffect
	{
	}
}
