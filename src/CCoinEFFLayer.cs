/*
 * Runs the coin effect animation only while the popup is visible: showing the popup enables the
 * object's Animator and hiding it disables the Animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo
{
	public class CCoinEFFLayer : CPopupLayer
	{
		public CCoinEFFLayer()
		{
		}

		override protected void OnShow()
		{
			GameObject target = gameObject;
			Animator animator = target.GetComponent<Animator>();
			animator.enabled = true;
		}

		override protected void OnHide()
		{
			GameObject target = gameObject;
			Animator animator = target.GetComponent<Animator>();
			animator.enabled = false;
		}
	}
}
