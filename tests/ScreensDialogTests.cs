/*
 * Walks the start's menus, tutorial dialogs and a HUD bar through the same entry points a player
 * uses. Press finds a button inside a showing dialog, invokes its click and runs one EngineHost
 * frame. Other steps emit signals or call UIManager directly. The constructor boots a fresh start
 * for each test and records every SetStateTrigger value in m_triggers, so tests can check which
 * state-machine triggers a screen sent and in what order. Dialogs that close usually disappear a
 * frame later, so tests run a frame before asserting one has gone. Timed effects are advanced with
 * EngineHost.RunFor.
 */
using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start's menus and dialogs and the width bar, in the booted start, opened by the buttons
    /// and signals that name them.
    /// </summary>
    public class ScreensDialogTests : StartTest
    {
        /// <summary>
        /// Every SetStateTrigger value in the order it was sent, appended by the subscription made
        /// in the constructor.
        /// </summary>
        readonly List<string> m_triggers = new List<string>();
        readonly EchoServiceLocator m_hub;

        public ScreensDialogTests()
        {
            m_hub = Boot();
            // The subscription is made after Boot, so only triggers sent after booting are
            // recorded.
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", m_triggers.Add);
        }

        static UIManager Ui => UIManager.singleton;

        GameInfo Info => m_hub.GameInfo;

        static Transform Showing(string dialog)
        {
            return Ui.GetChildDialog(dialog, true).transform;
        }

        /// <summary>Presses a button of a showing dialog (a signal button sends its signal from its click).</summary>
        static void Press(string dialog, string button)
        {
            // Transform.Find with a plain name searches direct children only, so the button must
            // sit directly under the dialog's root.
            Showing(dialog).Find(button).GetComponent<Button>().onClick.Invoke();
            // The frame lets whatever the click opened or closed settle before the caller asserts.
            EngineHost.Frame();
        }

        void Play()
        {
            Press("TitleUI", "Play");
            // The game tutorial is completed straight after Play, so the tutorial steps tested on
            // their own below do not appear in other game tests.
            m_hub.FTUEManager.CompleteGameFTUE();
            EngineHost.Frame();
        }

        // ---- tutorial dialogs

        [Fact]
        public void FiringAPowerupEndsTheGameTutorial()
        {
            // Play is pressed without completing the tutorial, followed by a move input, so that
            // the fire-powerup step is reached.
            Press("TitleUI", "Play");
            EchoInputSignalManager.Instance.EmitSignal<float>("MoveRight", 1f);
            EngineHost.Frame();

            // Gaining ammo shows the fire-powerup dialog and holds back AI spawning. A negative
            // ammo change resumes spawning and records HasSeenGameFTUE as "True" at once, while
            // the dialog goes only after the next frame.
            EchoSignalManager.Instance.EmitSignal<int>("kAddWeapAmmo", 5);
            Assert.True(Ui.IsDialogShowing("FTUEGameFirePowerupDialog"));
            Assert.False(m_hub.AiSpawner.m_SpawnAi);
            EchoSignalManager.Instance.EmitSignal<int>("kAddWeapAmmo", -1);
            Assert.True(m_hub.AiSpawner.m_SpawnAi);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenGameFTUE"));
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("FTUEGameFirePowerupDialog"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheSpecialTutorialPausesUntilTheSwipeAndFreesThePauseButton()
        {
            Play();
            InGameHudInputHandler hud = (InGameHudInputHandler)Ui.GetChildDialog("GameHud", true);
            // The pause button is disabled first so the test can see the tutorial enable it again.
            hud.EnablePauseButton(false);

            // Showing the special tutorial fills the special meter to 1. After 1.3 seconds the
            // game is paused with a time scale of 0 until the swipe.
            Ui.ShowDialog("FTUEGameFireSpecialDialog");
            Assert.Equal(1f, m_hub.SpecialMeter.ChargePercent);
            EngineHost.RunFor(1.3f);
            Assert.Equal(0f, Time.timeScale);

            // The upward swipe resumes play at a time scale of 1, records HasSeenSpecialFTUE and
            // makes the HUD's Pause button interactable again.
            EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenSpecialFTUE"));
            Assert.True(Showing("GameHud").Find("Pause").GetComponent<Button>().interactable);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ANewWeaponCardShowsItsNameAndHighlightedIcon()
        {
            int shown = 0;
            // Counts ShowFTUEDialog signals; showing the card must send exactly one.
            EchoSignalManager.Instance.SubscribeToSignal("ShowFTUEDialog", () => shown++);

            // The manifest with Id "special" is passed as the dialog's data. The card shows its
            // name, Nuke, and switches on its icon's SelectedEffects child.
            Transform card = Ui.ShowDialog("FTUENewWeaponDialog", BootScene.WeaponManifests.Find(w => w.Id == "special")).transform;

            Assert.Equal("Nuke", card.Find("WeaponName").GetComponent<Text>().text);
            Assert.True(card.Find("WeaponIcon").GetChild(0).Find("SelectedEffects").gameObject.activeSelf);
            Assert.Equal(1, shown);
            EngineHost.Frame();
            // The left popup menu is gone one frame after the card appears.
            Assert.False(Ui.IsDialogShowing("PopupMenuLeft"));
        }

        [Fact]
        public void TheUpgradeTutorialLeadsThroughTheWeaponsButtonToAForcedUpgrade()
        {
            // The test gives 500 coins before asking the tutorial manager to start the
            // forced-upgrade tutorial, and expects it to start.
            Info.SetInfoItem("TotalCoins", "500");
            Assert.True(m_hub.FTUEManager.TryShowForceWeaponUpgradeFTUE());
            Button[] buttons = ((PopupMenuRightController)Ui.GetChildDialog("PopupMenuRight", true)).Buttons;
            Transform arrow = Showing("FTUEForceFlowPointer").Find("Arrow");
            // The pointer arrow sits 110 units left of the first right-menu button. The title
            // screen closes a frame later.
            Assert.Equal(buttons[0].transform.position + new Vector3(-110, 0), arrow.position);
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("TitleUI"));

            // Clicking the first button moves the arrow to 110 units left of and 110 above the
            // third button. Only that third button stays interactable, as the false, false, true,
            // false pattern shows.
            buttons[0].onClick.Invoke();
            Assert.Equal(buttons[2].transform.position + new Vector3(-110, 110), arrow.position);
            Assert.Equal(new[] { false, false, true, false }, buttons.Select(b => b.interactable));

            // The third button opens the weapons screen rather than the upgrade tutorial dialog.
            // Back and the weapon scroll list stay locked until Upgrade is pressed.
            buttons[2].onClick.Invoke();
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("FTUEWeaponUpgradeDialog"));
            WeaponsDialogController d = (WeaponsDialogController)Ui.GetChildDialog("WeaponsDialog", true);
            Assert.False(d.BackButton.interactable);
            Assert.False(d.WeaponSelectScrollRect.enabled);
            // The forced upgrade raises homingWeapon to level 1, unlocks Back and records
            // HasSeenForceWeaponUpgradeFTUE.
            Press("WeaponsDialog", "Upgrade");
            Assert.True(d.BackButton.interactable);
            Assert.Equal("True", Info.GetInventoryValueForKey("FTUECategory", "HasSeenForceWeaponUpgradeFTUE"));
            Assert.Equal(1, Info.GetWeaponLevel("homingWeapon"));

            Ui.CloseDialog("WeaponsDialog");
            EngineHost.Frame();
            // Reopened at index 1 after the upgrade, that weapon's cell shows no badge.
            Transform content = ((WeaponsDialogController)Ui.ShowDialog("WeaponsDialog", 1)).WeaponSelectScrollRect.content;
            EngineHost.Frame();
            Assert.False(content.GetChild(1).GetComponent<WeaponSelectCell>().BadgeImage.gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        // ---- missions screen and pause menu

        [Fact]
        public void TheMissionsScreenClearsACompleteMissionThenGoesToTheResults()
        {
            Play();
            MissionManager missions = m_hub.MissionManager;
            // Slot 0 is marked complete before the screen is shown, which is what makes the screen
            // clear that mission.
            missions.GetActiveManifests()[0].CurrentState = MissionManifest.MissionState.Complete;

            Transform cells = Ui.ShowDialog("MissionsDialog", true).transform.Find("Cells");
            // There are three cells, one per active mission slot. Showing the screen records an
            // AndroidJavaObject ShowMsg call whose first argument is "mission".
            Assert.Equal(3, cells.childCount);
            Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "ShowMsg" && "mission".Equals(c.Args[0]));
            // Six seconds let the clearing and the move to the results finish. By then slot 0's
            // saved id is empty, M_Destroy counts as complete, the Go To Results trigger has been
            // sent, and ResultsDialog2 has replaced the missions screen.
            EngineHost.RunFor(6f);

            Assert.Equal("", Info.GetInventoryValueForKey("MissionsCategory", "ActiveMission_0"));
            Assert.True(missions.IsMissionComplete("M_Destroy"));
            Assert.Contains("Go To Results", m_triggers);
            Assert.True(Ui.IsDialogShowing("ResultsDialog2"));
            Assert.False(Ui.IsDialogShowing("MissionsDialog"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TrashingAMissionRecordsItAndARefreshFillsTheEmptySlot()
        {
            MissionManager missions = m_hub.MissionManager;
            // Shown with false, the screen has nothing to clear. Six seconds later its
            // InputBlocker is off and the cell at index 1 holds M_Fire.
            MissionsDialogController d = (MissionsDialogController)Ui.ShowDialog("MissionsDialog", false);
            EngineHost.RunFor(6f);
            Assert.False(d.transform.Find("InputBlocker").gameObject.activeSelf);
            Transform cells = d.transform.Find("Cells");
            Assert.Equal("M_Fire", cells.GetChild(1).GetComponent<MissionsDialogCell>().ManifestId);

            // Trashing turns the InputBlocker on. After three seconds the blocker is off, M_Fire
            // is recorded as trashed, slot 1 is null and its cell has become a
            // MissionsDialogW2ECell.
            cells.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();
            Assert.True(d.transform.Find("InputBlocker").gameObject.activeSelf);
            EngineHost.RunFor(3f);
            Assert.False(d.transform.Find("InputBlocker").gameObject.activeSelf);
            Assert.True(missions.IsMissionTrashed("M_Fire"));
            Assert.Null(missions.GetActiveManifests()[1]);
            Assert.IsType<MissionsDialogW2ECell>(cells.GetChild(1).GetComponent<MissionsDialogCell>());

            // ExeMission with an empty string refills the slots. Three seconds later slot 1 holds
            // a new mission and no W2E cell remains.
            d.ExeMission("");
            EngineHost.RunFor(3f);
            Assert.NotNull(missions.GetActiveManifests()[1]);
            Assert.Empty(cells.GetComponentsInChildren<MissionsDialogW2ECell>());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ThePauseMenuListsMissionsAndQuitsOrRestarts()
        {
            Play();
            MissionManager missions = m_hub.MissionManager;
            // With slot 0 complete and slot 2 removed, the pause screen shows one finished row,
            // one in progress and one empty.
            missions.GetActiveManifests()[0].CurrentState = MissionManifest.MissionState.Complete;
            missions.RemoveMission(missions.GetActiveManifests()[2]);
            List<string> order = new List<string>();
            // These two subscriptions share one list, so the restart must send PrepForGameRestart
            // before StartGame.
            EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", () => order.Add("prep"));
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", () => order.Add("start"));

            // Pausing sets the time scale to 0 and sends the Pause Game trigger.
            Press("GameHud", "Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Pause Game", m_triggers.Last());
            Transform pause = Showing("PauseDialog");
            Text[] progress = Enumerable.Range(0, 3).Select(i => pause.Find("Progress" + i).GetComponent<Text>()).ToArray();
            // The progress texts are "0/10" in green for the complete slot 0 and "0/30" in white
            // for slot 1. The removed slot 2 is blank, and its Mission2 text starts with "New
            // mission in".
            Assert.Equal(new[] { "0/10", "0/30", "" }, progress.Select(p => p.text));
            Assert.Equal(Color.green, progress[0].color);
            Assert.Equal(Color.white, progress[1].color);
            Assert.StartsWith("New mission in", pause.Find("Mission2").GetComponent<Text>().text);

            // Restart sends Player Restart straight after Pause Game, runs the prep and start
            // signals in that order, and returns to the game HUD.
            Press("PauseDialog", "Restart");
            Assert.Equal(new[] { "Pause Game", "Player Restart" }, m_triggers.Skip(m_triggers.Count - 2));
            Assert.Equal(new[] { "prep", "start" }, order);
            Assert.True(Ui.IsDialogShowing("GameHud"));

            Press("GameHud", "Pause");
            // After pausing again, Quit must be the last trigger sent.
            Press("PauseDialog", "Quit");
            Assert.Equal("Quit", m_triggers.Last());
            Assert.Empty(EngineHost.Exceptions);
        }

        // ---- menus and profile

        [Fact]
        public void TheLeftMenuTogglesItsDialogsAgainstTheTitle()
        {
            Transform menu = Showing("PopupMenuLeft");
            // On the title screen the leaderboard button is hidden and the settings button sits at
            // local y 1450.
            Assert.False(menu.Find("LeaderboardButton").gameObject.activeSelf);
            Assert.Equal(1450f, menu.Find("SettingsButton").localPosition.y);

            // Opening the profile hides the title screen. The menu's first canvas group stays at
            // alpha 1 while the other three dim to 0.5. Pressing the button again reverses all of
            // this.
            Press("PopupMenuLeft", "ProfileButton");
            Assert.True(Ui.IsDialogShowing("ProfileDialog"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            CanvasGroup[] groups = menu.GetComponentsInChildren<CanvasGroup>();
            Assert.Equal(new[] { 1f, 0.5f, 0.5f, 0.5f }, groups.Select(g => g.alpha));

            Press("PopupMenuLeft", "ProfileButton");
            Assert.False(Ui.IsDialogShowing("ProfileDialog"));
            Assert.True(Ui.IsDialogShowing("TitleUI"));
            Assert.All(groups, g => Assert.Equal(1f, g.alpha));
        }

        [Fact]
        public void TheRightMenuShowsBadgesAndOpensTheChosenScreen()
        {
            Info.SetInfoItem("HasNewCarNotification", "True");
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            // The right menu is closed and shown again after the save is edited, so it reads the
            // new-car notification and the loot box. The garage, loot and menu badges come on; the
            // weapons badge stays off.
            Ui.CloseDialog("PopupMenuRight");
            EngineHost.Frame();

            Transform menu = Ui.ShowDialog("PopupMenuRight").transform;
            Assert.Equal(new[] { true, false, true, true }, new[] { "GarageBadge", "WeaponsBadge", "LootBadge", "MenuBadge" }.Select(b => menu.Find(b).gameObject.activeSelf));

            // The weapons button opens the weapons screen and hides both the title screen and the
            // right menu.
            Press("PopupMenuRight", "WeaponsButton");
            Assert.True(Ui.IsDialogShowing("WeaponsDialog"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            Assert.False(Ui.IsDialogShowing("PopupMenuRight"));
        }

        [Fact]
        public void TheProfileCardShowsTheRecordsAndHidesCredits()
        {
            StatsManager stats = m_hub.StatsManager;
            stats.SetIntItem("kExpLevel", 3);
            stats.SetIntItem("kHighScore", 12345);
            stats.CheckHighValueFloat("kHighDist", 1234.5f);

            Transform card = Ui.ShowDialog("ProfileDialog").transform;

            // The card's texts in order are the user name, the level, the distance with two
            // decimals and the score with thousands separators. So 1234.5 shows as 1,234.50 and
            // 12345 as 12,345.
            Assert.Equal(new[] { m_hub.SocialManager.GetLocalUserName(), "3", "1,234.50", "12,345" }, card.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.False(card.Find("Button").gameObject.activeSelf);
        }

        // ---- weapons screen

        [Fact]
        public void TheWeaponsScreenUpgradesAWeaponTheCoinsAllow()
        {
            // The forced-upgrade tutorial is marked as seen so that the screen opens without it.
            Info.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", "True");
            Info.SetInfoItem("TotalCoins", "300");
            List<string> upgraded = new List<string>();
            EchoSignalManager.Instance.SubscribeToSignal<string>("WeapLevelUpgrade", upgraded.Add);

            WeaponsDialogController d = (WeaponsDialogController)Ui.ShowDialog("WeaponsDialog");
            // The UI canvas camera is orthographic while the weapons screen is open and goes back
            // to perspective once it closes.
            Assert.True(Ui.GetComponent<Canvas>().worldCamera.orthographic);
            Assert.Equal("STOCK", d.WeaponStageTitleLabel.text);
            Assert.Equal("100", d.WeaponStageCostLabel.text);
            Assert.Equal("More damage", d.WeaponStageDescriptionLabel.text);

            // The first upgrade takes 100 of the 300 coins, leaving 200. It raises homingWeapon to
            // level 1, sends one WeapLevelUpgrade signal and moves the labels on to STAGE 1.
            Press("WeaponsDialog", "Upgrade");
            Assert.Equal(1, Info.GetWeaponLevel("homingWeapon"));
            Assert.Equal(200, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal(new[] { "homingWeapon" }, upgraded);
            Assert.Equal("STAGE 1", d.WeaponStageTitleLabel.text);
            Assert.Equal("200", d.TotalCoinLabel.text);

            // The second press is not paid from the 200 coins. The level stays at 1, and the coin
            // purchase dialog opens and replaces the weapons screen a frame later.
            Press("WeaponsDialog", "Upgrade");
            Assert.Equal(1, Info.GetWeaponLevel("homingWeapon"));
            Assert.True(Ui.IsDialogShowing("CoinPurchaseDialog"));
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("WeaponsDialog"));
            Assert.False(Ui.GetComponent<Canvas>().worldCamera.orthographic);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheSelectedWeaponsPreviewShowsEvenAfterWeaponsWithout3DIcons()
        {
            // Set clears the first weapon's m_icon3D field, so a weapon without a 3D icon comes
            // before the one shown.
            Set(BootScene.WeaponManifests[0], "m_icon3D", null);

            // The screen opens at the last index. Its preview is the image's last child and must
            // be active, while the image itself turns clear.
            WeaponsDialogController d = (WeaponsDialogController)Ui.ShowDialog("WeaponsDialog", BootScene.WeaponManifests.Count - 1);

            Transform preview = d.WeaponImage.transform.GetChild(d.WeaponImage.transform.childCount - 1);
            Assert.True(preview.gameObject.activeSelf);
            Assert.Equal(Color.clear, d.WeaponImage.color);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AReopenedWeaponsScreenKeepsOnePreviewPerWeaponAndAnswersAScrollOnce()
        {
            // KeepAliveAfterClosed makes the closed screen come back as the same instance, which
            // Assert.Same checks. Reopening must not add previews.
            BootScene.UIPrefabs.Find(p => p.name == "WeaponsDialog").BaseSettings.KeepAliveAfterClosed = true;
            WeaponsDialogController d = (WeaponsDialogController)Ui.ShowDialog("WeaponsDialog");
            Transform image = d.WeaponImage.transform;
            int previews = image.childCount;
            Ui.CloseDialog("WeaponsDialog");
            EngineHost.RunFor(1f);
            Assert.Same(d, Ui.ShowDialog("WeaponsDialog", 1));
            EngineHost.Frame();

            Assert.Equal(previews, image.childCount);
            // Exactly one preview is active. One click on a scroll cell must leave exactly one
            // active Garage Car cycle sound.
            Assert.Single(Enumerable.Range(0, previews), i => image.GetChild(i).gameObject.activeSelf);
            d.WeaponSelectScrollRect.content.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();
            Transform sounds = m_hub.SoundManager.transform;
            Assert.Single(Enumerable.Range(0, sounds.childCount), i => sounds.GetChild(i).name == "Audio: Garage Car cycle" && sounds.GetChild(i).gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        // ---- HUD bit

        [Fact]
        public void AWidthBarSpansItsRangeByValue()
        {
            // The RectTransform is added at creation so the bar has a size to set. With MinWidth
            // 20 and Value 0.5, the expected 60 sits halfway between 20 and 100.
            WidthSlider bar = new GameObject("Bar", typeof(RectTransform)).AddComponent<WidthSlider>();
            bar.MinWidth = 20;
            bar.Value = 0.5f;
            EngineHost.Frame();
            Assert.Equal(60f, ((RectTransform)bar.transform).sizeDelta.x);
        }
    }
}
