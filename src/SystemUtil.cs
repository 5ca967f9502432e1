/*
 * Reads device facts through Unity: screen aspect ratio, network reachability, Android battery
 * state and the system language. The battery and language methods write their results into public
 * static strings. These strings hold their defaults until those methods run and keep earlier
 * values when a lookup fails, so the methods must be called before the fields are read.
 */
using System;

namespace SytaTo
{
	public class SystemUtil
	{
		public SystemUtil ()
		{
		}

		/// <summary>
		/// Each ratio is short side over long side rounded to two places, so it matches
		/// GetScreenAspectRatio on a landscape screen, e.g. 1080/1920 = 0.5625 rounds to 0.56, the
		/// 16:9 value.
		/// </summary>
		public const float SCREEN_RATIO_4_3 = 0.75f;
		public const float SCREEN_RATIO_3_2 = 0.67f;
		public const float SCREEN_RATIO_16_10 = 0.63f;
		public const float SCREEN_RATIO_16_9 = 0.56f;
		public const float SCREEN_RATIO_2_1 = 0.5f;

		public static float GetScreenAspectRatio ()
		{
			float ratio = (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
			float result = (float)Math.Round (ratio, 2);
			return result;
		}

		/// <summary>
		/// Gets the screen aspect ratio reverse. ex: 4:3, 3:2, 16:10, 16:9/HD, 2:1
		/// </summary>
		/// <returns>The screen aspect ratio reverse.</returns>
		public static float GetScreenAspectRatioReverse ()
		{
			// Width over height rounded to two places, e.g. 1920/1080 = 1.777... gives 1.78.
			float ratio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
			float result = (float)Math.Round (ratio, 2);
			return result;
		}

		/// <summary>
		/// Checks whether the internet is reachable.
		/// </summary>
		/// <param name="callback">Receives whether the network is reachable.</param>
		public static void CheckNetworkConnection (Action<bool> callback)
		{
			// Starts true, so only NotReachable reports false; the callback runs synchronously
			// before the method returns.
			bool condit = true;

			switch (UnityEngine.Application.internetReachability) {
			case UnityEngine.NetworkReachability.NotReachable: 
				condit = false; 

				break;
			case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork:
				condit = true; 
				break;
			case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork:
				condit = true; 
				break;
			}

			UnityEngine.Debug.Log ("CheckNetworkConnection: " + condit.ToString ());

			// Callback
			if (callback != null) {
				callback (condit);
			}
		}

		public static string BatteryState = "low";
		public static string BatteryLevel = "low";

		public static void GetBatteryInfo ()
		{
			// Provided battery info via Android
			int status = -1;
			float level = 0f;

			// Off Android, or when any call below throws, the fields keep their previous values.
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
				// Battery info via Android
				try {
					using (UnityEngine.AndroidJavaClass cls_UnityPlayer = new UnityEngine.AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
						if (cls_UnityPlayer != null) {
							using (UnityEngine.AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<UnityEngine.AndroidJavaObject> ("currentActivity")) {
								if (objActivity != null) {
									using (UnityEngine.AndroidJavaObject objIntentFilter = new UnityEngine.AndroidJavaObject ("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED")) {
										// Registering with a null receiver returns the current
										// sticky battery intent without subscribing to later
										// changes.
										using (UnityEngine.AndroidJavaObject objIntent = objActivity.Call<UnityEngine.AndroidJavaObject> ("registerReceiver", null, objIntentFilter)) {
											int _level = objIntent.Call<int> ("getIntExtra", "level", -1);
											int _scale = objIntent.Call<int> ("getIntExtra", "scale", -1);
											status = objIntent.Call<int> ("getIntExtra", "status", -1);

											if (_level == -1 || _scale == -1) {
												level = 0;
											} else {
												// Percentage from level and scale, e.g. level 45 of
												// scale 100 gives 45, which falls in "medium".
												level = ((float)_level / (float)_scale) * 100.0f;
											}

											// Android BatteryManager codes: 2 charging, 3
											// discharging, 4 not charging, 5 full; both 3 and 4
											// map to "unplugged".
											if (status == 5) {
												BatteryState = "full";
											} else if (status == 2) {
												BatteryState = "charging"; // Battery state
											} else if (status == 3 || status == 4) {
												BatteryState = "unplugged";
											} else {
												BatteryState = "unknown";
											}

											float intlevel = level;
											// 80 and above is "high", 40 up to 80 is "medium", and
											// below 40 or missing readings give "low".
											if (intlevel >= 80) {
												BatteryLevel = "high";
											} else if (intlevel >= 40 && intlevel < 80) {
												BatteryLevel = "medium";
											} else {
												BatteryLevel = "low";
											}
										}
									}
								}
							}
						}
					}
				} catch (Exception e) {
				}
			}

			UnityEngine.Debug.Log ("Battery state: " + BatteryState);
			UnityEngine.Debug.Log ("Battery level: " + BatteryLevel);
		}

		// Locale identifier
		public static string SystemLocale = "en";
		public static string SystemCountry = "EN";
		public static string SystemLang = "English";

		/// <summary>
		/// Matches the enum name of Unity's system language against each neutral culture's English
		/// name, e.g. "Japanese" finds culture "ja"; SystemCountry then holds the two-letter
		/// language code, not a country. If no name matches, the fields are left as they were.
		/// </summary>
		public static void GetSystemLanguage ()
		{
			UnityEngine.SystemLanguage systemLng = UnityEngine.Application.systemLanguage;
			System.Globalization.CultureInfo[] cultureList = System.Globalization.CultureInfo.GetCultures (System.Globalization.CultureTypes.NeutralCultures);
			foreach (System.Globalization.CultureInfo culture in cultureList) {
				if (systemLng.ToString () == culture.EnglishName) {
					SystemLocale = culture.Name;
					SystemCountry = culture.TwoLetterISOLanguageName;
					SystemLang = culture.EnglishName;
					break;
				}
			}
		}
	}
}
