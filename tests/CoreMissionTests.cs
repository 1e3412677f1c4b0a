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
            return Hub.MissionManager.GetActiveManifests().First(m => m != null && m.MissionId == id);
        }

        [Fact]
        public void SlotsFillThenACompletedMissionIsRecordedAndItsSlotFreed()
        {
            foreach (string id in new[] { "M1", "M2", "M3", "M4" })
                Set(Mission<FireShotsCondition>(id, 2), "numShots", 1);
            int refreshes = 0;
            EchoSignalManager.Instance.SubscribeToSignal("MissionRefresh", () => refreshes++);
            MissionManifest done = null;
            EchoSignalManager.Instance.SubscribeToSignal<MissionManifest>("MissionComplete", m => done = m);
            Boot();

            List<MissionManifest> active = Hub.MissionManager.GetActiveManifests();
            Assert.DoesNotContain(null, active);
            Assert.Equal(3, Hub.MissionManager.transform.childCount);
            Assert.True(refreshes > 0);

            Trigger("Play Game");
            MissionManifest first = active[0];
            first.CompleteAllConditions();
            Assert.Same(first, done);
            Assert.Equal(MissionManifest.MissionState.Complete, first.CurrentState);
            Assert.Equal(100, Hub.StatsManager.CurrentSessionStats.MissionsExperience);

            Hub.MissionManager.RemoveMission(first);
            Assert.True(Hub.MissionManager.IsMissionComplete(first.MissionId));
            Assert.Equal("", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_0"));
            Assert.Equal(first.MissionId, Info.GetInventoryValueForKey("MissionsCategory", "CompletedMissions"));
            Assert.NotEqual("", Hub.MissionManager.GetRefreshTimeString(0));
        }

        [Fact]
        public void UnlockConditionsFollowMissionsAndOwnedCars()
        {
            Mission<FireShotsCondition>("M1");
            MissionManifest after = Mission<FireShotsCondition>("M2").GetComponent<MissionManifest>();
            Set(after.gameObject.AddComponent<CompleteMissionUnlockCondition>(), "RequiredMissionId", "M1");
            MissionManifest car = Mission<FireShotsCondition>("M3").GetComponent<MissionManifest>();
            Set(car.gameObject.AddComponent<CarUnlockedCondition>(), "carCodeName", "Bolt");
            Boot();

            Assert.False(after.IsMissionUnlocked());
            Assert.False(car.IsMissionUnlocked());
            MissionManifest m1 = Active("M1");
            m1.CurrentState = MissionManifest.MissionState.Trashed;
            Hub.MissionManager.RemoveMission(m1);
            Assert.True(after.IsMissionUnlocked());
            Info.AddInventoryItemToCategory("kPlayerCarsCategory", "Bolt", "Bolt");
            Assert.True(car.IsMissionUnlocked());
        }

        [Fact]
        public void PickupStreakCompletesAndResetsOnAMissedPickup()
        {
            Set(Mission<CollectPickupsConsecutivelyCondition>("M1"), "numPickups", 3);
            Boot();
            AmmoPickupComp ammo = Add<AmmoPickupComp>("Ammo");
            EchoStateMachine.s_currentState = "InGameState";
            EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            EchoSignalManager.Instance.EmitSignal<GameObject>("ObjectRearCleanedUp", ammo.gameObject);
            Assert.Equal("0/3", Active("M1").GetProgressString());
            EchoStateMachine.s_currentState = "TitleState";
            Assert.Equal("2/3", Active("M1").GetProgressString());
            for (int i = 0; i < 3; i++)
                EchoSignalManager.Instance.EmitSignal<AmmoPickupComp>("AmmoPickupCollected", ammo);
            Assert.Equal(MissionManifest.MissionState.Complete, Active("M1").CurrentState);
            Assert.Equal("3/3", Active("M1").GetProgressString());
        }

        [Fact]
        public void VehicleKillsCountByTypeWeaponAndSession()
        {
            DestroyVehicleCondition kills = Mission<DestroyVehicleCondition>("M1");
            Set(kills, "vehiclesToDestroy", (1 << (int)AiChaserSpawnerScript.AiType.Chaser) | (1 << (int)AiChaserSpawnerScript.AiType.Copter));
            Set(kills, "numToDestroy", 5);
            Set(kills, "weaponId", "lobWeapon");
            Boot();
            GameObject chaser = Add<AiNavBrain>("Chaser", b => b.AiCarType = AiChaserSpawnerScript.AiType.Chaser).gameObject;
            GameObject heli = Add<EnemyHeliBrain>("Heli").gameObject;
            GameObject buzzer = Add<AiNavBrain>("Buzzer", b => b.AiCarType = AiChaserSpawnerScript.AiType.Buzzer).gameObject;
            void Kill(GameObject go, string hit) => EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", go, 0, false, hit);

            Kill(chaser, "lobWeapon");
            Trigger("Play Game");
            Kill(chaser, "lobWeapon");
            Kill(heli, "Shockwave");
            Kill(buzzer, "lobWeapon");
            Kill(chaser, "homingWeapon");
            EchoStateMachine.s_currentState = "InGameState";
            Assert.Equal("2/5", Active("M1").GetProgressString());
        }

        [Fact]
        public void ShotsCountAmmoDropsAndProgressSurvivesASaveAndLoad()
        {
            FireShotsCondition shots = Mission<FireShotsCondition>("M1");
            Set(shots, "weaponId", "homingWeapon");
            Set(shots, "numShots", 10);
            Boot();
            foreach (int ammo in new[] { 30, 27, 40, 36 })
                EchoSignalManager.Instance.EmitSignal<string, int>("kWeapAmmoUpdated", "homingWeapon", ammo);
            EchoSignalManager.Instance.EmitSignal<string, int>("kWeapAmmoUpdated", "lobWeapon", 0);
            EchoStateMachine.s_currentState = "InGameState";
            Assert.Equal("7/10", Active("M1").GetProgressString());

            Trigger("Quit");
            MissionManifest copy = Object.Instantiate(Missions[0]);
            copy.Load();
            EchoStateMachine.s_currentState = "TitleState";
            Assert.Equal("7/10", copy.GetProgressString());
            Assert.Equal("False|7|7", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_M1_0"));
        }
    }
}
