/*
 * Component that sets frame timing and screen scaling and picks a fog distance from a device
 * performance level. Start caps the frame delta at 0.1 s, targets 60 fps, records the screen
 * resolution and sets the level, which InitDPL_Android fixes at Medium. StartUp needs Start to
 * have run: it maps that level to a fog end distance and applies it to RenderSettings and to the
 * current chase camera's far clip plane. ResolutionDivisor rescales the screen from the resolution
 * recorded in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Echo
{
    public class EchoPerformanceManager : MonoBehaviour
    {
        //---------------------------------------------------------
        private int m_resolutionDivisor;
        /// <summary>
        /// Recorded once in Start. Each ResolutionDivisor change divides this value, not the
        /// current resolution, so divisors do not compound.
        /// </summary>
        private Resolution m_originResolution;
        //---------------------------------------------------------
        public enum DevicePerformanceLevel
        {
            DPL_Low,
            DPL_Medium,
            DPL_High,
            DPL_UnAssigned,
        }

        public DevicePerformanceLevel CurrentDPL { get; private set; }
        public float MaxFogDistance { get; set; }
        public int ResolutionDivisor
        {
            get
            {
                return m_resolutionDivisor;
            }
            set
            {
                m_resolutionDivisor = value;
                // Integer division of the recorded size, in full screen. For example, 1920x1080
                // with divisor 2 gives 960x540. A divisor of 0 throws DivideByZeroException.
                Screen.SetResolution(m_originResolution.width / value, m_originResolution.height / value, true);
            }
        }

        private void Start()
        {
            //----------------
            SceneManager.sceneLoaded += OnSceneLoaded;
            // Frames longer than 0.1 s show up in Time.deltaTime as 0.1 s, so a stall does not
            // produce one huge step.
            Time.maximumDeltaTime = 0.1f;
            Application.targetFrameRate = 60;

            MaxFogDistance = 500.0f;
            // Sets the field rather than the property, so Start does not call
            // Screen.SetResolution.
            m_resolutionDivisor = 1;
            m_originResolution = Screen.currentResolution;
            InitDPL_Android();
        }

        private void Update()
        {
            //-----------------
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // InitDPL_Android
        //
        private void InitDPL_Android()
        {
            //--------------
            CurrentDPL = DevicePerformanceLevel.DPL_Medium;
        }

        // OnSceneLoaded
        //
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            //-----------------
        }
        // StartUp
        //
        public void StartUp()
        {
            //-------------
            switch (CurrentDPL)
            {
                case DevicePerformanceLevel.DPL_Low:
                    MaxFogDistance = 300.0f;
                    break;
                case DevicePerformanceLevel.DPL_Medium:
                    MaxFogDistance = 400.0f;
                    break;
                case DevicePerformanceLevel.DPL_High:
                // DPL_UnAssigned and any other value fall through to the High distance of 500.
                default:
                    MaxFogDistance = 500.0f;
                    break;
            }
            // The far clip plane matches the fog end. With the Medium level set in Start, both are
            // 400.
            RenderSettings.fogEndDistance = MaxFogDistance;
            if (EchoServiceLocator.singleton.CameraMgr != null)
            {
                Camera chaseCamera = EchoServiceLocator.singleton.CameraMgr.GetCurrentChaseCamera().GetComponent<Camera>();
                if (chaseCamera != null)
                    chaseCamera.farClipPlane = MaxFogDistance;
            }
        }
    }
}
