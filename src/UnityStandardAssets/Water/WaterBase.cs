using UnityEngine;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// The water surface: holds the material its helper components (Displace, SpecularLighting) drive.
    /// </summary>
    [ExecuteInEditMode]
    public class WaterBase : MonoBehaviour
    {
        public Material sharedMaterial;
    }
}
