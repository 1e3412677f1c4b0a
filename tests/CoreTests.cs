/*
 * Checks the save, stats, catalogue and economy services on a booted hub: GameInfo's save blob and
 * lives, loot box rewards, weapon modifiers and unlocks, run stats, end-of-run rewards, the car
 * catalogue and store purchases. Each test changes state through the services or emitted signals.
 * Results are read back through the services or from the files they write under DataPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Echo;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The player save, stats, catalogue and economy jobs, run on a booted hub.</summary>
    public class CoreTests : CoreTest
    {
        static string Decode(string file)
        {
            // Reads the whole file and passes it through the XOR EncryptDecrypt call to get the
            // JSON text back.
            return SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(File.ReadAllText(file));
        }

        [Fact]
        public void SaveBlobKeepsInfoAndInventoryAcrossLoadsAndReset()
        {
            Boot();
            Info.SetInfoItem("TotalCoins", "5");
            // The blob is read right after the change, so setting an info item is expected to
            // write the file at once.
            JsonData blob = JsonMapper.ToObject(Decode(Path.Combine(DataPath, "user_blob.json")));
            Assert.Equal("5", (string)blob["gameInfo"]["TotalCoins"]);
            // The starting cars are Spectre and Roadster, in that order.
            Assert.True(blob["generalInventory"]["kPlayerCarsCategory"].Keys.SequenceEqual(new[] { "Spectre", "Roadster" }));

            // A copy of GameInfo is expected to hold the saved coins and car; Reset then sets
            // TotalCoins back to 0.
            GameInfo again = UnityEngine.Object.Instantiate(Info);
            Assert.Equal(5, again.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Roadster", again.ConcatRequiredInfoItem("PlayerCar", ""));
            again.Reset();
            Assert.Equal(0, again.GetRequiredInfoItemInt("TotalCoins"));
        }

        [Fact]
        public void LivesRegenerateOverTime()
        {
            Boot();
            Info.SetLives(3);
            // The next life is 1500 seconds overdue at 3 lives; one frame later there are 6 lives
            // and the next is 295 to 300 seconds away.
            Info.SetInfoItem("NextEarnedLife", DateTime.UtcNow.AddSeconds(-1500).ToBinary().ToString());
            EngineHost.Frame();
            Assert.Equal(6, Info.GetNumLives());
            Assert.InRange(Info.GetTimeToNextLife().TotalSeconds, 295, 300);
            Assert.Equal("01:05", GameInfo.GetTimespanDisplayString(TimeSpan.FromSeconds(65)));
        }

        [Fact]
        public void LootBoxPaysCoinsThenCarsThenDupes()
        {
            Loot("COIN_50");
            Boot();
            // With no box in the inventory, opening one yields an empty reward.
            Assert.Equal("", Info.OpenLootBox().reward);
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            LootBoxOpenResult coins = Info.OpenLootBox();
            // A COIN_50 item pays 50 coins and uses up the box.
            Assert.Equal("COINS", coins.reward);
            Assert.Equal(50, coins.coinDelta);
            Assert.Equal(50, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal(0, Info.GetNumberOfLootBoxesInInventory());

            Loot("Bolt");
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            LootBoxOpenResult first = Info.OpenLootBox("Standard_LB");
            LootBoxOpenResult dupe = Info.OpenLootBox("Standard_LB");
            Assert.False(first.isDupe);
            // A new car adds 100 to 199 coins, and a car already owned pays a flat 150 and is
            // flagged as a dupe.
            Assert.InRange(first.coinDelta, 100, 199);
            Assert.True(Info.IsKeyInInventory("kPlayerCarsCategory", "Bolt"));
            Assert.True(dupe.isDupe);
            Assert.Equal(150, dupe.coinDelta);

            // Spectre and Roadster are made unlootable, so CMD_ALL_AVAILABLE_CAR can only give
            // Bolt; five draws check it every time.
            Cars[0].m_isLootable = false;
            Cars[1].m_isLootable = false;
            Loot("CMD_ALL_AVAILABLE_CAR");
            for (int i = 0; i < 5; i++)
                Assert.Equal("Bolt", Hub.InventoryManager.GenerateRewardsFromLootBoxManifest("Standard_LB"));
        }

        [Fact]
        public void WeaponModifiersFollowTheUpgradeLevel()
        {
            Boot();
            Info.SetWeaponLevel("homingWeapon", 2);
            // Level 2 scales homing damage by 1.5; the lobWeapon and an empty id stay at 1, and 99
            // consecutive hits give 1.2.
            Assert.Equal(1.5f, Info.GetWeaponDamageModifier("homingWeapon"));
            Assert.Equal(1f, Info.GetWeaponDamageModifier("lobWeapon"));
            Assert.Equal(1.2f, Info.GetConsecutiveHitDamageModifier("homingWeapon", 99));
            Assert.Equal(1f, Info.GetWeaponDamageModifier(""));
        }

        [Fact]
        public void WeaponsUnlockByDropTableOrSpecialLevel()
        {
            Boot();
            // lightningWeapon unlocks at level 2, so it is still locked at 1; special unlocks at
            // level 3.
            Assert.Equal(2, Info.GetWeaponUnlockLevel("lightningWeapon"));
            Assert.False(Info.GetWeaponUnlocked("lightningWeapon", 1));
            Assert.True(Info.GetWeaponUnlocked("special", 3));
            Assert.Equal(3, Info.GetWeaponUnlockLevel("special"));
        }

        /// <summary>The player destroys the start's prefab of this name (its tag and ScoreData count).</summary>
        static void Destroyed(string name)
        {
            // The hit weapon id "x" matches no weapon.
            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", Prefab(name), 0, false, "x");
        }

        [Fact]
        public void RunStatsCountDistanceKillsAndHeartbeat()
        {
            Boot();
            // Recording is switched on here because it stays off at boot until the tutorial is
            // completed.
            Hub.StatsManager.RecordStats = true;
            int scoreBeats = 0;
            EchoSignalManager.Instance.SubscribeToSignal<int>("kScoreChanged", s => scoreBeats++);
            Trigger("Play Game");
            // The 12 in the expected score matches the 12.9 distance with its fraction dropped.
            EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", 12.9f);
            Destroyed("Sedan");
            Destroyed("Chaser");
            Info.SetInfoItem("CoinDoubler", "1");
            // With CoinDoubler set, 5 collected coins count as 10.
            EchoSignalManager.Instance.EmitSignal<int>("kPlayerCollectedCoin", 5);
            StatsManager.SessionStats run = Hub.StatsManager.CurrentSessionStats;
            Assert.Equal(12 + 20 + 40 + 50, run.Score);
            Assert.Equal(6, run.Experience);
            // Only one of the two destroyed objects counts as a killed AI.
            Assert.Equal(1, run.AIKilled);
            Assert.Equal(10, run.Coins);
            EngineHost.RunFor(0.1f);
            // Over 0.1 seconds kScoreChanged is expected at least twice.
            Assert.True(scoreBeats >= 2);

            // Once the player is dying, movement no longer adds distance.
            Trigger("Player Dieing");
            float distance = Hub.StatsManager.CurrentSessionStats.Distance;
            EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", 5f);
            Assert.Equal(distance, Hub.StatsManager.CurrentSessionStats.Distance);
        }

        [Fact]
        public void EndOfRunRecordsLevelsCoinsAndLevelBar()
        {
            Boot();
            Hub.StatsManager.RecordStats = true;
            // With 40 points still needed for the next level, the boss kill and results screen are
            // expected to reach level 1 and reset the requirement to 40.
            Hub.StatsManager.SetIntItem("kExpForLevel", 40);
            Trigger("Play Game");
            Destroyed("BossCream");
            Trigger("Go To Results");

            Assert.Equal(1, Hub.StatsManager.GetIntItem("kExpLevel"));
            Assert.Equal(40, Hub.StatsManager.GetIntItem("kExpForLevel"));
            // One loot box, 10 coins, bar thresholds of 100 and 150, a high score of 1000 and a
            // written user_stats.json are expected.
            Assert.Equal(1, Info.GetNumberOfLootBoxesInInventory());
            Assert.Equal(10, Info.GetRequiredInfoItemInt("TotalCoins"));
            SessionStatsEarnedData last = Hub.StatsManager.LastSessionStats;
            Assert.Equal(100, last.expPtsNeededForThis);
            Assert.Equal(150, last.expPtsNeededForNext);
            Assert.Equal(1000, Hub.StatsManager.GetIntItem("kHighScore"));
            Assert.True(File.Exists(Path.Combine(DataPath, "user_stats.json")));
        }

        [Fact]
        public void SavedStatsRoundTripAndMissingKeysAreLeftAlone()
        {
            Boot();
            Hub.StatsManager.SetIntItem("kExpLevel", 3);
            Hub.StatsManager.SaveStats();
            // Incrementing a key that does not exist returns 0.
            Assert.Equal(0, Hub.StatsManager.IncrementIntItem("NoSuchKey", 5));
            // A second StatsManager loads the saved level 3 after a frame.
            StatsManager other = UnityEngine.Object.Instantiate(Hub.StatsManager);
            EngineHost.Frame();
            Assert.Equal(3, other.GetIntItem("kExpLevel"));
            // CheckHighValueInt returns 0 here, and the high score becomes 5.
            Assert.Equal(5, Hub.StatsManager.CheckHighValueInt("kHighScore", 5) + 5);
            Assert.Equal(5, Hub.StatsManager.GetIntItem("kHighScore"));
        }

        [Fact]
        public void CarCatalogueLoadsFromTheBundleSortedByGarageIndex()
        {
            Boot();
            Assert.True(Hub.InventoryManager.IsInitialized());
            // The catalogue follows garage index order, and an unknown code name throws
            // KeyNotFoundException.
            Assert.Equal(new[] { "Spectre", "Roadster", "Bolt" }, Hub.InventoryManager.GetListOfAvailableCarManifests().Select(c => c.CodeName));
            Assert.Throws<KeyNotFoundException>(() => Hub.InventoryManager.GetAvailableCarManifest("Nope"));
        }

        [Fact]
        public void PurchasesPayOnlyWhenTheStorePaysAndOwnedOnesAreRestored()
        {
            Boot();
            bool? paid = null;
            EchoSignalManager.Instance.SubscribeToSignal<bool, int>("PurchasedCoins", (ok, n) => paid = ok);
            // The purchase starts and shows LoadingDialog; two frames later no payment signal has
            // fired, no coins were added and the dialog is gone.
            Assert.True(Hub.EconomyManager.PurchaseCoins(2500));
            Assert.True(UIManager.singleton.IsDialogShowing("LoadingDialog"));
            EngineHost.Frames(2);
            Assert.Null(paid);
            Assert.Equal(0, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.False(UIManager.singleton.IsDialogShowing("LoadingDialog"));

            // a bought non-consumable is delivered again by a restore (Apple platforms only)
            StandInStore.PayNext = true;
            Hub.EconomyManager.PurchaseCoinDoubler();
            EngineHost.Frames(2);
            // The doubler is cleared so that only the restore can set it to 1 again.
            Info.SetInfoItem("CoinDoubler", "0");
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                Hub.EconomyManager.RestorePurchases();
                EngineHost.Frames(2);
            }
            finally { Application.platform = RuntimePlatform.LinuxPlayer; }
            Assert.Equal(1, Info.GetRequiredInfoItemInt("CoinDoubler"));
        }
    }
}
