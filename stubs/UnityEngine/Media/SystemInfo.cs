// Stand-in for UnityEngine.SystemInfo. The device is described as an
// Android phone (Application.platform is Android here); memory and processor count are this
// machine's. deviceUniqueIdentifier comes from the setting GAME_DEVICE_ID (environment) or, when
// unset, from this machine's name, so it is the same on every run.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return "Android OS 8.0.0 / API-26"; }
        }

        public static string deviceModel
        {
            get { return "StandIn Player"; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes("device:" + Environment.MachineName));
                    var sb = new StringBuilder();
                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
        }
    }
}
