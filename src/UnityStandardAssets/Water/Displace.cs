/*
 * Sets the global water shader keywords for vertex displacement on or off to match whether this
 * component is enabled, including in edit mode. Awake applies the starting state once, which also
 * covers a component that starts disabled.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (WaterBase))]
    public class Displace : MonoBehaviour
    {
        public void Awake()
        {
            if (!enabled)
                OnDisable();
            else
                OnEnable();
        }

        public void OnEnable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        }
    }
}
