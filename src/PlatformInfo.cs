/*
 * Maps the device kind to platform, store and utm source strings. GetDeviceKind returns Android
 * unconditionally, so the three lookups always yield "Android", "aos" and "android_organic".
 */
using UnityEngine;

namespace SytaTo
{
	public class PlatformInfo
	{
		/// <summary>
		/// The private constructor prevents instances; every member is static.
		/// </summary>
		private PlatformInfo()
		{

		}

		public static DeviceKind GetDeviceKind()
		{
			return DeviceKind.Android;
		}

		public static string GetPlatformName()
		{
			// Kinds not listed fall to the default, "Unknown" here and in GetStoreName, and
			// lowercase "unknown" in GetUtmSource.
			switch (GetDeviceKind ()) 
			{
			case DeviceKind.IOS:
				return "iOS";
			case DeviceKind.Android:
				return "Android";
			case DeviceKind.Kindle:
				return "Amazon";
			case DeviceKind.Facebook:
				return "Facebook";
			default:
				return "Unknown";
			}
		}
		public static string GetStoreName()
		{
			switch (GetDeviceKind ()) 
			{
			case DeviceKind.IOS:
				return "ios";
			case DeviceKind.Android:
				return "aos";
			case DeviceKind.Kindle:
				return "amazon";
			case DeviceKind.Facebook:
				return "facebook";
			default:
				return "Unknown";
			}
		}

		public static string GetUtmSource()
		{
			switch (GetDeviceKind ()) 
			{
			case DeviceKind.IOS:
				return "ios_organic";
			case DeviceKind.Android:
				return "android_organic";
			case DeviceKind.Kindle:
				return "amazon_organic";
			case DeviceKind.Facebook:
				return "fb_organic";
			default:
				return "unknown";
			}
		}
	}
}
