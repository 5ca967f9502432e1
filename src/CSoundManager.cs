/*
 * Keeps sound settings on a component: a clip array filled in the inspector, a table of sound
 * names, and fields for background-music state and its audio source. No behaviour is defined here.
 */
using UnityEngine;

namespace SytaTo
{
	public class CSoundManager : MonoBehaviour
    {
        public AudioClip[] audioClip;

        /// <summary>
        /// This is a serialized public field, so any values saved in the inspector replace this
        /// initializer.
        /// </summary>
        public string[] AudioName =
        {
            "Intro",
            "Reel_Spin_On1",
            "Reel_Spin_On2",
            "Reel_Spin_On3",
            "Reel_Spin_On4",
            "Reel_Spin_On5",
            "Main_BGM",
            "Bigwin_BGM",
            "Jackpot_BGM",
            "FreeGame_BGM",
            "Reel_Stop",
            "Reel_Acc",
            "Scatter_symbol",
            "Bonus_symbol",
            "Jackpot_symbol",
            "WinCount",
            "WinCount_Stop",
			"FreeGame_Popup",
            "Bigwin_Popup",
            "TotalWin_Popup",
			"jackpot_Popup",
        };
        public bool BGMFlag = false;
        public bool[] IsBGM = null;
        public AudioSource AudioSourceBGM = null;
    }
}
