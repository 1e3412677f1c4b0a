using Echo;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Base of the tests that run the program as the start joins it: the start's prefabs and UI are built anew for each
    /// test (BootScene.Build), and Boot() starts the hub and loads the level scene as the start's boot does.
    /// </summary>
    public abstract class StartTest : GameTest
    {
        protected StartTest()
        {
            BootScene.Build();
        }

        protected EchoServiceLocator Boot()
        {
            BootScene.StartHub();
            BootScene.LoadLevel();
            return EchoServiceLocator.singleton;
        }

        protected static void Trigger(string trigger)
        {
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", trigger);
        }
    }
}
