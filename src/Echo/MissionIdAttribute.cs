/*
 * Marker attribute placed on mission id string fields, such as RequiredMissionId.
 */
using UnityEngine;

namespace Echo
{
public class MissionIdAttribute : PropertyAttribute
{
}
}
