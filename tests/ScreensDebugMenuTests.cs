using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The debug menu (J8-J17) and the FPS overlay (J33), drawn through the IMGUI stand-in.</summary>
    public class ScreensDebugMenuTests : ScreensTest
    {
        /// <summary>The debug menu prefab as the hub instantiates it, shown and turned to a page.</summary>
        DebugMenu Menu(string page = null)
        {
            GameObject prefab = new GameObject("DebugMenu");
            prefab.transform.SetParent(Holder.transform);
            prefab.AddComponent<DebugMenu>();
            prefab.AddComponent<FPSDisplay>();
            DebugMenu menu = ((GameObject)Object.Instantiate(prefab)).GetComponent<DebugMenu>();
            EngineHost.Frame();
            if (page == null) return menu;
            Press("DebugButton");
            GUI.Press(page);
            EngineHost.Frames(2);
            return menu;
        }

        static void Draw(params string[] presses)
        {
            foreach (string label in presses) GUI.Press(label);
            EngineHost.Frame();
        }

        [Fact]
        public void TheDebugButtonOpensTheMenuWhichTurnsPagesAndCloses()
        {
            Sleeping<RoadBuilder>("m_laneBuilder");
            List<string> signals = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuShow", () => signals.Add("show"));
            EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuClose", () => signals.Add("close"));
            DebugMenu menu = Menu();
            Assert.Equal(new[] { "Table of Contents", "Game Config", "Player", "Fodder Spawner", "Ai Spawner", "Stats", "Weapons", "Blob", "Missions", "Energy" },
                menu.m_menuPages.Select(p => p.Name));

            Press("DebugButton");
            Assert.True(menu.m_visible);
            Assert.Equal(0f, Time.timeScale);
            EngineHost.Frame();
            Assert.Contains("Window: Table of Contents", GUI.Drawn);
            Assert.Contains("Button: Energy", GUI.Drawn);

            Draw("Energy");
            Assert.Equal(9, menu.m_currPage);
            Draw(">>>");
            Assert.Equal(0, menu.m_currPage);
            Draw("<<<");
            Draw("<<<");
            Assert.Equal(8, menu.m_currPage);

            EchoSignalManager.Instance.EmitSignal("StartGame");
            Assert.Equal(0, menu.m_currPage);
            Assert.Equal(10, menu.m_menuPages.Count);

            Draw("Game Config");
            Draw("Close");
            Assert.False(menu.m_visible);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(new[] { "show", "close" }, signals);
            AssertNoExceptions();
        }

        [Fact]
        public void GameConfigSetsTheOverlayTheEnvironmentAndTheNightDayOverride()
        {
            RoadBuilder road = Sleeping<RoadBuilder>("m_laneBuilder");
            DebugMenu menu = Menu("Game Config");
            FPSDisplay fps = menu.GetComponent<FPSDisplay>();
            Assert.False(fps.enabled);

            Draw("Display FPS", "MaxDeltaTime = 1/60 for debug");
            Assert.True(fps.enabled);
            Assert.Equal(1f / 60f, Time.maximumDeltaTime);
            Assert.Contains("Toggle: [ ] Draw Environment", GUI.Drawn);

            Draw(">>");
            Assert.True(Info.NightLevelOverride);
            Draw(">>");
            Assert.True(Info.DayLevelOverride);
            Assert.False(Info.NightLevelOverride);
            Draw(">>");
            Assert.False(Info.DayLevelOverride);
            Assert.False(Info.NightLevelOverride);
            Draw("<<");
            Draw("<<");
            Assert.True(Info.NightLevelOverride);
            Draw("<<");
            Assert.False(Info.NightLevelOverride);
            Assert.False(Info.DayLevelOverride);
            Assert.Contains("Label:      None", GUI.Drawn);
            Assert.False(road.gameObject.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void ThePlayerPageTogglesTheCarsCheatsAndShowsItsLevel()
        {
            Sleeping<RoadBuilder>("m_laneBuilder");
            Manager<PrefabMap>("m_prefabMap", m => m.Categories = new List<Category>());
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EngineHost.Frame();
            stats.SetIntItem("kExpLevel", 4);
            CarScript car = Sleeping<CarScript>("m_playerCar");
            HealthComp health = car.gameObject.AddComponent<HealthComp>();
            Menu("Player");

            Draw("God Mode", "Infinite Weapons");
            Assert.True(health.GodMode);
            Assert.True(car.InfiniteWeapons);
            Assert.False(car.KillerWeapons);
            Assert.Contains("Label: Current XP Level: 4", GUI.Drawn);
            AssertNoExceptions();
        }

        [Fact]
        public void TheFodderPageSetsTheSpawner()
        {
            EndlessFodderSpawner fodder = Sleeping<EndlessFodderSpawner>("m_fodderSpawner");
            Menu("Fodder Spawner");

            GUI.Type("Spawn Spread", "30");
            GUI.Type("Spawn Range", "500");
            Draw("Spawn Fodder");
            Assert.Equal(30f, fodder.FodderSpread);
            Assert.Equal(500f, fodder.SpawnRange);
            Assert.False(fodder.SpawnFodder);
        }

        [Fact]
        public void TheAiPageStepsTheSpawnOverridePastTheLastTypeToNone()
        {
            AiChaserSpawnerScript ai = Sleeping<AiChaserSpawnerScript>("m_aiSpawner");
            Menu("Ai Spawner");

            Draw("Spawn AI", ">>");
            Assert.False(ai.gameObject.activeSelf);
            Assert.Equal(AiChaserSpawnerScript.AiType.MaxTypes, ai.m_SpawnOverride);
            Draw("<<");
            Assert.Equal(AiChaserSpawnerScript.AiType.BossJet, ai.m_SpawnOverride);
            Draw("<<");
            Assert.Equal(AiChaserSpawnerScript.AiType.Random2, ai.m_SpawnOverride);
            AssertNoExceptions();
        }

        [Fact]
        public void TheStatsPageRewritesTheSaveAndReloadsIt()
        {
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EngineHost.Frame();
            DebugMenuStatsPage.SaveStatsToFile(new Dictionary<string, string> { { "kHighScore", "5" }, { "kExpLevel", "2" } });
            Menu("Stats");

            GUI.Type("kHighScore", "999");
            Draw();
            Assert.Equal("999", DebugMenuStatsPage.GetSavedStatsFromFile()["kHighScore"]);
            Assert.Equal(999, stats.GetIntItem("kHighScore"));
            Assert.Equal(2, stats.GetIntItem("kExpLevel"));
        }

        [Fact]
        public void TheWeaponsBlobAndEnergyPagesEditTheSave()
        {
            WeaponManifest weapon = ScriptableObject.CreateInstance<WeaponManifest>();
            Set(weapon, "m_id", "w0");
            Set(weapon, "m_name", "loc_w0");
            Manager<InventoryManager>("m_inventoryManager", m => Set(m, "m_weapons", new List<WeaponManifest> { weapon }));
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenGameFTUE", "True");
            Manager<FTUEManager>("FTUEManager");
            DebugMenu menu = Menu("Weapons");

            Assert.Contains("Label: Weapon: loc_w0", GUI.Drawn);
            GUI.Type("Current Level ", "2");
            Draw();
            Assert.Equal(2, Info.GetWeaponLevel("w0"));

            menu.SetSheet(7);
            Draw("Reset FTUE");
            Assert.Equal(-1, Info.GetInventoryCategoryCount("FTUECategory"));

            menu.SetSheet(9);
            GUI.Type("Energy", "3");
            Draw();
            Assert.Equal(3, Info.GetNumLives());
            Draw("Refill");
            Assert.Equal(GameInfo.MAX_LIVES, Info.GetNumLives());
            AssertNoExceptions();
        }

        [Fact]
        public void TheMissionsPageFillsAnEmptySlotAndCompletesAMission()
        {
            MissionManager missions = Missions(MissionPrefab("m_shoot"));
            Menu("Missions");
            Assert.Contains("Label: 0: W2E", GUI.Drawn);

            Draw("m_shoot");
            Assert.Equal("m_shoot", missions.GetActiveManifests()[0].MissionId);
            EngineHost.Frame();
            Assert.Contains("Label: 0: m_shoot", GUI.Drawn);

            Draw("Complete");
            Assert.Equal(MissionManifest.MissionState.Complete, missions.GetActiveManifests()[0].CurrentState);
            EngineHost.Frame();
            Assert.Contains("Label:  - Complete", GUI.Drawn);
            AssertNoExceptions();
        }

        [Fact]
        public void TheFpsOverlayAveragesThirtyFrames()
        {
            Manager<EchoPerformanceManager>("m_performanceManager");
            FPSDisplay fps = new GameObject("Fps").AddComponent<FPSDisplay>();
            EngineHost.Frames(31);
            Assert.StartsWith("Label: 16.7 ms (60 fps)", GUI.Drawn.Single(d => d.Contains("ms (")));
        }
    }
}
