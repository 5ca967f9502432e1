/*
 * Declares an effect type that adds nothing to CEffect.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using SytaTo.Slot;

namespace SytaTo.Slot
{
	public class TFEffect : CEffect
	{
		public TFEffect ()
		{
		}
	}		
}
