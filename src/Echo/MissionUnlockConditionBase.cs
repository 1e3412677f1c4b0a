namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// A condition on a mission prefab that must be met before the mission can be handed out.
	/// </summary>
	public abstract class MissionUnlockConditionBase : MonoBehaviour
	{
		public abstract bool IsConditionMet();
	}
}
