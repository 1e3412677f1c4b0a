/*
 * Plays whole runs in the booted game and checks what follows them. The tests cover deaths that
 * lead to the results dialog and from its buttons on to loot, a new run or the title; pickups
 * after a death; targeting of a boss; boss and kill tallies; and the weapons screens' ways back to
 * the title. Run boots the game, shows the HUD, fires the Play Game trigger and completes the game
 * tutorial. RunWith then spawns a prefab ahead of the player, and KillByPlayer or DestroyPlayer
 * applies the damage. Until steps frames until a condition holds, because spawns, states and
 * dialogs arrive some frames later.
 */
using System.Linq;
using System.Reflection;
using Echo;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>What the start's scene, prefabs, clips and graphs hold, as the program runs them: the game-over part and the results graph, the pickups of a run after a death, the
    /// targeting of the cream boss's mounts, the boss markers, the HUD's kill tally, the weapons screen's Back and the new-weapon card, both back to the title.</summary>
    public class StartSceneTests : StartTest
    {
        static UIManager Ui => UIManager.singleton;

        // the targeting mode's bullet time is static
        public override void Dispose()
        {
            // Deactivating before base.Dispose keeps bullet time started by the targeting test
            // from carrying into the next test's fresh boot.
            VelvaLia.Util.Impl.TALDEVANBulletTime.Deactivate();
            base.Dispose();
        }

        static void Press(UIDialogBase dialog, string button)
        {
            dialog.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            // Each press waits thirty frames, so a test that chains presses sees the state that
            // the last click led to.
            EngineHost.Frames(30);
        }

        /// <summary>A run past the tutorial with the HUD up.</summary>
        EchoServiceLocator Run()
        {
            EchoServiceLocator hub = Boot();
            Ui.ShowDialog("GameHud");
            // Play Game is sent as a state trigger through the signal manager instead of the
            // title's Play button. Completing the tutorial afterwards keeps its steps out of the
            // way of the run.
            Trigger("Play Game");
            EngineHost.Frames(2);
            hub.FTUEManager.CompleteGameFTUE();
            return hub;
        }

        /// <summary>A run with an object of the level's map placed ahead of the player.</summary>
        GameObject RunWith(string category, string name)
        {
            EchoServiceLocator hub = Run();
            // The object spawns 40 units further along world z than the player car's position, and
            // two frames let it start up before it is returned.
            GameObject spawned = hub.PrefabFactory.GetSpecific(category, name, hub.PlayerCar.transform.position + new Vector3(0f, 0f, 40f));
            EngineHost.Frames(2);
            return spawned;
        }

        static void KillByPlayer(GameObject car)
        {
            // The 5000 damage names the player car as its source, so the kill is credited to the
            // player in the session stats, which the boss-count and HUD-tally tests read.
            car.GetComponent<HealthComp>().TakeDamage(5000f, car.transform.position, EchoServiceLocator.singleton.PlayerCar.gameObject, "bullet01");
            EngineHost.Frames(2);
        }

        /// <summary>Destroys the player's car, as a hit that takes more than its health does.</summary>
        static void DestroyPlayer()
        {
            HealthComp car = EchoServiceLocator.singleton.PlayerCar.GetComponent<HealthComp>();
            // Twice the current health is more than any positive health, so the car is destroyed
            // whatever its health is.
            car.TakeDamage(car.Health * 2f, car.transform.position, null, "bullet01");
            EngineHost.Frames(2);
        }

        [Fact]
        public void ADestroyedCarEndsTheRunAtTheResultsAndTheirButtonsLeadOn()
        {
            KillByPlayer(RunWith("AI Chasers", "Chaser"));
            EchoServiceLocator hub = EchoServiceLocator.singleton;
            hub.StatsManager.SetIntItem(StatsManager.kExpForLevel, 99);
            ((System.Collections.IDictionary)typeof(Social).GetField("s_scores", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // The score is read before the death, and the results must both show and post exactly
            // this value.
            int score = hub.StatsManager.CurrentSessionStats.Score;
            DestroyPlayer();
            Assert.Equal("PlayerDeathState", EchoStateMachine.s_currentState);
            Assert.True(Until(() => Ui.IsDialogShowing("ResultsDialog2"), 10f));
            ResultsDialog2Controller results = (ResultsDialog2Controller)Ui.GetChildDialog("ResultsDialog2", true);
            // Eight seconds give the results dialog time to fill in its texts and show the OK
            // button before they are read.
            EngineHost.RunFor(8f);
            Assert.Equal("1", results.m_levelText.text);
            // N0 formats with group separators and no decimals, so 12345 shows as 12,345 in a
            // culture that uses commas.
            Assert.Equal(score.ToString("N0"), results.m_scoreTotalText.text);
            ILeaderboard board = Social.CreateLeaderboard();
            board.id = "LEADERBOARD_MAIN_ID";
            board.LoadScores(null);
            Assert.Equal(score, board.scores.Single().value);
            Assert.True(results.m_okButton.activeSelf);

            Press(results, "Loot");
            Assert.False(Ui.IsDialogShowing("ResultsDialog2"));
            Assert.True(Ui.IsDialogShowing("LootCrateDialog"));

            // ShowDialog returns the dialog, so the results are put back up to check Play apart
            // from Loot; Play must start a fresh run with a player car.
            Press(Ui.ShowDialog("ResultsDialog2"), "Play");
            Assert.Equal("InGameState", EchoStateMachine.s_currentState);
            Assert.True(Ui.IsDialogShowing("GameHud"));
            Assert.NotNull(hub.PlayerCar);
            DestroyPlayer();
            Assert.True(Until(() => Ui.IsDialogShowing("ResultsDialog2"), 10f));
            // The second death checks Done, which must return to the title state with both popup
            // menus showing and no HUD.
            Press(Ui.GetChildDialog("ResultsDialog2", true), "Done");
            Assert.Equal("TitleState", EchoStateMachine.s_currentState);
            Assert.False(Ui.IsDialogShowing("ResultsDialog2"));
            Assert.All(new[] { "TitleUI", "PopupMenuLeft", "PopupMenuRight" }, d => Assert.True(Ui.IsDialogShowing(d)));
            Assert.False(Ui.IsDialogShowing("GameHud"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ARunAfterADeathGetsPickups()
        {
            EchoServiceLocator hub = Run();
            DestroyPlayer();
            Assert.True(Until(() => Ui.IsDialogShowing("ResultsDialog2"), 10f));
            Press(Ui.GetChildDialog("ResultsDialog2", true), "Play");
            // Speed 0 stops the new car. The check passes once any ammo, health or TAT pickup
            // exists in the scene within five seconds.
            hub.PlayerCar.Speed = 0f;
            Assert.True(Until(() => Object.FindObjectsOfType<AmmoPickupComp>().Length + Object.FindObjectsOfType<HealthPickupComp>().Length + Object.FindObjectsOfType<TATPickupComp>().Length > 0, 5f));
        }

        static bool Until(System.Func<bool> done, float seconds)
        {
            // Each pass runs one frame and adds FrameTime to t, so the loop stops once done is
            // true or the time is used up; with 10 seconds and a frame time of 0.02, at most 500
            // frames run. The final done() call still counts a condition that became true on the
            // last frame.
            for (float t = 0f; t < seconds && !done(); t += EngineHost.FrameTime)
                EngineHost.Frame();
            return done();
        }

        [Fact]
        public void TheCreamBossWaveIsTargetedFromItsMountsViews()
        {
            EchoServiceLocator hub = Run();
            // God mode keeps the player alive while the boss wave spawns.
            hub.PlayerCar.GetComponent<HealthComp>().GodMode = true;
            hub.AiSpawner.m_SpawnOverride = AiChaserSpawnerScript.AiType.BossCream; // as the debug menu's spawner page does
            Assert.True(Until(() => GameObject.Find("BossCream_AI") != null, 6f));
            // A TAT pickup placed on the car starts the targeting. m_state is read through
            // reflection and compared by its enum name until it reaches INTERACT.
            hub.PrefabFactory.GetSpecific("Weapon Pickups", "TATPickup", hub.PlayerCar.transform.position);
            TATFireManager tat = hub.PlayerCar.GetComponentInChildren<TATFireManager>();
            Assert.True(Until(() => Get<object>(tat, "m_state").ToString() == "INTERACT", 5f));
            Camera tatCamera = Get<Camera>(tat, "m_tatCamera");
            Assert.True(tatCamera.enabled);
            // In INTERACT the targeting camera is on and sits at the boss's weapon launcher's
            // TATViewLoc.
            Assert.Equal(GameObject.Find("BossCream_AI").GetComponentInChildren<WeaponLauncher>().TATViewLoc.position, tatCamera.transform.position);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void BossKillsCountAsBossKills()
        {
            KillByPlayer(RunWith("Bosses", "BossJet"));
            // A boss kill raises BossKilled and leaves AIKilled at 0, so a boss is not counted as
            // an ordinary enemy as well.
            Assert.Equal(1, EchoServiceLocator.singleton.StatsManager.CurrentSessionStats.BossKilled);
            Assert.Equal(0, EchoServiceLocator.singleton.StatsManager.CurrentSessionStats.AIKilled);
        }

        [Fact]
        public void TheHudTallyShowsAndMarksTheEnemiesOfTheRun()
        {
            KillByPlayer(RunWith("AI Chasers", "Chaser"));
            // After one chaser kill, Row5 of the HUD tally is active, and only the second of the
            // two nodes checked is lit.
            EnemyKillParent row = Ui.GetChildDialog("GameHud", true).transform.Find("EnemyKills/Row5").GetComponent<EnemyKillParent>();
            Assert.True(row.gameObject.activeInHierarchy);
            Assert.False(row.m_nodes[0].m_glow.gameObject.activeSelf);
            Assert.True(row.m_nodes[1].m_glow.gameObject.activeSelf);
        }

        [Fact]
        public void TheWeaponsScreensBackLeadsToTheTitle()
        {
            Boot();
            Press(Ui.GetChildDialog("PopupMenuRight", true), "WeaponsButton");
            // Two more frames after the press's thirty let the weapons dialog finish opening
            // before its Back is pressed.
            EngineHost.Frames(2);
            Press(Ui.GetChildDialog("WeaponsDialog", true), "Back");
            Assert.False(Ui.IsDialogShowing("WeaponsDialog"));
            Assert.True(new[] { "TitleUI", "PopupMenuLeft", "PopupMenuRight" }.All(Ui.IsDialogShowing));
        }

        [Fact]
        public void LightningIsANewWeaponAtLevelTwoAndItsCardLeadsToTheTitle()
        {
            EchoServiceLocator hub = Boot();
            // The test sets level 2 and marks the forced weapon-upgrade step as seen before asking
            // for the new-weapon card.
            hub.StatsManager.SetIntItem(StatsManager.kExpLevel, 2);
            hub.GameInfo.AddInventoryItemToCategory("FTUECategory", FTUEManager.kHasSeenForceWeaponUpgradeFTUE, "True");
            Assert.True(hub.FTUEManager.TryShowNewWeaponFTUE());
            UIDialogBase card = Ui.GetChildDialog("FTUENewWeaponDialog", true);
            Assert.Equal("Lightning", card.transform.Find("WeaponName").GetComponent<Text>().text);
            // A second call returns false while the card is up, so the card is not shown twice.
            Assert.False(hub.FTUEManager.TryShowNewWeaponFTUE());
            EngineHost.Frames(2);
            Press(card, "Continue");
            Assert.False(Ui.IsDialogShowing("FTUENewWeaponDialog"));
            Assert.True(new[] { "TitleUI", "PopupMenuLeft", "PopupMenuRight" }.All(Ui.IsDialogShowing));
        }
    }
}
