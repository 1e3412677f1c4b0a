using UnityEngine;

namespace Echo
{
/// <summary>
/// Returns true when the required mission is complete or trashed.
/// Accessible from the MissionUnlockConditionBase class
/// </summary>
public class CompleteMissionUnlockCondition : MissionUnlockConditionBase
{
    // This is the mission we want to require be complete
    [SerializeField, MissionIdAttribute] private string RequiredMissionId;

    /// <summary>
    /// Returns true when the mission in RequiredMissionId is complete or trashed.
    /// </summary>
    /// <returns></returns>
    public override bool IsConditionMet() 
    {
        // A trashed mission satisfies this too, so dependants are not blocked forever.
        var missionManager = EchoServiceLocator.singleton.MissionManager;

        return missionManager.IsMissionComplete(RequiredMissionId) || missionManager.IsMissionTrashed(RequiredMissionId);
    }
}
}
