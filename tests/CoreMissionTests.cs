/*
 * Checks the mission system on a booted hub. Most tests adjust mission prefabs or subscribe to
 * signals before Boot, then drive missions by emitting game signals, setting
 * EchoStateMachine.s_currentState or firing state triggers. Results are read back from the active
 * manifests, the stats manager and the MissionsCategory inventory. The tests expect a progress
 * string to depend on the current state, so each test sets that state before reading one.
 */
using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Mission slots, unlock conditions and completion conditions, on a booted hub with a level map set.</summary>
    public class CoreMissionTests : CoreTest
    {
        MissionManifest Active(string id)
        {
            // Skips empty slots and picks the active manifest with this id; First throws when no
            // active slot holds it, and that exception fails the test.
            return Hub.MissionManager.GetActiveManifests().First(m => m != null && m.MissionId == id);
        }

        [Fact]
        public void SlotsFillThenACompletedMissionIsRecordedAndItsSlotFreed()
        {
            // These subscriptions come before Boot so that refresh and completion signals sent
            // while booting are caught too.
            int refreshes = 0;
            EchoSignalManager.Instance.SubscribeToSignal("MissionRefresh", () => refreshes++);
            MissionManifest done = null;
            EchoSignalManager.Instance.SubscribeToSignal<MissionManifest>("MissionComplete", m => done = m);
            Boot();

            List<MissionManifest> active = Hub.MissionManager.GetActiveManifests();
            // After boot every slot is filled, and the manager has one child object per slot,
            // three in all.
            Assert.DoesNotContain(null, active);
            Assert.Equal(3, Hub.MissionManager.transform.childCount);
            Assert.True(refreshes > 0);

            // A run is started first, so the completion below happens inside a session and its
            // experience lands in CurrentSessionStats.
            Trigger("Play Game");
            MissionManifest destroy = Active("M_Destroy");
            // Completing every condition is expected to emit MissionComplete with this same
            // manifest, mark it Complete and add its 100 experience points to the session.
            destroy.CompleteAllConditions();
            Assert.Same(destroy, done);
            Assert.Equal(MissionManifest.MissionState.Complete, destroy.CurrentState);
            Assert.Equal(100, Hub.StatsManager.CurrentSessionStats.MissionsExperience);

            // The slot key is built from the index in the list captured before removal; removal is
            // expected to blank that key, append the id to CompletedMissions and start a refresh
            // countdown for slot 0.
            Hub.MissionManager.RemoveMission(destroy);
            Assert.True(Hub.MissionManager.IsMissionComplete("M_Destroy"));
            Assert.Equal("", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_" + active.IndexOf(destroy)));
            Assert.Equal("M_Destroy", Info.GetInventoryValueForKey("MissionsCategory", "CompletedMissions"));
            Assert.NotEqual("", Hub.MissionManager.GetRefreshTimeString(0));
        }

        [Fact]
        public void UnlockConditionsFollowMissionsAndOwnedCars()
        {
            MissionManifest fire = Prefab<MissionManifest>("M_Fire"), bolt = Prefab<MissionManifest>("M_Bolt");
            // Before boot, M_Fire gets an unlock condition that requires M_Collect; Set assigns
            // the serialized field by name.
            Set(fire.gameObject.AddComponent<CompleteMissionUnlockCondition>(), "RequiredMissionId", "M_Collect");
            Boot();

            Assert.False(fire.IsMissionUnlocked());
            Assert.False(bolt.IsMissionUnlocked());
            MissionManifest collect = Active("M_Collect");
            // The mission is trashed, not completed, before removal, yet M_Fire is expected to
            // unlock afterwards.
            collect.CurrentState = MissionManifest.MissionState.Trashed;
            Hub.MissionManager.RemoveMission(collect);
            Assert.True(fire.IsMissionUnlocked());
            // M_Bolt stays locked until Bolt is in kPlayerCarsCategory.
            Info.AddInventoryItemToCategory("kPlayerCarsCategory", "Bolt", "Bolt");
            Assert.True(bolt.IsMissionUnlocked());
        }

        [Fact]
        public void PickupStreakCompletesAndResetsOnAMissedPickup()
        {
            Boot();
            AmmoPickupComp ammo = Prefab<AmmoPickupComp>("HomingAmmo");
            EchoStateMachine.s_currentState = "InGameState";
            EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            // Two pickups are followed by one ammo object cleaned up behind the player, which
            // counts as a missed pickup.
            EchoSignalManager.Instance.EmitSignal<GameObject>("ObjectRearCleanedUp", ammo.gameObject);
            // In game the string reads 0/5 after the miss, while the title state still reports the
            // 2 reached before it.
            Assert.Equal("0/5", Active("M_Collect").GetProgressString());
            EchoStateMachine.s_currentState = "TitleState";
            Assert.Equal("2/5", Active("M_Collect").GetProgressString());
            // Five pickups in a row are emitted while the title state is set and still count,
            // reaching the target of 5.
            for (int i = 0; i < 5; i++)
                EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            Assert.Equal(MissionManifest.MissionState.Complete, Active("M_Collect").CurrentState);
            Assert.Equal("5/5", Active("M_Collect").GetProgressString());
        }

        [Fact]
        public void VehicleKillsCountByTypeWeaponAndSession()
        {
            DestroyVehicleCondition kills = Prefab<DestroyVehicleCondition>("M_Destroy");
            // vehiclesToDestroy is a bit mask with one bit per AiType value; here only the Chaser
            // and Copter bits are set, and weaponId narrows the kills to lobWeapon hits.
            Set(kills, "vehiclesToDestroy", (1 << (int)AiChaserSpawnerScript.AiType.Chaser) | (1 << (int)AiChaserSpawnerScript.AiType.Copter));
            Set(kills, "weaponId", "lobWeapon");
            Boot();
            AiNavBrain chaser = Prefab<AiNavBrain>("Chaser"), buzzer = Prefab<AiNavBrain>("Buzzer");
            // The buzzer prefab is given the Buzzer type, which has no bit in the mask.
            buzzer.AiCarType = AiChaserSpawnerScript.AiType.Buzzer;
            // Emits the kill signal with the car's object and the id of the weapon that hit it.
            void Kill(Component car, string hit) => EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", car.gameObject, 0, false, hit);

            // This kill happens before Play Game, so no session is running yet.
            Kill(chaser, "lobWeapon");
            Trigger("Play Game");
            Kill(chaser, "lobWeapon");
            Kill(Prefab<EnemyHeliBrain>("EnemyHeli"), "Shockwave");
            Kill(buzzer, "lobWeapon");
            Kill(chaser, "homingWeapon");
            EchoStateMachine.s_currentState = "InGameState";
            // Of the five kills, only two are expected to count toward the target of 10.
            Assert.Equal("2/10", Active("M_Destroy").GetProgressString());
        }

        [Fact]
        public void ShotsCountAmmoDropsAndProgressSurvivesASaveAndLoad()
        {
            Boot();
            // Worked example: homing ammo falls 30 to 27 (3 shots), rises to 40 (a refill, not
            // counted), then falls to 36 (4 shots), giving 7. The single lobWeapon report adds
            // nothing.
            foreach (int ammo in new[] { 30, 27, 40, 36 })
                EchoSignalManager.Instance.EmitSignal<string, int>("kWeapAmmoUpdated", "homingWeapon", ammo);
            EchoSignalManager.Instance.EmitSignal<string, int>("kWeapAmmoUpdated", "lobWeapon", 0);
            EchoStateMachine.s_currentState = "InGameState";
            Assert.Equal("7/30", Active("M_Fire").GetProgressString());

            // Quit stores mission progress, and a fresh copy of the prefab that calls Load reads
            // the same 7 back.
            Trigger("Quit");
            MissionManifest copy = Object.Instantiate(Prefab<MissionManifest>("M_Fire"));
            copy.Load();
            EchoStateMachine.s_currentState = "TitleState";
            Assert.Equal("7/30", copy.GetProgressString());
            // The saved entry for M_Fire's slot is expected to be exactly this string.
            Assert.Equal("False|7|7", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_M_Fire_0"));
        }
    }
}
