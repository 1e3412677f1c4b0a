using UnityEngine;
using LitJson;

namespace Echo
{
/// <summary>
/// Allows a mission designer to require a certain number of vehicles of ceratin types to be destroyed.
/// </summary>
public class DestroyVehicleCondition : MissionCompleteConditionBase 
{
    /// <summary>
    /// Bit mask of AI types; a kill counts only if its type's bit is set.
    /// </summary>
    [Tooltip("If player destroys any of these vehicle types, it increments the count toward the goal.")]
    [SerializeField, EnumMask(typeof(AiChaserSpawnerScript.AiType))]
    private int vehiclesToDestroy;

    [SerializeField] private int numToDestroy;

    /// <summary>
    /// When set, progress resets at each new run instead of carrying across runs.
    /// </summary>
    [SerializeField] private bool completeInOneRound;

    [Tooltip("Weapon required to destroy vehicles with. If empty, this is ignored.")]
    [SerializeField, WeaponIdAttribute]
    private string weaponId;

    [Tooltip("Car required to destroy vehicles with. If empty, this is ignored.")]
    [SerializeField, CarIdAttribute]
    private string carCodeName;

    // track how many vehicles we've destroyed
    private int accumulatedDestroyed;

    // saving mechanism for displaying the highest count
    private int highestCount;

    private bool isInGameSession = false;
    /// <summary>
    /// Set at each run start; a kill in the wrong car adds nothing for that whole run.
    /// </summary>
    private bool usingCorrectCar = true;

    private void Awake()
    {
        EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
        EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj );
    }

    private void OnDestroy()
    {
        EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetStateTrigger", OnStateChanged );
        EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", OnPlayerDestroyedObj );
    }

    private void OnPlayerDestroyedObj( GameObject destroyedObj, int points, bool fromRam, string hitType )
    {
        if (isInGameSession && usingCorrectCar)
        {
            // check if its one of the vehicle we care about            
            AiNavBrain brain = destroyedObj.GetComponent<AiNavBrain>();
            EnemyHeliBrain heli = destroyedObj.GetComponent<EnemyHeliBrain>();
            int vehicleType = -1;
            
            if (brain != null)
            {
                vehicleType = (int)brain.AiCarType;
            }
            else if (heli != null)
            {
                // Helicopters have no AiNavBrain, so all of them count as this one type.
                vehicleType = (int)AiChaserSpawnerScript.AiType.Copter;
            }
            
            // Objects that are neither AI cars nor helicopters keep -1 and never count.
            if (vehicleType >= 0 && EnumMaskAttribute.ContainsValue(vehiclesToDestroy, vehicleType))
            {
                //if there is a weaponId in the condition, only kills with that weapon count
                if (!string.IsNullOrEmpty(weaponId))
                {
                    // Shockwave kills are credited to the lob weapon id.
                    if (hitType == "Shockwave")
                        hitType = "lobWeapon";

                    // Ram kills never count toward a weapon requirement.
                    if (!fromRam && weaponId == hitType)
                        accumulatedDestroyed++;
                }
                else
                {
                    accumulatedDestroyed++;
                }
            }

            // check if this count is higher than any we've had so far
            if (accumulatedDestroyed > highestCount)
                highestCount = accumulatedDestroyed;

            // if we have completed, let our base class know
            if (accumulatedDestroyed >= numToDestroy)
                ConditionComplete();
        }
    }

    private void OnStateChanged( string state )
    {
        if ( state == "Play Game" || state == "Player Restart" )
        {
            isInGameSession = true;

            // Without this flag the count carries over and only the session gate changes.
            if ( completeInOneRound )
                accumulatedDestroyed = 0;

            if (string.IsNullOrEmpty(carCodeName))
            {
                usingCorrectCar = true;
            }
            else
            {
                string curCar = string.Empty;
                EchoServiceLocator.singleton.GameInfo.GetInfoItem( "PlayerCar", out curCar );

                // If the stored car cannot be read curCar stays empty, so no kill counts.
                usingCorrectCar = curCar == carCodeName; 
            }                       
        }
        else if ( state == "Player Dieing" || state == "Quit" )
        {
            isInGameSession = false;
        }
        else if ( state == "Continue Game" )
        {
            isInGameSession = true;
        }
    }

    /// <summary>
    /// Gets the current progress toward completing this condition
    /// </summary>
    /// <returns></returns>
    public override string GetProgressString() 
    {
        if ( complete )
            return string.Format("{0}/{1}", numToDestroy, numToDestroy);

        //if we are in the pause menu or INGAME, its ok to show the real amount
        if ( EchoStateMachine.s_currentState == "PauseState" || EchoStateMachine.s_currentState == "InGameState" )
            return string.Format("{0}/{1}", accumulatedDestroyed, numToDestroy);

        // otherwise we just show the highest, so devs can see what the highest number was
        return string.Format("{0}/{1}", highestCount, numToDestroy);
    }

    /// <summary>
    /// Called internally when we need to save out the completion state of this condition
    /// </summary>
    public override void SaveCondition()
    {
        SaveData(accumulatedDestroyed,
            highestCount);
    }

    /// <summary>
    /// Called internally when we need to load in the completion state of this condition
    /// </summary>
    public override void LoadCondition()
    {
        var parameters = GetSavedData();

        // only affect the renaming vars if valid data was found
        if (parameters.Length > 1)
            accumulatedDestroyed = int.Parse(parameters[1]);
        
        if (parameters.Length > 2)
            highestCount = int.Parse(parameters[2]);
    }
}
}
