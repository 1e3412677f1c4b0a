namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// A mission prefab. Its unlock conditions decide when it can be handed out, and its complete
	/// conditions decide when it is done; MissionManager keeps the active copies as its children.
	/// </summary>
	public class MissionManifest : MonoBehaviour
	{
		public enum MissionState
		{
			Incomplete,
			Complete,
			Trashed
		}

		[SerializeField, MissionIdAttribute] private string m_missionId;

		/// <summary>
		/// Localization key of the mission's text.
		/// </summary>
		[SerializeField] private string m_missionName;

		/// <summary>
		/// 1-based; MissionManager pays the XP of difficulty StarCount - 1.
		/// </summary>
		[SerializeField] private int m_starCount = 1;

		private MissionState m_currentState = MissionState.Incomplete;

		public string MissionId { get { return m_missionId; } }
		public string MissionName { get { return m_missionName; } }
		public int StarCount { get { return m_starCount; } }

		public MissionState CurrentState
		{
			get { return m_currentState; }
			set { m_currentState = value; }
		}

		private void Awake()
		{
			EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnStateChanged);
		}

		private void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnStateChanged);
		}

		/// <summary>
		/// The progress is saved when a run ends.
		/// </summary>
		private void OnStateChanged(string state)
		{
			if (state == "Go To Results" || state == "Boss Defeated" || state == "Quit")
			{
				Save();
			}
		}

		public bool IsMissionUnlocked()
		{
			foreach (MissionUnlockConditionBase condition in GetComponentsInChildren<MissionUnlockConditionBase>(true))
			{
				if (!condition.IsConditionMet())
					return false;
			}
			return true;
		}

		public string GetProgressString()
		{
			List<string> progress = new List<string>();
			foreach (MissionCompleteConditionBase condition in GetConditions())
			{
				progress.Add(condition.GetProgressString());
			}
			return string.Join(", ", progress.ToArray());
		}

		public void CompleteAllConditions()
		{
			foreach (MissionCompleteConditionBase condition in GetConditions())
			{
				condition.ConditionComplete();
			}
		}

		/// <summary>
		/// Called by a condition when it completes: once every condition is complete the mission is,
		/// and "MissionComplete" goes out. The progress is saved either way.
		/// </summary>
		internal void OnConditionComplete()
		{
			if (m_currentState == MissionState.Incomplete)
			{
				bool allComplete = true;
				foreach (MissionCompleteConditionBase condition in GetConditions())
				{
					allComplete &= condition.IsComplete;
				}

				if (allComplete)
				{
					m_currentState = MissionState.Complete;
					Save();
					EchoSignalManager.Instance.EmitSignal<MissionManifest>("MissionComplete", this);
					return;
				}
			}
			Save();
		}

		public void Load()
		{
			string state = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", DataKey);
			if (!string.IsNullOrEmpty(state))
			{
				m_currentState = (MissionState)System.Enum.Parse(typeof(MissionState), state);
			}

			foreach (MissionCompleteConditionBase condition in GetConditions())
			{
				condition.LoadCondition();
			}
		}

		void Save()
		{
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", DataKey, m_currentState.ToString());
			foreach (MissionCompleteConditionBase condition in GetConditions())
			{
				condition.SaveCondition();
			}
		}

		public void ClearManifestSaveData()
		{
			EchoServiceLocator.singleton.GameInfo.ClearInventoryKey("MissionsCategory", DataKey);
			foreach (MissionCompleteConditionBase condition in GetConditions())
			{
				condition.ClearSavedData();
			}
		}

		MissionCompleteConditionBase[] GetConditions()
		{
			return GetComponentsInChildren<MissionCompleteConditionBase>(true);
		}

		string DataKey
		{
			get { return string.Format(MissionManager.kActiveMissionDataKey, m_missionId); }
		}
	}
}
