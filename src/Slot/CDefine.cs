using UnityEngine;
using UnityEngine.Events;

namespace SytaTo.Slot{
[System.Serializable]
public class Symbol  {
	public GameObject prfab;
	public int code;
	public bool isScatter, isWild;
	// MF's symbol codes (bp..twoX; blank is MF_BLANK, also GB's extra-reel gap) and effect slots (freegame: the type MFBonusGame opens with and hides as)
	public const int bp = 1, srs = 2, blueplanet = 4, redstarzz = 8, wstarz = 16, twoX = 32, blank = 0x8000, normal = 0, freegame = 7, jackpot = 2;
}
[System.Serializable]
public class IntEvent : UnityEvent<int>{}

}
