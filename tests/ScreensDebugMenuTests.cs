/*
 * Drives the hub's debug menu as a player would. Open sends the debug button's press signal and
 * picks a page from the table of contents. Draw presses IMGUI labels with GUI.Press and runs one
 * EngineHost frame, so the menu draws and reacts. Each test then checks what the page changed: the
 * booted start's services, the time scale, or the labels collected in GUI.Drawn. xUnit builds a
 * new instance for each test, so every test starts from its own Boot and its own menu.
 */
using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The hub's debug menu and its FPS overlay in the booted start, drawn through the IMGUI stand-in.</summary>
    public class ScreensDebugMenuTests : StartTest
    {
        /// <summary>
        /// The booted start's service hub, used to reach the game info, spawners, player car and
        /// stats that the pages edit.
        /// </summary>
        readonly EchoServiceLocator m_hub;
        /// <summary>
        /// The DebugMenu found in the booted scene; the tests read its page list, page index and
        /// visibility directly.
        /// </summary>
        readonly DebugMenu m_menu;

        public ScreensDebugMenuTests()
        {
            // Boot has to run before the lookup so that the menu exists in the scene.
            m_hub = Boot();
            m_menu = Object.FindObjectOfType<DebugMenu>();
        }

        /// <summary>The debug button pressed, then the page's button in the table of contents.</summary>
        void Open(string page)
        {
            // The debug button reaches the menu as a UIButtonPressed signal carrying the button's
            // name, sent through TaldevanSignalManager rather than EchoSignalManager.
            VelvaLia.TaldevanSignalManager.Instance.EmitSignal<string, object>("UIButtonPressed", "DebugButton", null);
            // One frame lets the menu show its table of contents before the page's button is
            // pressed.
            EngineHost.Frame();
            Draw(page);
            // A further frame draws the chosen page, so the tests can find its labels in GUI.Drawn
            // and press its controls.
            EngineHost.Frame();
        }

        static void Draw(params string[] presses)
        {
            // Every label is pressed before the single frame, so several toggles change in the
            // same draw. With no labels the call only runs a frame, which the tests use to let
            // typed field values be applied.
            foreach (string label in presses) GUI.Press(label);
            EngineHost.Frame();
        }

        [Fact]
        public void TheDebugButtonOpensTheMenuWhichTurnsPagesAndCloses()
        {
            List<string> signals = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuShow", () => signals.Add("show"));
            EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuClose", () => signals.Add("close"));
            // The page indices follow this order: Table of Contents is 0 and Energy is 9. The
            // SetSheet calls further down rely on it.
            Assert.Equal(new[] { "Table of Contents", "Game Config", "Player", "Fodder Spawner", "Ai Spawner", "Stats", "Weapons", "Blob", "Missions", "Energy" },
                m_menu.m_menuPages.Select(p => p.Name));

            // Opening a page shows the menu and freezes play with a time scale of 0.
            Open("Energy");
            Assert.True(m_menu.m_visible);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(9, m_menu.m_currPage);
            // Page turning wraps around. >>> from the last page, 9, goes to 0, and <<< twice goes
            // from 0 to 9 and then to 8.
            Draw(">>>");
            Assert.Equal(0, m_menu.m_currPage);
            Draw("<<<");
            Draw("<<<");
            Assert.Equal(8, m_menu.m_currPage);

            // StartGame sends the menu back to page 0 and must not add its pages a second time, so
            // the count stays at 10.
            EchoSignalManager.Instance.EmitSignal("StartGame");
            Assert.Equal(0, m_menu.m_currPage);
            Assert.Equal(10, m_menu.m_menuPages.Count);

            Draw("Game Config");
            // Closing hides the menu and restores a time scale of 1. Show and close are each
            // signalled exactly once over the whole test.
            Draw("Close");
            Assert.False(m_menu.m_visible);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(new[] { "show", "close" }, signals);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void GameConfigSetsTheOverlayTheEnvironmentAndTheNightDayOverride()
        {
            GameInfo info = m_hub.GameInfo;
            Open("Game Config");
            FPSDisplay fps = m_menu.GetComponent<FPSDisplay>();
            Assert.False(fps.enabled);
            Assert.True(m_hub.LaneBuilder.gameObject.activeSelf);

            // Three toggles are pressed in one frame. The FPS overlay comes on, the maximum delta
            // time is capped at 1/60, and the lane builder's object is switched off.
            Draw("Display FPS", "MaxDeltaTime = 1/60 for debug", "Draw Environment");
            Assert.True(fps.enabled);
            Assert.Equal(1f / 60f, Time.maximumDeltaTime);
            Assert.False(m_hub.LaneBuilder.gameObject.activeSelf);

            // The night/day override is a three-state cycle of None, Night and Day, with at most
            // one flag set. >> runs None, Night, Day and back to None. << runs the other way,
            // None, Day, Night, None, and ends on the None label.
            Draw(">>");
            Assert.True(info.NightLevelOverride);
            Draw(">>");
            Assert.True(info.DayLevelOverride);
            Assert.False(info.NightLevelOverride);
            Draw(">>");
            Assert.False(info.DayLevelOverride);
            Draw("<<");
            Assert.True(info.DayLevelOverride);
            Draw("<<");
            Draw("<<");
            Assert.False(info.NightLevelOverride);
            Assert.False(info.DayLevelOverride);
            Assert.Contains("Label:      None", GUI.Drawn);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ThePlayerPageTogglesTheCarsCheatsAndShowsItsLevel()
        {
            // The level is stored before the page opens, so the page's label shows 4.
            m_hub.StatsManager.SetIntItem("kExpLevel", 4);
            Open("Player");

            // Pressing two toggles leaves the third one, KillerWeapons, off.
            Draw("God Mode", "Infinite Weapons");
            Assert.True(m_hub.PlayerCar.GetComponent<HealthComp>().GodMode);
            Assert.True(m_hub.PlayerCar.InfiniteWeapons);
            Assert.False(m_hub.PlayerCar.KillerWeapons);
            Assert.Contains("Label: Current XP Level: 4", GUI.Drawn);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheFodderPageSetsTheSpawner()
        {
            Open("Fodder Spawner");

            // Typed values are not applied until a frame draws, so SpawnFodder is still off here.
            // The next Draw applies both fields and the toggle together.
            GUI.Type("Spawn Spread", "30");
            GUI.Type("Spawn Range", "500");
            Assert.False(m_hub.FodderSpawner.SpawnFodder);
            Draw("Spawn Fodder");
            Assert.Equal(30f, m_hub.FodderSpawner.FodderSpread);
            Assert.Equal(500f, m_hub.FodderSpawner.SpawnRange);
            Assert.True(m_hub.FodderSpawner.SpawnFodder);
        }

        [Fact]
        public void TheAiPageStepsTheSpawnOverridePastTheLastTypeToNone()
        {
            AiChaserSpawnerScript ai = m_hub.AiSpawner;
            Open("Ai Spawner");

            // Spawn AI switches the spawner's object off. One >> lands on MaxTypes, which the page
            // treats as no override. Stepping back walks down through BossJet and then Random2.
            Draw("Spawn AI", ">>");
            Assert.False(ai.gameObject.activeSelf);
            Assert.Equal(AiChaserSpawnerScript.AiType.MaxTypes, ai.m_SpawnOverride);
            Draw("<<");
            Assert.Equal(AiChaserSpawnerScript.AiType.BossJet, ai.m_SpawnOverride);
            Draw("<<");
            Assert.Equal(AiChaserSpawnerScript.AiType.Random2, ai.m_SpawnOverride);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheStatsPageRewritesTheSaveAndReloadsIt()
        {
            // The stats file is written first and StartGame reloads it. That is why kExpLevel
            // reads 2 from the file next to the edited score.
            DebugMenuStatsPage.SaveStatsToFile(new Dictionary<string, string> { { "kHighScore", "5" }, { "kExpLevel", "2" } });
            EchoSignalManager.Instance.EmitSignal("StartGame");
            Open("Stats");

            GUI.Type("kHighScore", "999");
            // This frame applies the typed 999 to both the saved file and the live StatsManager.
            Draw();
            Assert.Equal("999", DebugMenuStatsPage.GetSavedStatsFromFile()["kHighScore"]);
            Assert.Equal(999, m_hub.StatsManager.GetIntItem("kHighScore"));
            Assert.Equal(2, m_hub.StatsManager.GetIntItem("kExpLevel"));
        }

        [Fact]
        public void TheWeaponsBlobAndEnergyPagesEditTheSave()
        {
            GameInfo info = m_hub.GameInfo;
            Open("Weapons");

            Assert.Contains("Label: Weapon: loc_WEAPON_HOMING", GUI.Drawn);
            // The field is matched by its label as written, trailing space included.
            GUI.Type("Current Level ", "2");
            Draw();
            Assert.Equal(2, info.GetWeaponLevel("homingWeapon"));

            // Sheet 7 is Blob and sheet 9 is Energy, in the page order checked by the first test.
            // After Reset FTUE the test expects a count of -1 for the tutorial category.
            m_menu.SetSheet(7);
            Draw("Reset FTUE");
            Assert.Equal(-1, info.GetInventoryCategoryCount("FTUECategory"));

            m_menu.SetSheet(9);
            GUI.Type("Energy", "3");
            Draw();
            Assert.Equal(3, info.GetNumLives());
            // Refill sets the lives to GameInfo.MAX_LIVES, whatever value was typed before.
            Draw("Refill");
            Assert.Equal(GameInfo.MAX_LIVES, info.GetNumLives());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheMissionsPageCompletesAMissionAndFillsAnEmptySlot()
        {
            MissionManager missions = m_hub.MissionManager;
            Open("Missions");
            Assert.Contains("Label: 0: M_Destroy", GUI.Drawn);

            // Complete marks slot 0 at once. The extra frame redraws the slot's label as complete.
            Draw("Complete");
            Assert.Equal(MissionManifest.MissionState.Complete, missions.GetActiveManifests()[0].CurrentState);
            EngineHost.Frame();
            Assert.Contains("Label:  - Complete", GUI.Drawn);

            // Removing the mission empties slot 0, which the page draws as W2E with mission ids
            // offered as buttons. Pressing M_Bolt fills the slot with that mission.
            missions.RemoveMission(missions.GetActiveManifests()[0]);
            EngineHost.Frame();
            Assert.Contains("Label: 0: W2E", GUI.Drawn);
            Draw("M_Bolt");
            Assert.Equal("M_Bolt", missions.GetActiveManifests()[0].MissionId);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheFpsOverlayAveragesThirtyFrames()
        {
            m_menu.GetComponent<FPSDisplay>().enabled = true;
            // The time scale alternates between 1 and 2 over exactly 30 frames, so the average
            // covers fifteen frames of each. Only one ms label may be drawn, and it must read 25.0
            // ms with its reciprocal, 1000 / 25 = 40 fps.
            for (int i = 0; i < 30; i++)
            {
                Time.timeScale = 1 + i % 2;
                EngineHost.Frame();
            }
            Assert.StartsWith("Label: 25.0 ms (40 fps)", GUI.Drawn.Single(d => d.Contains("ms (")));
        }
    }
}
