/*
 * Forwards three public callbacks to the same-named methods of the CGame singleton, cast to
 * IGGame; Start and Update do nothing.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class IGAnimationCallbacks : MonoBehaviour
	{
		void Start()
		{

		}

		void Update()
		{

		}

		public void onBokAnimationEnd()
		{
			(SingletonMonoBehaviour<CGame>.Instance as IGGame).onBokAnimationEnd();
		}

		public void onBokAnimationIntro()
		{
			(SingletonMonoBehaviour<CGame>.Instance as IGGame).onBokAnimationIntro();
		}

		public void onPickIntroEnd()
		{
			(SingletonMonoBehaviour<CGame>.Instance as IGGame).onPickIntroEnd();
		}
	}
}
