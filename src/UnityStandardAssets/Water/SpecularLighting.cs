/*
 * Each frame, including edit mode, copies the assigned light's forward direction into the water's
 * shared material as _WorldLightDir. The WaterBase is fetched in Start and fetched again whenever
 * it is missing. Without a light or a material, nothing is written.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (WaterBase))]
    public class SpecularLighting : MonoBehaviour
    {
        public Transform specularLight;
        private WaterBase m_WaterBase;


        public void Start()
        {
            m_WaterBase = (WaterBase) gameObject.GetComponent(typeof (WaterBase));
        }


        public void Update()
        {
            if (!m_WaterBase)
            {
                m_WaterBase = (WaterBase) gameObject.GetComponent(typeof (WaterBase));
            }

            if (specularLight && m_WaterBase.sharedMaterial)
            {
                m_WaterBase.sharedMaterial.SetVector("_WorldLightDir", specularLight.transform.forward);
            }
        }
    }
}
