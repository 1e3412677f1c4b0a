/*
 * Drives the game engine frame by frame to check gameplay during a run: lane changes, the
 * first-run tutorial, ammo after a restart, achievement progress, the HUD's fly-up score, the nuke
 * and armour. Each test boots through StartTest and gets back the service hub. It then acts by
 * triggering events, emitting signals, pressing keys or calling components directly. Finally it
 * asserts on positions, components or values that Social.LoadAchievements hands back.
 */
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs driven from the start's run: the player's lanes, the first run's tutorial, a restart's ammo, the end-of-run
    /// achievements, the HUD's fly-up score, the nuke and armour.
    /// </summary>
    public class RunTests : StartTest
    {
        /// <summary>
        /// Holds the key for two frames, then releases it and waits. The default of 60 frames lets
        /// a lane change finish, while a short wait lets the next tap land mid-move.
        /// </summary>
        static void Tap(KeyCode key, int wait = 60)
        {
            Input.SetKey(key, true);
            EngineHost.Frames(2);
            Input.SetKey(key, false);
            EngineHost.Frames(wait);
        }

        [Fact]
        public void ArrowKeysMoveThePlayerOneLaneAndBack()
        {
            EchoServiceLocator hub = Boot();
            Trigger("Play Game");
            Tap(KeyCode.LeftArrow);
            // One lane is ten feet, converted to metres, so a left tap from the centre should end
            // near -10 ft in metres and a right tap should bring it back to 0.
            Assert.Equal(-10f * MathHelper.FeetToMeters, hub.PlayerCar.transform.position.x, 2);
            Tap(KeyCode.RightArrow);
            Assert.Equal(0f, hub.PlayerCar.transform.position.x, 2);
        }

        [Fact]
        public void ALeftTapUndoneByARightTapEndsInALane()
        {
            EchoServiceLocator hub = Boot();
            Trigger("Play Game");
            // Waiting only 5 frames means the right tap arrives while the left move is still under
            // way. The test expects the car to end one lane right of the start, at +10 ft, with no
            // exceptions.
            Tap(KeyCode.LeftArrow, 5);
            Tap(KeyCode.RightArrow, 120);
            Assert.Empty(EngineHost.Exceptions);
            Assert.Equal(10f * MathHelper.FeetToMeters, hub.PlayerCar.transform.position.x, 2);
        }

        [Fact]
        public void TheFirstRunHoldsTrafficAndEnemiesBackForTheTutorial()
        {
            EchoServiceLocator hub = Boot();
            // Presses the title screen's Play button rather than triggering "Play Game", so the
            // run goes through the button's own handler.
            UIManager.singleton.GetChildDialog("TitleUI", true).transform.Find("Play").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineHost.RunFor(5f);
            Assert.True(UIManager.singleton.IsDialogShowing("FTUEGameDragDialog"));
            Assert.Empty(hub.FodderSpawner.FodderCars);
            Assert.Empty(hub.AiSpawner.AiCars);
        }

        [Fact]
        public void ARestartCountsNoShotsForTheNewCarsAmmo()
        {
            Boot();
            Trigger("Play Game");
            // Emits an ammo-type change carrying 18 before the restart, so the check shows whether
            // anything from the old car leaks into the new car's shot count.
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "homingWeapon", "homingWeapon", 18);
            UIManager.singleton.ShowDialog("PauseDialog").GetComponent<PauseDialogController>().PauseMenuRestartButtonPressed();
            EngineHost.Frames(2);
            // A fresh shot condition should read 0 of 30.
            Assert.Equal("0/30", Object.FindObjectOfType<FireShotsCondition>().GetProgressString());
        }

        [Fact]
        public void EachRunReportsTheLifetimeTotalNotAnIncrement()
        {
            EchoServiceLocator hub = Boot();
            hub.StatsManager.SetIntItem("TotalEnemyKills", 2500);
            // Two full runs each reach the results screen. The expected 25 percent must still
            // match the stored 2500 after both runs, so the total is not summed once per run.
            for (int run = 0; run < 2; run++)
            {
                Trigger("Play Game");
                Trigger("Go To Results");
                EngineHost.RunFor(3f);
            }
            IAchievement[] all = null;
            Social.LoadAchievements(a => all = a);
            Assert.Equal(25, all.First(a => a.id == "ACHIEVEMENT_ENEMY_KILLS_3_ID").percentCompleted);
        }

        [Fact]
        public void ScoreFliesUpFromWhereTheObjectIsOnScreen()
        {
            Boot();
            UIDialogBase hud = UIManager.singleton.ShowDialog("GameHud");
            GameObject destroyed = new GameObject("Destroyed");
            // Places the object 10 units in front of the UI camera.
            destroyed.transform.position = UIManager.UICamera.transform.position + Vector3.forward * 10f;
            EchoSignalManager.Instance.EmitSignal<int, GameObject>("kDestructionScoreChanged", 20, destroyed);
            Assert.Equal(new Vector3(0f, 0f, 15f), hud.GetComponentInChildren<HudFlyUpText>().transform.localPosition);
        }

        [Fact]
        public void TheNukeHitsEveryCarPastARamp()
        {
            EchoServiceLocator hub = Boot();
            Trigger("Play Game");
            // Puts a ramp and a sedan at the same point, 100 units ahead, into the fodder list
            // that the nuke works on.
            foreach (string[] fodder in new[] { new[] { "Special Fodder", "Ramp" }, new[] { "Fodder Cars", "Sedan" } })
                hub.FodderSpawner.FodderCars.Add(hub.PrefabFactory.GetSpecific(fodder[0], fodder[1], new Vector3(0f, 0f, 100f)).GetComponent<CarScript>());
            HealthComp sedan = hub.FodderSpawner.FodderCars.Last().GetComponent<HealthComp>();
            // Reads the private special prefab through reflection. It is instantiated and
            // destroyed straight away, so its effect runs without firing a weapon.
            Object.Destroy(Object.Instantiate(Get<GameObject>(hub.PlayerCar.GetComponent<PlayerWeaponManager>(), "m_specialPrefab")));
            EngineHost.Frames(2);
            Assert.Empty(EngineHost.Exceptions);
            // A destroyed sedan compares equal to null through Unity's overloaded equality, so
            // either outcome counts as a hit.
            Assert.True(sedan == null || sedan.Health <= 0f);
        }

        [Fact]
        public void ArmourPastSevenStillLetsHalfTheDamageThrough()
        {
            EchoServiceLocator hub = Boot();
            GameObject chaser = hub.PrefabFactory.GetSpecific("AI Chasers", "Chaser", new Vector3(0f, 0f, 50f));
            // One frame lets the new chaser's components start before its armour is set and the
            // damage is applied.
            EngineHost.Frame();
            chaser.GetComponent<CarScript>().SetArmorLevel(14);
            chaser.GetComponent<HealthComp>().TakeDamage(10f, chaser.transform.position, null, "Test");
            Assert.Equal(35f, chaser.GetComponent<HealthComp>().Health);
        }
    }
}
