using System;
using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The menus and dialogs (J18-J29), the HUD bits (J32, J34) and the in-game HUD, each shown by
    /// name through UIManager from a prefab built here.
    /// </summary>
    public class ScreensDialogTests : ScreensTest
    {
        public ScreensDialogTests()
        {
            Sound();
            Manager<EchoLocalizationManager>("m_locMgr");
            EngineHost.Frame();
        }

        static Text[] Texts(Transform parent, int count)
        {
            return Enumerable.Range(0, count).Select(i => Add<Text>("Text" + i, parent)).ToArray();
        }

        // ---- weapons: the stats, the inventory and the level map whose pickup spawner unlocks them

        /// <summary>A weapon unlocked from level 0, with these upgrade costs (level 0 first).</summary>
        SpecialWeaponManifest Weapon(string id, GameObject icon3D, params int[] costs)
        {
            SpecialWeaponManifest weapon = ScriptableObject.CreateInstance<SpecialWeaponManifest>();
            Set(weapon, "m_id", id);
            Set(weapon, "m_name", "loc_WEAPON_NUKE");
            Set(weapon, "m_icon3D", icon3D);
            Set(weapon, "m_unlockLevel", 0);
            Set(weapon, "m_upgradeLevels", costs.Select(c => new WeaponUpgradeLevel { UpgradeCost = c, UpgradeDescription = "loc_UPGRADE_DAMAGE" }).ToList());
            return weapon;
        }

        void Weapons(params WeaponManifest[] weapons)
        {
            Manager<StatsManager>("m_statsManager");
            Manager<InventoryManager>("m_inventoryManager", m => Set(m, "m_weapons", weapons.ToList()));
            PrefabMap map = Manager<PrefabMap>("m_prefabMap", m => m.Categories = new List<Category>());
            WeaponPickupSpawner spawner = Add<WeaponPickupSpawner>("WeaponPickups", map.transform);
            spawner.DropRateItems = new WeaponPickupSpawner.DropRateInfo[0];
            Set(spawner, "m_SpawnPointTrigger", new GameObject("Trigger"));
            spawner.OnDisableWeaponSpawn();
            Info.SetInfoItem("TotalCoins", "500");
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenGameFTUE", "True");
            Manager<FTUEManager>("FTUEManager");
            EngineHost.Frame();
        }

        /// <summary>A 3D weapon icon prefab with its idle and "SelectedEffects" effects.</summary>
        GameObject Icon3D(string name)
        {
            WeaponUIItem item = Add<WeaponUIItem>(name, Holder.transform);
            item.transform.localPosition = new Vector3(0, 5, 10);
            GameObject selected = Node("SelectedEffects", item.transform);
            selected.SetActive(false);
            Set(item, "m_selectedEffects", selected);
            Set(item, "m_defaultEffects", Node("DefaultEffects", item.transform));
            return item.gameObject;
        }

        /// <summary>Slot 0 holds a complete mission, slot 1 one under way, slot 2 none.</summary>
        MissionManager ActiveMissions(bool refreshable = false)
        {
            if (refreshable) Manager<PrefabMap>("m_prefabMap", m => m.Categories = new List<Category>());
            MissionManager missions = Missions(MissionPrefab("m_done"), MissionPrefab("m_busy"), MissionPrefab("m_new"));
            EngineHost.Frame();
            MissionManifest[] prefabs = missions.GetManifestPrefabs();
            missions.AddMission(prefabs[0], 0);
            missions.AddMission(prefabs[1], 1);
            missions.GetActiveManifests()[0].CurrentState = MissionManifest.MissionState.Complete;
            return missions;
        }

        // ---- J18-J21 tutorial dialogs

        [Fact]
        public void FiringAPowerupEndsTheGameTutorial()
        {
            Weapons();
            Sleeping<EndlessFodderSpawner>("m_fodderSpawner").SpawnFodder = false;
            Sleeping<AiChaserSpawnerScript>("m_aiSpawner").m_SpawnAi = false;
            Sleeping<EchoSocialManager>("SocialManager");
            InGameHud();
            BootScene.AddTutorials();
            Info.ClearInventoryCategory("FTUECategory");
            Show<FTUEGameFirePowerupDialog>("FTUEGameFirePowerupDialog");

            EchoSignalManager.Instance.EmitSignal<int>("kAddWeapAmmo", 5);
            Assert.True(Ui.IsDialogShowing("FTUEGameFirePowerupDialog"));
            EchoSignalManager.Instance.EmitSignal<int>("kAddWeapAmmo", -1);
            WeaponPickupSpawner spawner = ((PrefabMap)Hub.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
            Assert.True(Get<bool>(spawner, "m_spawnPickups"));
            spawner.OnDisableWeaponSpawn();

            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenGameFTUE"));
            Assert.True(Hub.FodderSpawner.SpawnFodder);
            Assert.True(Hub.AiSpawner.m_SpawnAi);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("FTUEGameFirePowerupDialog"));
            AssertNoExceptions();
        }

        InGameHudInputHandler InGameHud()
        {
            BootScene.AddPauseAndHud();
            return Show<InGameHudInputHandler>("GameHud");
        }

        [Fact]
        public void TheSpecialTutorialPausesUntilTheSwipeAndFreesThePauseButton()
        {
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenGameFTUE", "True");
            Manager<FTUEManager>("FTUEManager");
            SpecialMeter meter = Sleeping<SpecialMeter>("m_specialMeter");
            Set(meter, "m_slider", Add<Slider>("Meter", meter.transform));
            Set(meter, "m_fill", Add<Image>("Fill", meter.transform));
            Sleeping<CarScript>("m_playerCar").gameObject.AddComponent<PlayerWeaponManager>();
            InGameHudInputHandler hud = InGameHud();
            hud.EnablePauseButton(false);
            Assert.False(Get<Button>(hud, "PauseButton").interactable);
            BootScene.AddTutorials();

            Show<FTUEGameFireSpecialDialog>("FTUEGameFireSpecialDialog");
            Assert.Equal(1f, Hub.SpecialMeter.ChargePercent);
            EngineHost.RunFor(1.3f);
            Assert.Equal(0f, Time.timeScale);

            EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenSpecialFTUE"));
            Assert.True(Get<Button>(hud, "PauseButton").interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void ANewWeaponCardShowsItsNameAndHighlightedIcon()
        {
            BootScene.AddTutorials();
            BootScene.AddMenus();
            int shown = 0;
            EchoSignalManager.Instance.SubscribeToSignal("ShowFTUEDialog", () => shown++);
            Show<PopupMenuLeftController>("PopupMenuLeft");

            FTUENewWeaponDialog card = Show<FTUENewWeaponDialog>("FTUENewWeaponDialog", Weapon("w0", Icon3D("NukeIcon"), 0));

            Assert.Equal("Nuke", Get<Text>(card, "WeaponNameText").text);
            Transform icon = Get<RectTransform>(card, "WeaponIconTargetTransform").GetChild(0);
            Assert.Equal(new Vector3(0, 5, 10), icon.localPosition);
            Assert.True(icon.Find("SelectedEffects").gameObject.activeSelf);
            Assert.Equal(1, shown);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("PopupMenuLeft"));
        }

        [Fact]
        public void TheUpgradeTutorialLeadsThePointerToTheWeaponsButton()
        {
            Weapons(Weapon("w0", Icon3D("Icon"), 0, 100));
            BootScene.AddTutorials();
            BootScene.AddMenus();
            PlainDialogs("TitleUI", "WeaponsDialog");
            Show<ScreensPlainDialog>("TitleUI");

            Assert.True(Hub.FTUEManager.TryShowForceWeaponUpgradeFTUE());
            PopupMenuRightController menu = (PopupMenuRightController)Ui.GetChildDialog("PopupMenuRight", true);
            RectTransform arrow = Get<RectTransform>(Ui.GetChildDialog("FTUEForceFlowPointer", true), "Pointer");
            Assert.Equal(menu.Buttons[0].transform.position + new Vector3(-110, 0), arrow.position);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("TitleUI"));

            Press("Title_RightMenuButton");
            Assert.Equal(menu.Buttons[2].transform.position + new Vector3(-110, 110), arrow.position);
            Assert.Equal(new[] { false, false, true, false }, menu.Buttons.Select(b => b.interactable));

            Press("PopupMenuRight_WeaponsButton", 1);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("FTUEWeaponUpgradeDialog"));
            Assert.True(Ui.IsDialogShowing("WeaponsDialog"));
            AssertNoExceptions();
        }

        // ---- J22, J23 missions screen and pause menu

        [Fact]
        public void TheMissionsScreenClearsACompleteMissionThenGoesToTheResults()
        {
            MissionManager missions = ActiveMissions();
            BootScene.AddMissionsDialog();
            PlainDialogs("ResultsDialog2");
            Info.SetInfoItem("TotalCoins", "20");

            MissionsDialogController d = Show<MissionsDialogController>("MissionsDialog", true);
            Transform cells = Get<Transform>(d, "CellHolder");
            Assert.Equal(3, cells.childCount);
            Assert.Equal("New mission in", Get<Text>(d, "MissionUnlockTimeLabel").text.Substring(0, 14));
            Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "ShowMsg" && "mission".Equals(c.Args[0]));
            EngineHost.RunFor(6f);

            Assert.Equal("", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_0"));
            Assert.True(missions.IsMissionComplete("m_done"));
            Assert.Contains("Go To Results", Triggers);
            Assert.True(Ui.IsDialogShowing("ResultsDialog2"));
            Assert.False(Ui.IsDialogShowing("MissionsDialog"));
            AssertNoExceptions();
        }

        [Fact]
        public void TrashingAMissionRecordsItAndARefreshFillsTheEmptySlot()
        {
            MissionManager missions = ActiveMissions(true);
            BootScene.AddMissionsDialog();
            MissionsDialogController d = Show<MissionsDialogController>("MissionsDialog", false);
            EngineHost.RunFor(6f);
            Assert.False(Get<GameObject>(d, "InputBlocker").activeSelf);
            Transform cells = Get<Transform>(d, "CellHolder");
            Assert.IsType<MissionsDialogW2ECell>(cells.GetChild(0).GetComponent<MissionsDialogCell>());
            Assert.Equal("m_busy", cells.GetChild(1).GetComponent<MissionsDialogCell>().ManifestId);

            cells.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();
            EngineHost.RunFor(3f);
            Assert.True(missions.IsMissionTrashed("m_busy"));
            Assert.Null(missions.GetActiveManifests()[1]);

            d.ExeMission("");
            EngineHost.RunFor(3f);
            Assert.Single(missions.GetActiveManifests(), m => m != null);
            Assert.Equal(2, cells.GetComponentsInChildren<MissionsDialogW2ECell>().Length);
            AssertNoExceptions();
        }

        [Fact]
        public void ThePauseMenuListsMissionsAndQuitsOrRestarts()
        {
            ActiveMissions();
            PauseDialogController pause = Dialog<PauseDialogController>("PauseDialog");
            Set(pause, "MissionsLabels", Texts(pause.transform, 3));
            Set(pause, "MissionsProgression", Texts(pause.transform, 3));
            Set(pause, "MissionCompleteProgressColor", Color.green);
            InGameHud();
            List<string> order = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", () => order.Add("prep"));
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", () => order.Add("start"));

            Press("GameHud_PauseButton");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Pause Game", Triggers.Last());
            pause = (PauseDialogController)Ui.GetChildDialog("PauseDialog", true);
            Text[] progress = Get<Text[]>(pause, "MissionsProgression");
            Assert.Equal(new[] { "0/3", "0/3", "" }, progress.Select(p => p.text));
            Assert.Equal(Color.green, progress[0].color);
            Assert.StartsWith("New mission in", Get<Text[]>(pause, "MissionsLabels")[2].text);

            pause.PauseMenuRestartButtonPressed();
            Assert.Equal(new[] { "Player Restart" }, Triggers.Skip(1));
            Assert.Equal(new[] { "prep", "start" }, order);
            Assert.True(Ui.IsDialogShowing("GameHud"));

            Show<PauseDialogController>("PauseDialog").PauseMenuQuitButtonPressed();
            Assert.Equal("Quit", Triggers.Last());
            AssertNoExceptions();
        }

        // ---- J24-J26 menus and profile

        [Fact]
        public void TheLeftMenuTogglesItsDialogsAgainstTheTitle()
        {
            PlainDialogs("TitleUI", "ProfileDialog", "LeaderboardDialog", "AchievementDialog", "SettingsDialog", "MissionsDialog");
            BootScene.AddMenus();
            Show<ScreensPlainDialog>("TitleUI");

            PopupMenuLeftController menu = Show<PopupMenuLeftController>("PopupMenuLeft");
            Assert.False(menu.transform.Find("LeaderboardButton").gameObject.activeSelf);
            Assert.Equal(1450f, menu.transform.Find("SettingsButton").localPosition.y);

            Press("PopupMenuLeft_ProfileButton", 0);
            EngineHost.Frame();
            Assert.True(Ui.IsDialogShowing("ProfileDialog"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            List<CanvasGroup> groups = Get<List<CanvasGroup>>(menu, "MenuButtons");
            Assert.Equal(new[] { 1f, 0.5f, 0.5f, 0.5f }, groups.Select(g => g.alpha));

            Press("PopupMenuLeft_ProfileButton", 0);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("ProfileDialog"));
            Assert.True(Ui.IsDialogShowing("TitleUI"));
            Assert.All(groups, g => Assert.Equal(1f, g.alpha));
        }

        [Fact]
        public void TheRightMenuShowsBadgesAndOpensTheChosenScreen()
        {
            Weapons(Weapon("w0", null, 0, 100));
            PlainDialogs("TitleUI", "GarageUI", "WeaponsDialog");
            BootScene.AddMenus();
            Show<ScreensPlainDialog>("TitleUI");
            Info.SetInfoItem("HasNewCarNotification", "True");

            PopupMenuRightController menu = Show<PopupMenuRightController>("PopupMenuRight");
            Image[] badges = Get<Image[]>(menu, "NotificationBadges");
            Assert.Equal(new[] { true, true, false }, badges.Select(b => b.gameObject.activeSelf));
            Assert.True(Get<Image>(menu, "MenuNotificationBadge").gameObject.activeSelf);

            Press("PopupMenuRight_WeaponsButton", 1);
            EngineHost.Frame();
            Assert.True(Ui.IsDialogShowing("WeaponsDialog"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            Assert.False(Ui.IsDialogShowing("PopupMenuRight"));

            Show<PopupMenuRightController>("PopupMenuRight");
            Press("PopupMenuRight_GarageButton", 0);
            Assert.True(Ui.IsDialogShowing("GarageUI"));
            Assert.Equal("Enter Garage", Triggers.Last());
        }

        [Fact]
        public void TheProfileCardShowsTheRecordsAndHidesCredits()
        {
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EchoSocialManager social = Sleeping<EchoSocialManager>("SocialManager");
            EngineHost.Frame();
            stats.SetIntItem("kExpLevel", 3);
            stats.SetIntItem("kHighScore", 12345);
            stats.CheckHighValueFloat("kHighDist", 1234.5f);
            BootScene.AddMenus();

            ProfileDialogController card = Show<ProfileDialogController>("ProfileDialog");

            Assert.Equal(new[] { social.GetLocalUserName(), "3", "1,234.50", "12,345" }, card.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.False(card.transform.Find("Button").gameObject.activeSelf);
        }

        // ---- J27, J28 results

        SessionStatsEarnedData Session(StatsManager stats)
        {
            ExperienceTable table = ScriptableObject.CreateInstance<ExperienceTable>();
            Set(table, "m_experienceTable", new List<ExperienceTable.ExperienceItem> { new ExperienceTable.ExperienceItem { amount = 1000 }, new ExperienceTable.ExperienceItem { amount = 1200 }, new ExperienceTable.ExperienceItem { amount = 2000 } });
            Set(stats, "m_experienceTable", table);
            SessionStatsEarnedData session = new SessionStatsEarnedData
            {
                baseExpLevel = 1, baseExpPtsLevel = 800, expPtsFromDestructionEarned = 400, expPtsFromMissionsEarned = 100,
                baseCoins = 100, coinsEarned = 50, distanceTraveled = 300, destructionScore = 200, bonusScore = 10, prevHighScore = 400,
                expPtsNeededForThis = 1500, expPtsNeededForNext = 2000
            };
            Set(stats, "m_lastSessionStats", session);
            return session;
        }

        [Fact]
        public void TheResultsCountUpLevelUpAndPayTheBonus()
        {
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EngineHost.Frame();
            Session(stats);
            BootScene.AddResults();
            PlainDialogs("LootCrateDialog");

            ResultsDialog2Controller d = Show<ResultsDialog2Controller>("ResultsDialog2");
            PlayMakerFSM fsm = d.GetComponent<PlayMakerFSM>();
            Assert.Equal(510, fsm.FsmVariables.GetFsmInt("scoreTotal").Value);
            Assert.Equal(500, fsm.FsmVariables.GetFsmInt("xpTotal").Value);
            Assert.True(fsm.FsmVariables.GetFsmBool("rollover").Value);
            Assert.Equal("BeginResults", fsm.ReceivedEvents.Last());
            Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "ShowMsg" && "2222".Equals(c.Args[0]));

            d.UpdateTotalScore();
            d.SetExperience();
            EngineHost.RunFor(8f);
            Assert.Equal("2", d.m_levelText.text);
            Assert.Equal("510", d.m_scoreTotalText.text);
            Assert.Equal("HIGH SCORE 510", d.m_highScoreText.text);
            Assert.Equal("150", d.m_coinsText.text);
            Assert.True(d.m_okButton.activeSelf);
            Assert.True(d.GetComponent<Animator>().GetBool("WonLoot"));

            d.ResultsLootButtonPressed();
            Assert.Equal("HandleLootBox", fsm.ReceivedEvents.Last());
            d.ResultsLootButtonPressedDoIt();
            Assert.True(Ui.IsDialogShowing("LootCrateDialog"));
            d.ResultsDoneButtonPressedDoIt();
            Assert.Equal("End Game Complete", Triggers.Last());
        }

        [Fact]
        public void ARunLandingExactlyOnTheGoalIsShownAsTheLevelUpItIs()
        {
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EngineHost.Frame();
            Session(stats).expPtsFromMissionsEarned = 0;
            BootScene.AddResults();

            ResultsDialog2Controller d = Show<ResultsDialog2Controller>("ResultsDialog2");
            Assert.True(d.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("rollover").Value);
            d.SetExperience();
            EngineHost.RunFor(6f);
            Assert.Equal("2", d.m_levelText.text);
        }

        [Fact]
        public void TheOlderResultsScreenCountsEachStageToTheRunsValues()
        {
            StatsManager stats = Manager<StatsManager>("m_statsManager");
            EngineHost.Frame();
            SessionStatsEarnedData session = Session(stats);
            ResultsDialogController d = Dialog<ResultsDialogController>("ResultsDialog");
            string[] names = { "m_totalScore", "m_distance", "m_killScore", "m_bonus", "m_level", "m_highScore", "m_nextLevelXP", "m_xpEarned" };
            foreach (string name in names) Set(d, name, Add<Text>(name, d.transform));
            Set(d, "m_levelBar", Add<Slider>("Bar", d.transform));
            foreach (string name in new[] { "m_resultsGameObject", "m_levelUpGameObject", "m_okButtonGameObject" }) Set(d, name, Node(name, d.transform));

            d = Show<ResultsDialogController>("ResultsDialog");
            EngineHost.RunFor(5f);

            Assert.Equal("300", Get<Text>(d, "m_distance").text);
            Assert.Equal("200", Get<Text>(d, "m_killScore").text);
            Assert.Equal("10", Get<Text>(d, "m_bonus").text);
            Assert.True(Get<GameObject>(d, "m_okButtonGameObject").activeSelf);
        }

        // ---- J29 weapons screen

        [Fact]
        public void TheWeaponsScreenUpgradesAWeaponTheCoinsAllow()
        {
            Weapons(Weapon("w0", null, 0, 500, 700, 900));
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", "True");
            BootScene.AddWeaponsDialog();
            PlainDialogs("CoinPurchaseDialog");
            Info.SetInfoItem("TotalCoins", "800");
            List<string> upgraded = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<string>("WeapLevelUpgrade", upgraded.Add);

            WeaponsDialogController d = Show<WeaponsDialogController>("WeaponsDialog");
            Assert.True(Ui.GetComponent<Canvas>().worldCamera.orthographic);
            Assert.Equal(2, d.WeaponSelectScrollRect.content.childCount);
            Assert.Equal("STOCK", d.WeaponStageTitleLabel.text);
            Assert.Equal("500", d.WeaponStageCostLabel.text);
            Assert.Equal("More damage", d.WeaponStageDescriptionLabel.text);

            Press("WeaponsDialog_UpgradeButton");
            Assert.Equal(1, Info.GetWeaponLevel("w0"));
            Assert.Equal(300, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal(new[] { "w0" }, upgraded);
            Assert.Equal("STAGE 1", d.WeaponStageTitleLabel.text);
            Assert.Equal("300", d.TotalCoinLabel.text);

            Press("WeaponsDialog_UpgradeButton");
            Assert.Equal(1, Info.GetWeaponLevel("w0"));
            Assert.True(Ui.IsDialogShowing("CoinPurchaseDialog"));
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("WeaponsDialog"));
            Assert.False(Ui.GetComponent<Canvas>().worldCamera.orthographic);
            AssertNoExceptions();
        }

        [Fact]
        public void TheSelectedWeaponsPreviewShowsEvenAfterWeaponsWithout3DIcons()
        {
            Weapons(Weapon("w0", null, 0, 500), Weapon("w1", Icon3D("Icon1"), 0, 500));
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", "True");
            BootScene.AddWeaponsDialog();

            WeaponsDialogController d = Show<WeaponsDialogController>("WeaponsDialog", 1);

            Transform preview = d.WeaponImage.transform.GetChild(0);
            Assert.True(preview.gameObject.activeSelf);
            Assert.True(preview.Find("SelectedEffects").gameObject.activeSelf);
            Assert.Equal(Color.clear, d.WeaponImage.color);
            AssertNoExceptions();
        }

        [Fact]
        public void TheFirstUpgradeNoticeForcesTheUpgradeAndAReshownScreenClearsTheNewBadge()
        {
            Weapons(Weapon("w0", null, 0, 100), Weapon("w1", null, 0, 100));
            BootScene.AddWeaponsDialog();
            BootScene.UIPrefabs[0].BaseSettings.KeepAliveAfterClosed = true;
            BootScene.AddTutorials();
            Info.SetInfoItem("TotalCoins", "500");
            Ui.ShowDialog("FTUEForceFlowPointer", new FTUEForceFlowPointer.PointerParameters { Target = (RectTransform)Ui.transform });

            WeaponsDialogController d = Show<WeaponsDialogController>("WeaponsDialog");
            Assert.False(d.BackButton.interactable);
            Assert.False(d.WeaponSelectScrollRect.enabled);
            Press("WeaponsDialog_UpgradeButton");
            Assert.True(d.BackButton.interactable);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenForceWeaponUpgradeFTUE"));
            Assert.Equal(1, Info.GetWeaponLevel("w0"));

            Ui.CloseDialog("WeaponsDialog");
            EngineHost.Frame();
            Show<WeaponsDialogController>("WeaponsDialog", 1);
            EngineHost.Frame();
            Transform content = d.WeaponSelectScrollRect.content;
            Assert.Equal(3, content.childCount);
            Assert.False(content.GetChild(1).GetComponent<WeaponSelectCell>().BadgeImage.gameObject.activeSelf);
            AssertNoExceptions();
        }

        // ---- J32, J34 HUD bits

        [Fact]
        public void PointsForADestroyedObjectFlyUpFromItColouredBySizeAndCountWhenFaded()
        {
            InGameHudInputHandler hud = InGameHud();
            List<int> scores = new List<int>();
            EchoSignalManager.Instance.SubscribeToSignal<int>("kUpdateScoreNow", scores.Add);

            EchoSignalManager.Instance.EmitSignal<int, GameObject>("kDestructionScoreChanged", 30, new GameObject("Wreck"));
            HudFlyUpText fly = hud.GetComponentInChildren<HudFlyUpText>();
            Assert.Equal("30", fly.m_text.text);
            Assert.Equal(Color.yellow, fly.m_text.color);
            EngineHost.RunFor(0.4f);
            Assert.Empty(scores);
            EngineHost.RunFor(0.3f);
            Assert.Equal(new[] { 30 }, scores);
            Assert.True(fly == null);

            HudFlyUpText text = Object.Instantiate(Get<HudFlyUpText>(hud, "FlyUpTextPrefab"));
            text.FlyUpText("Combo!");
            Assert.Equal(Color.white, text.m_text.color);
            EngineHost.RunFor(0.7f);
            Assert.True(text == null);
            Assert.Single(scores);
            AssertNoExceptions();
        }

        [Fact]
        public void AWidthBarSpansItsRangeByValue()
        {
            WidthSlider bar = Add<WidthSlider>("Bar", null);
            bar.MinWidth = 20;
            bar.Value = 0.5f;
            EngineHost.Frame();
            Assert.Equal(60f, ((RectTransform)bar.transform).sizeDelta.x);
        }
    }
}
