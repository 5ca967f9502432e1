using UnityEngine;
using UnityEngine.Events;

namespace SytaTo.Slot{
[System.Serializable]
public class Symbol  {
	public GameObject prfab;
	public int code;
	public bool isScatter, isWild;
}
[System.Serializable]
public class IntEvent : UnityEvent<int>{}

}
