using UnityEngine;

namespace VelvaLia.Authentication
{
    public class TaldevanAuthenticationManager : MonoBehaviour
    {
        protected static TaldevanAuthenticationManager s_instance;

        public static TaldevanAuthenticationManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // A component exists only on a game object; one made with new compares equal to null.
                    s_instance = new GameObject("TaldevanAuthenticationManager").AddComponent<TaldevanAuthenticationManager>();
                }

                return s_instance;
            }
        }

        void Start()
        {
            string deviceName;
            string deviceModel;
            string deviceUId;
            string deviceType;
            string gPUDeviceId;
            string gPUDeviceName;
            string gPUDeviceType;
            string gPUDeviceVendor;
            string gPUDeviceVendorId;
            string gPUDeviceVersion;

            string theOS;
            string procType;
            string procFreq;
            string sysMemSize;
            string advertiserId;

            deviceName = SystemInfo.deviceName;
            deviceModel = SystemInfo.deviceModel;
            deviceUId = SystemInfo.deviceUniqueIdentifier;
            deviceType = SystemInfo.deviceType.ToString();
            gPUDeviceId = SystemInfo.graphicsDeviceID.ToString();
            gPUDeviceName = SystemInfo.graphicsDeviceName;
            gPUDeviceType = SystemInfo.graphicsDeviceType.ToString();
            gPUDeviceVendor = SystemInfo.graphicsDeviceVendor;
            gPUDeviceVendorId = SystemInfo.graphicsDeviceVendorID.ToString();
            gPUDeviceVersion = SystemInfo.graphicsDeviceVersion;

            theOS = SystemInfo.operatingSystem;

            procType = SystemInfo.processorType;
            procFreq = SystemInfo.processorFrequency.ToString();
            sysMemSize = SystemInfo.systemMemorySize.ToString();
#if UNITY_ANDROID
            advertiserId = "Android ad id";
#else
            advertiserId = "iOS ad id";
#endif

            Debug.Log(">>> Device:                  " + deviceName);
            Debug.Log(">>> Device Model:            " + deviceModel);
            Debug.Log(">>> Device Type:             " + deviceType);
            Debug.Log(">>> UniqueIdentifier:        " + deviceUId);
            Debug.Log(">>> GraphicsDeviceId:        " + gPUDeviceId);
            Debug.Log(">>> GraphicsDeviceName:      " + gPUDeviceName);
            Debug.Log(">>> GraphicsDeviceType:      " + gPUDeviceType);
            Debug.Log(">>> GraphicsDeviceVendor:    " + gPUDeviceVendor);
            Debug.Log(">>> GraphicsDeviceVendorId:  " + gPUDeviceVendorId);
            Debug.Log(">>> GraphicsDeviceVersion:   " + gPUDeviceVersion);
            Debug.Log(">>> The OS:                  " + theOS);
            Debug.Log(">>> Processor Type:          " + procType);
            Debug.Log(">>> Processor Freq:          " + procFreq);
            Debug.Log(">>> SystemMemorySize:        " + sysMemSize);

            Debug.Log(">>> Advertiser ID:           " + advertiserId);
        }

        void Update()
        {
        }
    }
}
