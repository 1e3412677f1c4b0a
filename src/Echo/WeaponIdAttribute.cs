/*
 * Empty property attribute that marks a serialized field as a weapon id.
 */
using UnityEngine;

namespace Echo
{
    public class WeaponIdAttribute : PropertyAttribute
    {
    }
}
