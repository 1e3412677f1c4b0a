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
            return SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(File.ReadAllText(file));
        }

        [Fact]
        public void SaveBlobKeepsInfoAndInventoryAcrossLoadsAndReset()
        {
            Boot();
            Info.SetInfoItem("TotalCoins", "5");
            JsonData blob = JsonMapper.ToObject(Decode(Path.Combine(DataPath, "user_blob.json")));
            Assert.Equal("5", (string)blob["gameInfo"]["TotalCoins"]);
            Assert.True(blob["generalInventory"]["kPlayerCarsCategory"].Keys.SequenceEqual(new[] { "Spectre", "Bolt" }));

            GameInfo again = UnityEngine.Object.Instantiate(Info);
            Assert.Equal(5, again.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Roadster", again.ConcatRequiredInfoItem("PlayerCar", ""));
            again.Reset();
            Assert.Equal(0, again.GetRequiredInfoItemInt("TotalCoins"));
        }

        [Fact]
        public void InventoryStoreAnswersForMissingKeysAndCategories()
        {
            Boot();
            Assert.Equal(-1, Info.GetInventoryCategoryCount("Nope"));
            Assert.Equal("", Info.GetInventoryValueForKey("Nope", "x"));
            Assert.Equal(0, Info.GetRequiredInfoItemLong("Nope"));
            Assert.Equal("", Info.AddInventoryItemToCategory("Skins", "a", "1"));
            Assert.Equal("1", Info.AddInventoryItemToCategory("Skins", "a", "2"));
            Assert.True(Info.IsKeyInInventory("Skins", "a"));
            Info.ClearInventoryKey("Skins", "a");
            Assert.Equal(0, Info.GetInventoryCategoryCount("Skins"));
        }

        [Fact]
        public void LivesRegenerateOverTime()
        {
            Boot();
            Info.SetLives(3);
            Info.SetInfoItem("NextEarnedLife", DateTime.UtcNow.AddSeconds(-1500).ToBinary().ToString());
            EngineHost.Frame();
            Assert.Equal(6, Info.GetNumLives());
            Assert.InRange(Info.GetTimeToNextLife().TotalSeconds, 295, 300);
            Assert.Equal("01:05", GameInfo.GetTimespanDisplayString(TimeSpan.FromSeconds(65)));
        }

        [Fact]
        public void DailyGiftSignalsOnceAndCountsTheStreak()
        {
            Boot();
            Func<int> ready = Count("DailyGiftReady");
            Info.SetInfoItem("NextDailyGift", DateTime.UtcNow.AddSeconds(-10).ToBinary().ToString());
            EngineHost.Frames(2);
            Assert.Equal(1, ready());
            Assert.True(Info.NeedToShowDailyGiftDialog);

            GameObject ui = new GameObject("UI", typeof(RectTransform), typeof(Canvas));
            ui.AddComponent<UIManager>();
            Info.ShowDailyGiftDialog();
            Assert.Equal(1, Info.GetRequiredInfoItemInt("ConsecutiveDailyGifts"));
            Assert.Equal(10, Info.GetDailyGiftAmount());
            Assert.False(Info.NeedToShowDailyGiftDialog);
        }

        [Fact]
        public void LootBoxPaysCoinsThenCarsThenDupes()
        {
            Boot();
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            LootBoxOpenResult coins = Info.OpenLootBox();
            Assert.Equal("COINS", coins.reward);
            Assert.Equal(50, coins.coinDelta);
            Assert.Equal(50, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal(0, Info.GetNumberOfLootBoxesInInventory());

            Loot[0] = new LootItem { itemName = "Roadster", lootPriority = 1 };
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            LootBoxOpenResult first = Info.OpenLootBox("Standard_LB");
            LootBoxOpenResult dupe = Info.OpenLootBox("Standard_LB");
            Assert.False(first.isDupe);
            Assert.Equal(10, first.coinDelta);
            Assert.True(Info.IsKeyInInventory("kPlayerCarsCategory", "Roadster"));
            Assert.True(dupe.isDupe);
            Assert.Equal(100, dupe.coinDelta);
        }

        [Fact]
        public void LootBoxCoinRangeAndOpeningWithoutABox()
        {
            Loot[0] = new LootItem { itemName = "COIN_20,80", lootPriority = 1 };
            Boot();
            LootBoxOpenResult none = Info.OpenLootBox();
            Assert.Equal("", none.reward);
            Assert.Equal(0, Info.GetRequiredInfoItemInt("TotalCoins"));
            Info.AddLootBoxToPlayerInventory("Standard_LB");
            Assert.InRange(Info.OpenLootBox().coinDelta, 20, 79);
        }

        [Fact]
        public void AllCarsCommandRollsOnlyLootableCars()
        {
            Cars[0].m_isLootable = false;
            Cars[1].m_isLootable = false;
            Loot[0] = new LootItem { itemName = "CMD_ALL_AVAILABLE_CAR", lootPriority = 1 };
            Boot();
            for (int i = 0; i < 5; i++)
                Assert.Equal("Roadster", Hub.InventoryManager.GenerateRewardsFromLootBoxManifest("Standard_LB"));
        }

        [Fact]
        public void WeaponModifiersFollowTheUpgradeLevel()
        {
            Boot();
            Info.SetWeaponLevel("lobWeapon", 2);
            Assert.Equal(2, Info.GetWeaponLevel("lobWeapon"));
            Assert.Equal(3f, Info.GetWeaponDamageModifier("lobWeapon"));
            Assert.Equal(1f, Info.GetWeaponDamageModifier("homingWeapon"));
            Assert.Equal(2f, Info.GetConsecutiveHitDamageModifier("lobWeapon", 99));
            Assert.Equal(1f, Info.GetWeaponDamageModifier(""));
            Assert.Same(Weapons[2], Info.GetCurrentSpecialWeapon());
        }

        [Fact]
        public void WeaponsUnlockByDropTableOrSpecialLevel()
        {
            Boot();
            LevelMap();

            Assert.Equal(3, Info.GetWeaponUnlockLevel("lobWeapon"));
            Assert.False(Info.GetWeaponUnlocked("lobWeapon", 2));
            Assert.True(Info.GetWeaponUnlocked("special", 3));
            Assert.Equal(3, Info.GetWeaponUnlockLevel("special"));
        }
    
        GameObject Destroyable(string tag, int points, int exp)
        {
            GameObject go = new GameObject("Target");
            go.tag = tag;
            ScoreData score = go.AddComponent<ScoreData>();
            Set(score, "m_onDestoryPoints", points);
            Set(score, "m_onDestoryExp", exp);
            return go;
        }

        void Destroyed(GameObject go)
        {
            EchoSignalManager.Instance.EmitSignal<GameObject, int, bool, string>("PlayerDestroyedObj", go, 0, false, "x");
        }

        [Fact]
        public void RunStatsCountDistanceKillsAndHeartbeat()
        {
            Boot();
            UI();
            Hub.StatsManager.RecordStats = true;
            int scoreBeats = 0;
            EchoSignalManager.Instance.SubscribeToSignal<int>("kScoreChanged", s => scoreBeats++);
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Play Game");
            EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", 12.9f);
            Destroyed(Destroyable("Fodder", 300, 10));
            GameObject boss = Destroyable("AiCar", 0, 0);
            boss.AddComponent<BossDesignator>();
            Destroyed(boss);
            Destroyed(Destroyable("AiCar", 0, 0));
            Info.SetInfoItem("CoinDoubler", "1");
            EchoSignalManager.Instance.EmitSignal<int>("kPlayerCollectedCoin", 5);
            StatsManager.SessionStats run = Hub.StatsManager.CurrentSessionStats;
            Assert.Equal(12 + 300 + 50, run.Score);
            Assert.Equal(10, run.Experience);
            Assert.Equal(1, run.BossKilled);
            Assert.Equal(1, run.AIKilled);
            Assert.Equal(10, run.Coins);
            EngineHost.RunFor(0.1f);
            Assert.True(scoreBeats >= 2);

            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Dieing");
            EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", 5f);
            Assert.Equal(12.9f, Hub.StatsManager.CurrentSessionStats.Distance, 3);
        }

        [Fact]
        public void EndOfRunRecordsLevelsCoinsAndLevelBar()
        {
            Boot();
            UI();
            Hub.StatsManager.RecordStats = true;
            Hub.StatsManager.SetIntItem("kExpForLevel", 40);
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Play Game");
            Destroyed(Destroyable("Fodder", 250, 100));
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Go To Results");

            Assert.Equal(1, Hub.StatsManager.GetIntItem("kExpLevel"));
            Assert.Equal(40, Hub.StatsManager.GetIntItem("kExpForLevel"));
            Assert.Equal(1, Info.GetNumberOfLootBoxesInInventory());
            Assert.Equal(20, Info.GetRequiredInfoItemInt("TotalCoins"));
            SessionStatsEarnedData last = Hub.StatsManager.LastSessionStats;
            Assert.Equal(100, last.expPtsNeededForThis);
            Assert.Equal(150, last.expPtsNeededForNext);
            Assert.Equal(300, Hub.StatsManager.GetIntItem("kHighScore"));
            Assert.True(File.Exists(Path.Combine(DataPath, "user_stats.json")));
        }

        [Fact]
        public void SavedStatsRoundTripAndMissingKeysAreLeftAlone()
        {
            Boot();
            Hub.StatsManager.SetIntItem("kExpLevel", 3);
            Hub.StatsManager.SaveStats();
            Assert.Equal(0, Hub.StatsManager.IncrementIntItem("NoSuchKey", 5));
            StatsManager other = UnityEngine.Object.Instantiate(Hub.StatsManager);
            EngineHost.Frame();
            Assert.Equal(3, other.GetIntItem("kExpLevel"));
            Assert.Equal(5, Hub.StatsManager.CheckHighValueInt("kHighScore", 5) + 5);
            Assert.Equal(5, Hub.StatsManager.GetIntItem("kHighScore"));
        }

        [Fact]
        public void CarCatalogueLoadsFromTheBundleSortedByGarageIndex()
        {
            Boot();
            Assert.True(Hub.InventoryManager.IsInitialized());
            Assert.Equal(new[] { "Spectre", "Roadster", "Bolt" }, Hub.InventoryManager.GetListOfAvailableCarManifests().Select(c => c.CodeName));
            Assert.Throws<KeyNotFoundException>(() => Hub.InventoryManager.GetAvailableCarManifest("Nope"));
        }

        [Fact]
        public void PaidPurchaseGrantsCoinsAndUnpaidGrantsNothing()
        {
            Boot();
            UI();
            bool? paid = null;
            EchoSignalManager.Instance.SubscribeToSignal<bool, int>("PurchasedCoins", (ok, n) => paid = ok);
            Assert.True(Hub.EconomyManager.PurchaseCoins(2500));
            Assert.True(UIManager.singleton.IsDialogShowing("LoadingDialog"));
            EngineHost.Frames(2);
            Assert.Null(paid);
            Assert.Equal(0, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.False(UIManager.singleton.IsDialogShowing("LoadingDialog"));

            StandInStore.PayNext = true;
            Hub.EconomyManager.PurchaseCoins(2500);
            EngineHost.Frames(2);
            Assert.True(paid);
            Assert.Equal(2500, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Contains(Hub.SoundManager.GetComponentsInChildren<AudioSource>(), s => s.name == "Audio: Successful IAP");
        }

        [Fact]
        public void OwnershipAndAmountsWithoutReceipts()
        {
            Boot();
            Assert.False(Hub.EconomyManager.IsCoinDoublerOwned());
            Info.SetInfoItem("CoinDoubler", "1");
            Assert.True(Hub.EconomyManager.IsCoinDoublerOwned());
            Assert.True(Hub.EconomyManager.IsVehicleUnlocked("Bolt"));
            Assert.False(Hub.EconomyManager.IsVehicleUnlocked("Roadster"));
            Assert.Equal(5, Hub.EconomyManager.GetProductAmount("biz.velvalia.cvb.lootbox.5"));
            Assert.Equal("", Hub.EconomyManager.GetCoinsPrice(1000));
        }
    }
}
