using UnityEngine;

namespace SytaTo.Android
{
    /// <summary>
    /// https://developer.android.com/reference/android/os/Build.html
    /// https://developer.android.com/reference/android/os/Build.VERSION_CODES.html
    /// </summary>
    public static class AndroidOsBuild
    {
        /// <summary>
        /// The SDK version of the software currently running on this hardware device. 
        /// This value never changes while a device is booted, but it may increase when the hardware manufacturer provides an OTA update.
        /// Possible values are defined in Build.VERSION_CODES.
        /// </summary>
        public static int SDK_INT
        {
            get
            {
                // The Java class handle is disposed after each read, so every access makes a fresh
                // JNI lookup; cache the value if it is read often.
                using (AndroidJavaClass android_version = new AndroidJavaClass("android.os.Build$VERSION"))
                {
                    return android_version.GetStatic<int>("SDK_INT");
                }
            }
        }

        /// <summary>
        /// The version argument must match a VERSION_CODES field name exactly, because it is passed
        /// straight to GetStatic as the field name.
        /// </summary>
        public static int GetVersionCode(string version)
        {
            using (AndroidJavaClass version_codes = new AndroidJavaClass("android.os.Build$VERSION_CODES"))
            {
                return version_codes.GetStatic<int>(version);
            }
        }
    }
}
