/*
 * Drives the booted game through its dialogs the way a player would. Boot starts the hub and the
 * level. Press clicks a named button inside a showing dialog and then gives the engine two frames.
 * Each test then checks which dialogs show, the state machine's current state, the time scale or
 * the saved info items. Tests that reach gameplay start from the title's Play button, and tests
 * that need a fixed outcome set a random seed, a store flag or an info item before pressing.
 */
using System;
using Echo;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The dialogs the game opens by name, opened in the booted start from the buttons and signals that name them.</summary>
    public class ScreensStartTests : StartTest
    {
        /// <summary>
        /// Both properties read the singletons on every access, so they see the instances made by
        /// the current test's Boot.
        /// </summary>
        static UIManager Ui { get { return UIManager.singleton; } }

        static GameInfo Info { get { return EchoServiceLocator.singleton.GameInfo; } }

        static Transform Showing(string dialog)
        {
            // Find on the returned transform looks up child names, so buttons, labels and sliders
            // are addressed by their child path under the dialog.
            return Ui.GetChildDialog(dialog, true).transform;
        }

        /// <summary>Presses a button of a showing dialog (a signal button sends its signal from its click).</summary>
        static void Press(string dialog, string button)
        {
            // Invoking onClick runs the button's listeners directly, without input events or
            // raycasts.
            Showing(dialog).Find(button).GetComponent<Button>().onClick.Invoke();
            // Two frames let the effects of the click, such as dialogs opening or a state switch,
            // take place before the caller asserts.
            EngineHost.Frames(2);
        }

        [Fact]
        public void ResumeCountsDownThenTheRunGoesOn()
        {
            Boot();
            Press("TitleUI", "Play");
            Press("GameHud", "Pause");
            Press("PauseDialog", "Resume");
            // Right after Resume the countdown shows 3 while time is frozen at scale 0. After 200
            // frames it has closed, the HUD is back and time runs at scale 1 again.
            Assert.Equal("3", Showing("ResumeCountdownDialog").Find("Countdown").GetComponent<Text>().text);
            Assert.Equal(0f, Time.timeScale);
            EngineHost.Frames(200);
            Assert.False(Ui.IsDialogShowing("ResumeCountdownDialog"));
            Assert.True(Ui.IsDialogShowing("GameHud"));
            Assert.Equal("InGameState", EchoStateMachine.s_currentState);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheDragStepEndsOnSteeringOrSkip()
        {
            EchoServiceLocator hub = Boot();
            Press("TitleUI", "Play");
            Assert.True(Ui.IsDialogShowing("FTUEGameDragDialog"));
            // Emitting the MoveRight input signal with 1 counts as steering, which closes the drag
            // step and moves the tutorial on to the fire-powerup step.
            EchoInputSignalManager.Instance.EmitSignal<float>("MoveRight", 1f);
            EngineHost.Frames(2);
            Assert.False(Ui.IsDialogShowing("FTUEGameDragDialog"));
            Assert.True(Ui.IsDialogShowing("FTUEGameFirePowerupDialog"));

            // The drag dialog is shown again by hand so that its Skip button can be checked after
            // steering already closed it; Skip marks the game tutorial as seen.
            Ui.ShowDialog("FTUEGameDragDialog");
            Press("FTUEGameDragDialog", "Skip");
            Assert.True(hub.FTUEManager.HasSeenGameFTUE);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheLootCrateOpensAHeldBoxAndGoesBackToTheTitle()
        {
            Boot();
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            // Seeding Unity's random generator with 1 makes the crate's draw repeatable, so the
            // reward, the Duplicate marker and the 100 coins asserted below come out the same on
            // every run.
            UnityEngine.Random.InitState(1);
            Press("PopupMenuRight", "LootButton");
            Transform crate = Showing("LootCrateDialog");
            // Opening the crate uses up the one box added above, which leaves the inventory at 0.
            Assert.Equal(0, Info.GetNumberOfLootBoxesInInventory());
            Assert.Equal("Roadster", crate.Find("Reward").GetComponent<Text>().text);
            Assert.Equal("100", crate.Find("Coins").GetComponent<Text>().text);
            Assert.True(crate.Find("Duplicate").gameObject.activeSelf);
            Assert.Equal(100, Info.GetRequiredInfoItemInt("TotalCoins"));

            Press("LootCrateDialog", "Done");
            Assert.False(Ui.IsDialogShowing("LootCrateDialog"));
            // the title is back, and hands over to the weapon-upgrade step that the 100 coins now pay for
            Assert.True(Ui.IsDialogShowing("FTUEWeaponUpgradeDialog"));
            Assert.True(Ui.IsDialogShowing("PopupMenuRight"));
        }

        [Fact]
        public void TheCoinStoreSellsCoinsAndGoesBackToTheGarage()
        {
            Boot();
            Press("PopupMenuRight", "GarageButton");
            Press("GarageUI", "CoinStore");
            Assert.False(Ui.IsDialogShowing("GarageUI"));
            // PayNext is set before the press so that the Coins1 purchase completes and credits
            // the 2500 coins checked next.
            StandInStore.PayNext = true;
            Press("CoinPurchaseDialog", "Coins1");
            Assert.Equal(2500, Info.GetRequiredInfoItemInt("TotalCoins"));

            Press("CoinPurchaseDialog", "Back");
            Assert.True(Ui.IsDialogShowing("GarageUI"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheSettingsSlidersSetTheVolumes()
        {
            EchoServiceLocator hub = Boot();
            Press("PopupMenuLeft", "SettingsButton");
            Slider music = Showing("SettingsDialog").Find("Music").GetComponent<Slider>();
            Assert.Equal(1f, music.value);
            // Setting Slider.value raises the slider's change event, so the sound manager's
            // volumes follow without any button press.
            music.value = 0.25f;
            Showing("SettingsDialog").Find("SFX").GetComponent<Slider>().value = 0.5f;
            Assert.Equal(0.25f, hub.SoundManager.MusicVolume);
            Assert.Equal(0.5f, hub.SoundManager.SFXVolume);
        }

        [Fact]
        public void TheTitleShowsAtBootAndItsPlayStartsAnEndlessRun()
        {
            EchoServiceLocator hub = Boot();
            Assert.True(Ui.IsDialogShowing("PopupMenuLeft"));
            Assert.True(Ui.IsDialogShowing("PopupMenuRight"));
            Press("TitleUI", "Play");
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            Assert.True(Ui.IsDialogShowing("GameHud"));
            Assert.Equal("InGameState", EchoStateMachine.s_currentState);
            // The mode is checked both as the saved GameMode info and through the lane builder, so
            // both must agree after Play.
            Assert.Equal("Endless", Info.GameMode);
            Assert.True(hub.LaneBuilder.IsEndlessMode());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ADueDailyGiftShowsOverTheTitleAndIsClaimed()
        {
            Boot();
            int ready = 0;
            EchoSignalManager.Instance.SubscribeToSignal("DailyGiftReady", () => ready++);
            // The next gift time is stored as the string of DateTime.ToBinary. Putting it ten
            // seconds in the past makes the gift due at once, and the two frames let the game
            // notice it and emit DailyGiftReady exactly once.
            Info.SetInfoItem("NextDailyGift", DateTime.UtcNow.AddSeconds(-10).ToBinary().ToString());
            EngineHost.Frames(2);
            Assert.Equal(1, ready);
            Assert.Equal(1, Info.GetRequiredInfoItemInt("ConsecutiveDailyGifts"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            Assert.Equal("10", Showing("DailyGiftDialog").Find("Amount").GetComponent<Text>().text);

            // Claim adds the offered 10 to the coin total and brings the title back.
            Press("DailyGiftDialog", "Claim");
            Assert.Equal(10, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.True(Ui.IsDialogShowing("TitleUI"));
        }
    }
}
