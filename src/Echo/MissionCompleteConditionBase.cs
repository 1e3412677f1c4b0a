namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// A goal of a mission, on the mission's object or a child of it. Its progress is saved in the
	/// "MissionsCategory" inventory under the mission's id and the condition's index, as
	/// "complete|value|value".
	/// </summary>
	public abstract class MissionCompleteConditionBase : MonoBehaviour
	{
		protected bool complete;

		internal bool IsComplete { get { return complete; } }

		public abstract string GetProgressString();

		public abstract void SaveCondition();

		public abstract void LoadCondition();

		/// <summary>
		/// Marks the goal reached and tells the mission; later calls do nothing.
		/// </summary>
		protected internal void ConditionComplete()
		{
			if (complete)
				return;

			complete = true;
			GetComponentInParent<MissionManifest>().OnConditionComplete();
		}

		protected void SaveData(params object[] values)
		{
			string data = complete.ToString();
			foreach (object value in values)
				data += "|" + value;

			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", DataKey, data);
		}

		/// <summary>
		/// The saved pieces; index 0 is the complete flag, which is restored here. Without saved
		/// data the array holds one empty piece.
		/// </summary>
		protected string[] GetSavedData()
		{
			string[] parameters = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", DataKey).Split('|');
			complete = parameters[0] == bool.TrueString;
			return parameters;
		}

		internal void ClearSavedData()
		{
			EchoServiceLocator.singleton.GameInfo.ClearInventoryKey("MissionsCategory", DataKey);
		}

		string DataKey
		{
			get
			{
				MissionManifest mission = GetComponentInParent<MissionManifest>();
				int index = System.Array.IndexOf(mission.GetComponentsInChildren<MissionCompleteConditionBase>(true), this);
				return string.Format(MissionManager.kActiveMissionConditionDataKey, mission.MissionId, index);
			}
		}
	}
}
