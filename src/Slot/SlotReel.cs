/*
 * Empty reel MonoBehaviour component that declares no members.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class SlotReel : MonoBehaviour
	{
		
	}
}
