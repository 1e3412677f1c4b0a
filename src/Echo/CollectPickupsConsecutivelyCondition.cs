using UnityEngine;
using LitJson;

namespace Echo
{
/// <summary>
/// Collect a certain number of pickups without letting a pickup pass by uncollected.
/// </summary>
public class CollectPickupsConsecutivelyCondition : MissionCompleteConditionBase 
{
    [SerializeField] private int numPickups;

    // track how many pickups we've collected without missing one
    private int accumulatedPickups;

    // saving mechanism for displaying the highest count
    private int highestCount;

    private void Awake()
    {
        EchoSignalManager.Instance.SubscribeToSignal<GameObject>("ObjectRearCleanedUp", OnObjectRearCleanedUp );
        EchoSignalManager.Instance.SubscribeToSignal<HealthPickupComp>("HealthPickupCollected", OnHealthPickupCollected );
        EchoSignalManager.Instance.SubscribeToSignal<AmmoPickupComp>("AmmoPickupCollected", OnAmmoPickupCollected );
        EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
    }
    
    private void OnDestroy()
    {
        EchoSignalManager.Instance.UnsubscribeToSignal<GameObject>("ObjectRearCleanedUp", OnObjectRearCleanedUp );
        EchoSignalManager.Instance.UnsubscribeToSignal<HealthPickupComp>("HealthPickupCollected", OnHealthPickupCollected );
        EchoSignalManager.Instance.UnsubscribeToSignal<AmmoPickupComp>("AmmoPickupCollected", OnAmmoPickupCollected );
        EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
    }

    private void OnAmmoPickupCollected( AmmoPickupComp comp )
    {
        accumulatedPickups++;

        if ( accumulatedPickups > highestCount )
            highestCount = accumulatedPickups;

        if ( accumulatedPickups >= numPickups )
            ConditionComplete();
    }

    private void OnHealthPickupCollected( HealthPickupComp comp )
    {
        accumulatedPickups++;

        if ( accumulatedPickups > highestCount )
            highestCount = accumulatedPickups;

        if ( accumulatedPickups >= numPickups )
            ConditionComplete();
    }

    private void OnObjectRearCleanedUp( GameObject cleanedUpObject )
    {
        // if its a pickup then we need to reset, otherwise don't care
        if ( cleanedUpObject.GetComponent<AmmoPickupComp>() || cleanedUpObject.GetComponent<HealthPickupComp>() )
        {
            // A pickup cleaned up behind the player counts as missed, so the streak restarts.
            accumulatedPickups =0;
        }
    }

    private void OnStateChanged( string state )
    {
        if ( state == "Play Game" || state == "Player Restart" )
        {
            // A new run restarts the streak, but highestCount keeps the best streak across runs.
            accumulatedPickups = 0;
        }
    }

    /// <summary>
    /// Gets the current progress toward completing this condition
    /// </summary>
    /// <returns></returns>
    public override string GetProgressString() 
    {
        // Once complete, the target is shown even if the streak later drops.
        if ( complete )
            return string.Format("{0}/{1}", numPickups, numPickups);

        //if we are in the pause menu or INGAME, its ok to show the real amount
        if ( EchoStateMachine.s_currentState == "PauseState" || EchoStateMachine.s_currentState == "InGameState" )
            return string.Format("{0}/{1}", accumulatedPickups, numPickups);

        // otherwise we just show the highest, so devs can see what the highest number was
        return string.Format("{0}/{1}", highestCount, numPickups);
    }

    /// <summary>
    /// Called internally when we need to save out the completion state of this condition
    /// </summary>
    public override void SaveCondition()
    {
        SaveData(accumulatedPickups,
            highestCount);
    }

    /// <summary>
    /// Called internally when we need to load in the completion state of this condition
    /// </summary>
    public override void LoadCondition()
    {
        // Index 0 is not read here; the saved counts start at index 1, matching the order given to
        // SaveData.
        var parameters = GetSavedData();

        // only affect the renaming vars if valid data was found
        if (parameters.Length > 1)
            accumulatedPickups = int.Parse(parameters[1]);
        if (parameters.Length > 2)
            highestCount = int.Parse(parameters[2]);
    }
}
}
