/*
 * Declares two CEffect subclasses that add no behaviour; the CWEffect constructor is empty.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class SPEffect : CEffect 
	{
	}

	public class CWEffect : CEffect 
	{
		public CWEffect()
		{
		}
	}

}
