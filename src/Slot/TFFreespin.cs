/*
 * Declares an empty MonoBehaviour component for free-spin use.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

namespace SytaTo.Slot
{
	public class TFFreespin : MonoBehaviour
	{
		public TFFreespin ()
		{
		}
	}
}
