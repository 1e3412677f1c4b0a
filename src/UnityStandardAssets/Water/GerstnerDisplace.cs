/*
 * Inherits the keyword switching of Displace and adds no behaviour.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [RequireComponent(typeof (WaterBase))]
    [ExecuteInEditMode]
    public class GerstnerDisplace : Displace
    {
    }
}
