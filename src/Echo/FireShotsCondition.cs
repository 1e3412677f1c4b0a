using UnityEngine;
using LitJson;

namespace Echo
{
/// <summary>
/// Player must fire a certain number of shots through a given weapon
/// </summary>
public class FireShotsCondition : MissionCompleteConditionBase 
{
    [SerializeField, WeaponIdAttribute]
    private string weaponId;

    [SerializeField] private int numShots;

    // last known ammo of the weapon, a drop means shots were fired
    private int previousWeaponAmmo;

    // track how many shots we've fired with the weapon
    private int accumulatedShots;

    // saving mechanism for displaying the highest count
    private int highestCount;

    private void Awake()
    {
        EchoSignalManager.Instance.SubscribeToSignal<string, int>("kWeapAmmoUpdated", OnWeaponAmmoUpdated );
        EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", OnPrepForGameRestart );
    }

    private void OnDestroy()
    {
        EchoSignalManager.Instance.UnsubscribeToSignal<string, int>("kWeapAmmoUpdated", OnWeaponAmmoUpdated );
        EchoSignalManager.Instance.UnsubscribeToSignal("PrepForGameRestart", OnPrepForGameRestart );
    }

    private void OnPrepForGameRestart()
    {
        // the new car starts with fresh ammo, so its first update is a new baseline and not shots fired
        previousWeaponAmmo = 0;
    }

    private void OnWeaponAmmoUpdated( string category, int ammo )
    {
        if ( category == weaponId )
        {
            // Only ammo drops count as shots; refills just move the baseline up.
            if( previousWeaponAmmo > ammo )
            {
                // A drop of 3 between updates counts as 3 shots. The baseline starts at 0, so the
                // first update never counts.
                accumulatedShots += ( previousWeaponAmmo - ammo );
            }

            previousWeaponAmmo = ammo;

            // check if this count is higher than any we've had so far
            if ( accumulatedShots > highestCount )
                highestCount = accumulatedShots;

            // if we have completed, let our base class know
            if ( accumulatedShots >= numShots )
                ConditionComplete();
        }
    }

    /// <summary>
    /// Gets the current progress toward completing this condition
    /// </summary>
    /// <returns></returns>
    public override string GetProgressString() 
    {
        if ( complete )
            return string.Format("{0}/{1}", numShots, numShots);

        //if we are in the pause menu or INGAME, its ok to show the real amount
        if ( EchoStateMachine.s_currentState == "PauseState" || EchoStateMachine.s_currentState == "InGameState" )
            return string.Format("{0}/{1}", accumulatedShots, numShots);

        // otherwise we just show the highest, so devs can see what the highest number was
        return string.Format("{0}/{1}", highestCount, numShots);
    }

    /// <summary>
    /// Called internally when we need to save out the completion state of this condition
    /// </summary>
    public override void SaveCondition()
    {
        SaveData(accumulatedShots,
            highestCount);
    }

    /// <summary>
    /// Called internally when we need to load in the completion state of this condition
    /// </summary>
    public override void LoadCondition()
    {
        // Saved counts are read from index 1, matching the order passed to SaveData.
        var parameters = GetSavedData();

        // only affect the renaming vars if valid data was found
        if (parameters.Length > 1)
            accumulatedShots = int.Parse(parameters[1]);

        if (parameters.Length > 2)
            highestCount = int.Parse(parameters[2]);
    }
}
}
