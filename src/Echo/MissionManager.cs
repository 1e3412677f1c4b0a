/*
 * Keeps up to three mission slots, with the mission ID of each slot stored in GameInfo under
 * "MissionsCategory". Each active mission is a clone of a manifest prefab, parented under this
 * object. Start loads the saved refresh time, waits for the prefab map, restores the slots and the
 * completed and trashed ID lists, then tries a refresh. After that, Update refills empty slots
 * with random unlocked manifests whenever a nonzero refresh time has passed. RemoveMission records
 * the mission's final state, empties its slot, destroys it, starts a countdown if none is pending,
 * and saves the ID lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Echo
{
	public class MissionManager : MonoBehaviour
	{
		/// <summary>
		/// Slot keys run from index 0 to 2, and every slot scan loops to this bound.
		/// </summary>
		public const int kMaxNumActiveMissions = 3;
		/// <summary>
		/// Formatted with a slot index, for example "ActiveMission_0". The stored value is a
		/// mission ID, and an empty value marks the slot as free.
		/// </summary>
		public const string kActiveMissionKey = "ActiveMission_{0}";
		public const string kActiveMissionDataKey = "ActiveMissionData_{0}";
		public const string kActiveMissionConditionDataKey = "ActiveMission_{0}_{1}";
		/// <summary>
		/// Holds refreshTime.ToString(), which LoadRefreshTime reads back with DateTime.TryParse.
		/// </summary>
		public const string kMissionRefreshTimeKey = "MissionRefreshTimeKey";
		/// <summary>
		/// Stored as mission IDs joined by '|'.
		/// </summary>
		public const string kCompletedMissionsKey = "CompletedMissions";
		public const string kTrashedMissionsKey = "TrashedMissions";

		/// <summary>
		/// Prefab templates. GetManifest returns the first one with a matching MissionId, and the
		/// random refill draws its candidates from this array.
		/// </summary>
		[SerializeField] private MissionManifest[] Manifests;
		/// <summary>
		/// Indexed directly by GetExperienceForDifficulty, so an index outside the array throws.
		/// </summary>
		[SerializeField] private MissionDifficulty[] Difficulties;
		/// <summary>
		/// The TimeSpan math uses the full value, but the slot-count division in TryRefreshMissions
		/// casts it to int, so 5.5 divides as 5.
		/// </summary>
		[SerializeField] private double RefreshTimeInMinutes = 5.0;

		// Internal Variables
		private List<string> completedMissions = new List<string>();
		/// <summary>
		/// IDs kept out of random selection. GetRandomUnlockedManifests can clear this list when it
		/// runs short of candidates.
		/// </summary>
		private List<string> trashedMissions = new List<string>();
		/// <summary>
		/// Zero ticks means no countdown is pending. Update ignores it, but IsMissionRefreshReady
		/// treats it as already passed.
		/// </summary>
		private DateTime refreshTime = new DateTime(0);

		/// <summary>
		/// Stops Update from refreshing before the saved slots have been restored.
		/// </summary>
		private bool isInitialized = false;

		// Initailization
		IEnumerator Start()
		{
			// Only the saved refresh time is read here. Restoring the missions waits for the
			// prefab map.
			LoadRefreshTime();

			// Wait for the prefab map to come online
			while(EchoServiceLocator.singleton.PrefabMap == null)
			{
				// Checks once per frame.
				yield return null;
			}

			InitializeMissions();
		}

		void Update()
		{
			// Without the Ticks check, a zero time would always count as past and a refresh would
			// run every frame.
			if(isInitialized && refreshTime.Ticks > 0 && refreshTime < DateTime.Now)
			{
				TryRefreshMissions();
			}
		}

		void InitializeMissions()
		{
			// Must run first. The refresh excludes missions found among the child instances and in
			// the completed and trashed lists, so these have to be restored before it picks new
			// ones.
			LoadMissions();
			TryRefreshMissions();

			isInitialized = true;
		}

		/// <summary>
		/// For each filled slot, clones the matching prefab under this object and calls Load on the
		/// clone, then rebuilds the two ID lists from their pipe strings.
		/// </summary>
		void LoadMissions()
		{
			// Load active missions
			for(int index = 0; index < kMaxNumActiveMissions; index++)
			{
				string keyId = string.Format(kActiveMissionKey, index);
				string missionId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", keyId);
				if(!string.IsNullOrEmpty(missionId))
				{
					MissionManifest manifest = GetManifest(missionId);
					MissionManifest newMission = Instantiate(manifest);
					newMission.transform.SetParent(transform);
					newMission.Load();
				}
			}

			// Load completed missions
			string completedIds = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kCompletedMissionsKey);
			// Splitting an empty string yields one empty element, and the check below drops it.
			string[] completes = completedIds.Split('|');
			for(int index = 0; index < completes.Length; index++)
			{
				if(!string.IsNullOrEmpty(completes[index]))
				{
					completedMissions.Add(completes[index]);
				}
			}

			// Load trashed missions
			string trashedIds = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kTrashedMissionsKey);
			string[] trashes = trashedIds.Split('|');
			for(int index = 0; index < trashes.Length; index++)
			{
				if(!string.IsNullOrEmpty(trashes[index]))
				{
					trashedMissions.Add(trashes[index]);
				}
			}
		}

		/// <summary>
		/// Joins each list with '|', for example ["a","b"] becomes "a|b". Slot keys are not written
		/// here; AddMission and RemoveMission write those.
		/// </summary>
		void SaveMissionData()
		{
			// Save completed missions
			string completeIds = string.Empty;
			for(int index = 0; index < completedMissions.Count; index++)
			{
				// Puts a separator only between items, never before the first one.
				if(completeIds.Length > 0)
				{
					completeIds += "|";
				}
				completeIds += completedMissions[index];
			}
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kCompletedMissionsKey, completeIds);

			// Save trashed missions
			string trashedIds = string.Empty;
			for(int index = 0; index < trashedMissions.Count; index++)
			{
				if(trashedIds.Length > 0)
				{
					trashedIds += "|";
				}
				trashedIds += trashedMissions[index];
			}
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kTrashedMissionsKey, trashedIds);
		}

		/// <summary>
		/// Runs only once refreshTime has passed, which includes zero. It fills empty slots with at
		/// most one random manifest per whole elapsed interval, plus one, then reschedules or
		/// clears the timer and emits "MissionRefresh".
		/// </summary>
		public void TryRefreshMissions()
		{
			if(!IsMissionRefreshReady())
			{
				return;
			}

			// Determine number of selections to refresh
			TimeSpan timeSinceRefreshTime = DateTime.Now - refreshTime;
			// The whole elapsed span counts. With a 5-minute interval, 12 minutes elapsed gives
			// 12/5 = 2 slots due.
			int missionsToRefresh = (int)timeSinceRefreshTime.TotalMinutes / (int)RefreshTimeInMinutes;
			// One slot is due as soon as the timer expires. So 12 minutes at a 5-minute interval
			// allows 2 + 1 = 3.
			int maxMissionsNoMatterTime = missionsToRefresh + 1;
			// The part of an interval left over, for example 12 - 2*5 = 2 minutes, which is
			// carried into the next countdown.
			TimeSpan timeRemainder = timeSinceRefreshTime - TimeSpan.FromMinutes(missionsToRefresh * RefreshTimeInMinutes);

			// Get list of empty indices and fill missions
			List<int> emptyIndices = new List<int>();
			for(int index = 0; index < kMaxNumActiveMissions; index++)
			{
				string keyId = string.Format(kActiveMissionKey, index);
				string missionId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", keyId);
				if(string.IsNullOrEmpty(missionId))
				{
					emptyIndices.Add(index);
				}
			}

			// Just get the max number allowed instead of number we need to be fair
			int numberToRandomize = emptyIndices.Count;
			if(numberToRandomize > maxMissionsNoMatterTime)
			{
				numberToRandomize = maxMissionsNoMatterTime;
			}
			// May return fewer manifests than requested if too few candidates exist.
			List<MissionManifest> newRandomMissions = GetRandomUnlockedManifests(numberToRandomize);

			// Set new missions into empty indices
			for(int index = 0; index < newRandomMissions.Count; index++)
			{
				// The i-th new mission goes into the i-th empty slot in ascending order. The list
				// never holds more entries than emptyIndices.
				AddMission(newRandomMissions[index], emptyIndices[index]);
			}

			// If there were more empty than there were still left, check back later.
			// Make sure to properly calculate the refresh in the future and not just set it to now
			if(emptyIndices.Count > 1 && emptyIndices.Count > numberToRandomize)
			{
				// The next countdown is shortened by the leftover time: with a 2-minute remainder
				// and a 5-minute interval, it fires in 3 minutes.
				SetRefreshTime(DateTime.Now.AddMinutes(RefreshTimeInMinutes) - timeRemainder);
			}
			else
			{
				// Zero leaves no countdown, so Update stays idle until RemoveMission starts one.
				SetRefreshTime(new DateTime(0));
			}

			// Send signal that a Mission refresh has occurred
			EchoSignalManager.Instance.EmitSignal("MissionRefresh");
		}

		/// <summary>
		/// Overwrites whatever the slot key held. The clone's sibling index is set to the slot
		/// index.
		/// </summary>
		public void AddMission(MissionManifest manifest, int index)
		{
			MissionManifest newMission = Instantiate(manifest);
			newMission.transform.SetParent(transform);
			newMission.transform.SetSiblingIndex(index);

			string keyId = string.Format(kActiveMissionKey, index);
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", keyId, newMission.MissionId);
		}

		public void RemoveMission(MissionManifest manifest)
		{
			// A prefab fails this check because its parent is not this transform.
			if(manifest == null || manifest.transform.parent != transform)
			{
				string manifestId = manifest != null ? manifest.MissionId : "null";
				if(Debug.isDebugBuild)
				{
					Debug.LogWarning("MissionManager was given manifest (" + manifestId + ") but it isn't managing it.  Maybe a prefab was passed when an instance was expected?");
				}
				return;
			}

			// States other than Trashed or Complete are only logged, and the mission is still
			// removed.
			if(manifest.CurrentState == MissionManifest.MissionState.Trashed)
			{
				trashedMissions.Add(manifest.MissionId);
			}
			else if(manifest.CurrentState == MissionManifest.MissionState.Complete)
			{
				completedMissions.Add(manifest.MissionId);
			}
			else
			{
				if(Debug.isDebugBuild)
				{
					Debug.LogWarning("Unknown state given to remove mission: " + manifest.MissionId + ", " + manifest.CurrentState);
				}
			}

			// Find the index for this
			for(int index = 0; index < kMaxNumActiveMissions; index++)
			{
				string keyId = string.Format(kActiveMissionKey, index);
				string missionId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", keyId);
				// Clears only the first slot that holds this ID, and clears the manifest's own
				// save data with it.
				if(!string.IsNullOrEmpty(missionId) && missionId == manifest.MissionId)
				{
					EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", keyId, string.Empty);
					manifest.ClearManifestSaveData();
					break;
				}
			}

			Destroy(manifest.gameObject);

			// Refresh time if necessary
			if(IsMissionRefreshReady())
			{
				// Only starts a countdown when none is pending, so a countdown already running
				// keeps its time.
				SetRefreshTime(DateTime.Now.AddMinutes(RefreshTimeInMinutes));
			}

			SaveMissionData();
		}

		/// <summary>
		/// Returns an empty string unless a refresh is in the future. For index 1 or more, it
		/// returns empty if that slot is filled. Otherwise it adds one interval for each empty slot
		/// before it: a 3-minute remainder with slots 0 and 1 empty gives 13 minutes for index 2.
		/// </summary>
		public string GetRefreshTimeString(int index = -1)
		{
			string displayString = string.Empty;
			if(refreshTime > DateTime.Now)
			{
				TimeSpan remainder = refreshTime - DateTime.Now;
				// Index 0 and the default -1 skip the per-slot adjustment. Index must stay below
				// kMaxNumActiveMissions, or manifests[index] throws.
				if(index > 0)
				{
					List<MissionManifest> manifests = GetActiveManifests();
					if(manifests[index] != null)
					{
						// We have a manifest here, so there's no need to wait for a refresh.
						return displayString;
					}

					// For each missing manifest up to the index, add a wait
					for(int count = 0; count < manifests.Count && count < index; count++)
					{
						if(manifests[count] == null)
						{
							remainder += TimeSpan.FromMinutes(RefreshTimeInMinutes);
						}
					}
				}

				displayString = GameInfo.GetTimespanDisplayString(remainder);
			}

			return displayString;
		}

		bool IsMissionRefreshReady()
		{
			// A zero refresh time always counts as ready.
			return refreshTime < DateTime.Now;
		}

		public void SetRefreshTime(DateTime time)
		{
			refreshTime = time;
			// Saves immediately, so every change to the timer is written to GameInfo.
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("MissionsCategory", kMissionRefreshTimeKey, refreshTime.ToString());
		}

		void LoadRefreshTime()
		{
			string savedTime = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", kMissionRefreshTimeKey);
			// A missing or unparsable value resets the timer to zero and saves that zero.
			if(string.IsNullOrEmpty(savedTime) || !DateTime.TryParse(savedTime, out refreshTime))
			{
				SetRefreshTime(new DateTime(0));
			}
		}

		/// <summary>
		/// Always returns exactly kMaxNumActiveMissions entries, with null for a slot that is empty
		/// or has no matching child. So each list position equals its slot index.
		/// </summary>
		public List<MissionManifest> GetActiveManifests()
		{
			List<MissionManifest> activeMissions = new List<MissionManifest>();
			for(int index = 0; index < kMaxNumActiveMissions; index++)
			{
				bool addedManifest = false;
				string keyId = string.Format(kActiveMissionKey, index);
				string missionId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", keyId);
				if(!string.IsNullOrEmpty(missionId))
				{
					MissionManifest manifest = GetActiveManifest(missionId);
					if(manifest != null)
					{
						activeMissions.Add(manifest);
						addedManifest = true;
					}
					else
					{
						// Shouldn't get here
						if(Debug.isDebugBuild)
						{
							Debug.LogWarning("Missions: GameInfo said we had an active manifest, but we couldn't find it.");
						}
					}
				}

				if(!addedManifest)
				{
					activeMissions.Add(null);
				}
			}

			return activeMissions;
		}

		public List<MissionManifest> GetActiveCompleteManifests()
		{
			List<MissionManifest> missions = GetActiveManifests();
			List<MissionManifest> completeMissions = new List<MissionManifest>();
			for(int index = 0; index < missions.Count; index++)
			{
				if(missions[index] != null && missions[index].CurrentState == MissionManifest.MissionState.Complete)
				{
					completeMissions.Add(missions[index]);
				}
			}

			return completeMissions;
		}

		/// <summary>
		/// Returns the serialized array itself, not a copy.
		/// </summary>
		public MissionManifest[] GetManifestPrefabs()
		{
			return Manifests;
		}

		public int GetExperienceForDifficulty(int index)
		{
			return Difficulties[index].XP;
		}

		public bool IsMissionComplete(string missionId)
		{
			return completedMissions.Contains(missionId);
		}

		public bool IsMissionTrashed(string missionId)
		{
			return trashedMissions.Contains(missionId);
		}

		MissionManifest GetManifest(string missionId)
		{
			for(int index = 0; index < Manifests.Length; index++)
			{
				if(Manifests[index].MissionId == missionId)
				{
					return Manifests[index];
				}
			}

			return null;
		}

		/// <summary>
		/// GetComponentsInChildren also checks this object and, by default, skips inactive objects.
		/// </summary>
		MissionManifest GetActiveManifest(string missionId)
		{
			MissionManifest[] manifests = GetComponentsInChildren<MissionManifest>();
			for(int index = 0; index < manifests.Length; index++)
			{
				if(manifests[index].MissionId == missionId)
				{
					return manifests[index];
				}
			}

			return null;
		}

		MissionManifest GetActiveManifest(int index)
		{
			string keyId = string.Format(kActiveMissionKey, index);
			string missionId = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("MissionsCategory", keyId);

			return GetActiveManifest(missionId);
		}

		/// <summary>
		/// Makes up to three passes over Manifests. The first excludes active, completed and
		/// trashed IDs. If that finds too few, it clears trashedMissions and tries again, then
		/// clears completedMissions. These clears change the fields themselves, and the next
		/// SaveMissionData persists them. It then draws without replacement, returning the lower of
		/// numberToGet and the candidate count.
		/// </summary>
		List<MissionManifest> GetRandomUnlockedManifests(int numberToGet)
		{
			List<MissionManifest> unlockedManifests = new List<MissionManifest>();
			List<MissionManifest> randomManifests = new List<MissionManifest>();

			// Try to fill the unlocked manifests with all missions that aren't on the list
			// If that doesn't get us enough, clear and fill with trashed missions that aren't on the list
			// If that doesn't get us enough, clear and fill with completed missions that aren't on the list
			for(int tryCount = 0; tryCount < kMaxNumActiveMissions; tryCount++)
			{
				for(int index = 0; index < Manifests.Length; index++)
				{
					MissionManifest manifest = Manifests[index];
					if(manifest.IsMissionUnlocked() && GetActiveManifest(manifest.MissionId) == null && !completedMissions.Contains(manifest.MissionId) && !trashedMissions.Contains(manifest.MissionId))
					{
						unlockedManifests.Add(manifest);
					}
				}

				if(unlockedManifests.Count >= numberToGet)
				{
					break;
				}

				// Depending on the pass number, clear different lists to give more missions to fill up
				if(tryCount == 0)
				{
					// Give us more lists to work by clearing trashed
					trashedMissions.Clear();
					// Resets the candidates so the next pass does not add duplicates.
					unlockedManifests.Clear();
				}
				else if(tryCount == 1)
				{
					// Give us more lists to work by clearing completed
					completedMissions.Clear();
					unlockedManifests.Clear();
				}
				else if(tryCount == 2)
				{
					// All exclusions have been removed, and whatever candidates remain are used.
					if(Debug.isDebugBuild)
					{
						Debug.LogWarning("Attempting to get random unlocked manifests, cleared trashed missions and completed missions, and still didn't find enough to fill. " +
							unlockedManifests.Count + ", " + numberToGet + ", " + Manifests.Length + ", " + completedMissions.Count + ", " + trashedMissions.Count);
					}
				}
			}

			// Grab the random ones
			for(int index = 0; index < numberToGet && unlockedManifests.Count > 0; index++)
			{
				// Unity's integer Range excludes the max, so every list index can be chosen.
				int randomIndex = UnityEngine.Random.Range(0, unlockedManifests.Count);
				randomManifests.Add(unlockedManifests[randomIndex]);
				// Removing the pick means the same manifest can't be returned twice.
				unlockedManifests.RemoveAt(randomIndex);
			}

			return randomManifests;
		}
	}
}
