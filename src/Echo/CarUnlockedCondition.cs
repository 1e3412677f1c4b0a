using UnityEngine;

namespace Echo
{
/// <summary>
/// A mission unlock condition that is met when a vehicle has been unlocked
/// </summary>
public class CarUnlockedCondition : MissionUnlockConditionBase
{
    [CarIdAttribute]
    [SerializeField] private string carCodeName;

    /// <summary>
    /// Returns true when the desired car is unlocked
    /// </summary>
    /// <returns></returns>
    public override bool IsConditionMet() 
    {
        // Checked each time it is called, so it follows the economy state live.
        return EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(carCodeName);
    }
}
}
