// Stand-in for Unity's RenderSettings, QualitySettings and SystemInfo (Unity is not available here): the settings keep
// what is set; SystemInfo starts from what this machine reports (there is no graphics device here) and the host may
// overwrite any value.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Desktop }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
    }

    public static class SystemInfo
    {
        const string Unsupported = "n/a";

        static DeviceType? s_deviceType;

        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceModel { get; set; } = FirstLine("/sys/class/dmi/id/product_name") ?? Unsupported;
        // a hash of the machine id, so the id itself is not handed on
        public static string deviceUniqueIdentifier { get; set; } = Hash(FirstLine("/etc/machine-id")) ?? Unsupported;
        public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
        public static string processorType { get; set; } = CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorFrequency { get; set; } = (int)ParseOrZero(CpuInfo("cpu MHz"));
        /// <summary>
        /// This is the memory the .NET garbage collector may use, which can be a container or GC
        /// limit, whereas Unity reports the machine's physical memory in megabytes.
        /// </summary>
        public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        // follows Application.platform unless the host sets it
        public static DeviceType deviceType
        {
            get
            {
                if (s_deviceType.HasValue) return s_deviceType.Value;
                return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
                    ? DeviceType.Handheld : DeviceType.Desktop;
            }
            set { s_deviceType = value; }
        }

        public static int graphicsDeviceID { get; set; }
        public static string graphicsDeviceName { get; set; } = "Null Device";
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor { get; set; } = Unsupported;
        public static int graphicsDeviceVendorID { get; set; }
        public static string graphicsDeviceVersion { get; set; } = Unsupported;

        static string FirstLine(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;
                string line = File.ReadAllText(path).Trim();
                return line.Length > 0 ? line : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static string Hash(string text)
        {
            if (text == null) return null;
            byte[] digest = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(digest).ToLowerInvariant();
        }

        static string CpuInfo(string key)
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo")) return null;
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        static double ParseOrZero(string text)
        {
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v) ? v : 0.0;
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only the Null member exists here, whereas Unity's GraphicsDeviceType also lists the real
    /// graphics APIs.
    /// </summary>
    public enum GraphicsDeviceType { Null }
}
