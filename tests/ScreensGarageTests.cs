/*
 * Opens the garage in a freshly booted start for each test and checks how it builds and drives its
 * car line-up. Open boots the start, sets the coin total, applies an optional save edit and
 * subscribes to SetStateTrigger before the garage is shown, so the garage reads that save when it
 * opens. Cars and Selected read private fields through Get. Body is the first renderer's material,
 * whose _Grey, _Color and shader name carry the ownership, colour and skin state the tests check.
 */
using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The start's garage with its cars Spectre, Roadster (both owned) and Bolt: line-up, browsing, skins, colour tool, buying a car, leaving.</summary>
    public class ScreensGarageTests : StartTest
    {
        readonly List<string> m_triggers = new List<string>();
        /// <summary>
        /// Set by Open, so Saved and the save assertions need Open to have run first.
        /// </summary>
        GameInfo m_info;

        /// <summary>The booted start with these coins and the garage opened.</summary>
        Garage Open(int coins = 0, System.Action<GameInfo> save = null)
        {
            // Boot runs here rather than in a constructor so that each test can edit the save
            // before the garage first reads it.
            m_info = Boot().GameInfo;
            m_info.SetInfoItem("TotalCoins", coins.ToString());
            // The save edit runs after the coins are set and before the garage is shown, so it can
            // override PlayerCar or add inventory.
            save?.Invoke(m_info);
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", m_triggers.Add);
            Garage garage = (Garage)UIManager.singleton.ShowDialog("GarageUI");
            EngineHost.Frame();
            return garage;
        }

        string Saved(string key)
        {
            // GetInfoItem returns the stored value through its out parameter.
            m_info.GetInfoItem(key, out string value);
            return value;
        }

        static List<GarageCarController2> Cars(Garage g) { return Get<List<GarageCarController2>>(g, "m_cars"); }

        static GameObject Selected(GarageCarController2 car) { return Get<GameObject>(car, "m_selectedVersion"); }

        static Material Body(GarageCarController2 car) { return car.m_renderers[0].material; }

        [Fact]
        public void OpeningBuildsTheLineUpAndShowsTheSavedCar()
        {
            Garage g = Open(1234, i =>
            {
                i.SetInfoItem("PlayerCar", "Bolt");
                i.SetInfoItem("HasNewCarNotification", "True");
                i.AddInventoryItemToCategory("LastCarSkins", "Roadster_lastskin", "Roadster_Gold");
            });

            RectTransform content = g.CarSelectScrollRect.content;
            Assert.Equal(3, content.childCount);
            // The row holds three cells with a width of 600. Each cell's button carries its index,
            // so the third one gives 2.
            Assert.Equal(600f, content.sizeDelta.x);
            Assert.Equal(2, content.GetChild(2).GetComponentInChildren<SignalButton>().IntParam);
            List<GarageCarController2> cars = Cars(g);
            // Only Bolt, the car not owned, is grey. Roadster wears its remembered Gold skin, with
            // the Garage/Roadster_Gold shader and a yellow colour.
            Assert.Equal(new[] { 0f, 0f, 1f }, cars.Select(c => Body(c).GetFloat("_Grey")));
            Assert.Equal("Garage/Roadster_Gold", Body(cars[1]).shader.name);
            Assert.Equal(Color.yellow, Body(cars[1]).GetColor("_Color"));
            // Bolt, the saved player car, is the selected car on show and the price state is
            // requested for it. Opening also clears the new-car notification to "False".
            Assert.True(Selected(cars[2]).activeSelf);
            Assert.False(Selected(cars[1]).activeSelf);
            Assert.Equal("1,234", g.m_coinText.text);
            Assert.Equal("TurnOnPriceToPay", g.GetComponent<PlayMakerFSM>().ReceivedEvents.Last());
            Assert.Equal("False", Saved("HasNewCarNotification"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void BrowsingAReopenedGarageSelectsTheCarOnceAndSavesOnlyAnOwnedOne()
        {
            // KeepAliveAfterClosed brings the same garage back on reopening, as Assert.Same
            // checks.
            BootScene.UIPrefabs.Find(d => d.name == "GarageUI").BaseSettings.KeepAliveAfterClosed = true;
            Garage g = Open();
            UIManager.singleton.CloseDialog("GarageUI");
            EngineHost.RunFor(1f);
            Assert.Same(g, UIManager.singleton.ShowDialog("GarageUI"));
            EngineHost.Frame();
            List<GarageCarController2> cars = Cars(g);

            // Clicking Bolt selects it but leaves Roadster saved, since Bolt is not owned.
            // Clicking Spectre then saves Spectre. FadeAllOn arrives once per selection, twice in
            // all, so the reopened garage must not answer a click twice.
            g.CarSelectScrollRect.content.GetChild(2).GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            EngineHost.RunFor(0.5f);
            Assert.True(Selected(cars[2]).activeSelf);
            Assert.False(Selected(cars[1]).activeSelf);
            Assert.Equal("Roadster", Saved("PlayerCar"));

            g.CarSelectScrollRect.content.GetChild(0).GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            EngineHost.RunFor(0.5f);
            Assert.Equal("Spectre", Saved("PlayerCar"));
            Assert.Equal(2, g.GetComponent<PlayMakerFSM>().ReceivedEvents.Count(e => e == "FadeAllOn"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ChoosingASkinBuysItAppliesItAndRemembersIt()
        {
            Garage g = Open(500);

            // The second thumb's skin takes 250 of the 500 coins. Buying records the skin as
            // unlocked and as Roadster's last skin, shows it on both the line-up car and its
            // selected clone, and stores a CarColors entry.
            g.m_skinThumbs[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            Assert.Equal(250, m_info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("1", m_info.GetInventoryValueForKey("CarSkinsUnlocked", "Roadster_Gold"));
            Assert.Equal("Roadster_Gold", m_info.GetInventoryValueForKey("LastCarSkins", "Roadster_lastskin"));
            GarageCarController2 car = Cars(g)[1];
            Assert.Equal("Garage/Roadster_Gold", Body(car).shader.name);
            Assert.Equal(Color.yellow, Body(Selected(car).GetComponent<GarageCarController2>()).GetColor("_Color"));
            Assert.Equal("1", m_info.GetInventoryValueForKey("CarColors", "Roadster_skm_DefaultB"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ASkinTooDearSendsThePlayerToTheCoinStore()
        {
            Garage g = Open(100);

            // With only 100 coins the skin is not bought. The coins stay, the Coin Store trigger
            // is sent and the coin purchase dialog opens.
            g.m_skinThumbs[1].OnThumbPressed();

            Assert.Equal(100, m_info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Coin Store", m_triggers.Last());
            Assert.True(UIManager.singleton.IsDialogShowing("CoinPurchaseDialog"));
        }

        [Fact]
        public void TheColourToolIsBoughtEditedAndSavedOnLeaving()
        {
            Garage g = Open(200);
            // The hue slider stays hidden until the colour tool is bought for Roadster, here for
            // 150 of the 200 coins.
            Assert.False(g.m_ColorHue.gameObject.activeSelf);

            g.m_buyColorizerButton.onClick.Invoke();
            Assert.Equal(50, m_info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Roadster", m_info.GetInventoryValueForKey("CarColorizerCategory", "Roadster"));
            Assert.True(g.m_ColorHue.gameObject.activeSelf);

            // Full saturation with hue 0.5 gives cyan, (0, 1, 1), in HSV, and the colour is
            // applied to the body at once.
            g.m_ColorSaturation.value = 1f;
            g.m_ColorHue.value = 0.5f;
            Assert.Equal(Color.cyan, Body(Cars(g)[1]).GetColor("_Color"));

            // Back saves the colour channel by channel, so red is stored as "0". It also sends
            // Exit Garage and closes the garage a frame later.
            g.transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("0", m_info.GetInventoryValueForKey("CarColors", "Roadster_skm_DefaultR"));
            Assert.Equal("Exit Garage", m_triggers.Last());
            EngineHost.Frame();
            Assert.False(UIManager.singleton.IsDialogShowing("GarageUI"));
        }

        [Fact]
        public void BuyingALockedCarGoesThroughTheStore()
        {
            Garage g = Open(0, i => i.SetInfoItem("PlayerCar", "Bolt"));
            GarageCarController2 bolt = Cars(g)[2];
            Assert.True(g.m_buyButton.gameObject.activeSelf);

            // With PayNext set, the purchase completes within two frames: Bolt is no longer grey
            // and the options state is requested.
            UnityEngine.Purchasing.StandInStore.PayNext = true;
            g.m_buyButton.onClick.Invoke();
            EngineHost.Frames(2);
            Assert.Equal(0f, Body(bolt).GetFloat("_Grey"));
            Assert.Equal("TurnOnOptions", g.GetComponent<PlayMakerFSM>().ReceivedEvents.Last());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ASavedSkinOrCarTheGarageNoLongerHasFallsBackAndTheOtherCarsKeepTheirOwn()
        {
            // Removing index 1 drops Roadster from the garage's car list before booting. The saved
            // player car and the saved Bolt skin, Retired, then both name things the garage lacks.
            BootScene.LevelMap.Categories.Find(c => c.name == "Garage Cars").list.RemoveAt(1);
            Garage g = Open(0, i =>
            {
                i.AddInventoryItemToCategory("LastCarSkins", "Bolt_lastskin", "Retired");
                i.SetInfoItem("PlayerCar", "Roadster");
            });

            List<GarageCarController2> cars = Cars(g);
            Assert.Equal(2, cars.Count);
            // The garage falls back to selecting the first car. Bolt stays grey, and its unknown
            // skin falls back to the Garage/Car shader.
            Assert.True(Selected(cars[0]).activeSelf);
            Assert.Equal(new[] { 0f, 1f }, cars.Select(c => Body(c).GetFloat("_Grey")));
            Assert.Equal("Garage/Car", Body(cars[1]).shader.name);

            // Selecting Bolt and then leaving keeps Roadster as the saved player car, since an
            // unowned car is not saved.
            g.CarSelectScrollRect.content.GetChild(1).GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            EngineHost.RunFor(0.5f);
            Assert.True(Selected(cars[1]).activeSelf);
            g.transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("Exit Garage", m_triggers.Last());
            Assert.Equal("Roadster", Saved("PlayerCar"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheDisplayCarIsAHiddenCloneThatGrowsAndSpinsWhenSelected()
        {
            GameObject prefab = BootScene.LevelMap.Categories.Find(c => c.name == "Garage Cars").list[0].prefab;
            GarageCarController2 car = Object.Instantiate(prefab).GetComponent<GarageCarController2>();

            // Init takes a transform for the selected version and two scales. The car itself is
            // set to 8, and its hidden clone, which has renderers of its own, grows to 18 once
            // selected.
            car.Init(new GameObject("Selected").transform, 8, 18);
            GameObject clone = Selected(car);
            Assert.False(clone.activeSelf);
            Assert.Equal(new Vector3(8, 8, 8), car.transform.localScale);
            Assert.NotSame(car.m_renderers[0], clone.GetComponent<GarageCarController2>().m_renderers[0]);

            car.SelectMe();
            // Half a second after SelectMe the clone has reached scale 18 and has turned about its
            // y axis.
            EngineHost.RunFor(0.5f);
            Assert.Equal(new Vector3(18, 18, 18), clone.transform.localScale);
            Assert.NotEqual(0f, clone.transform.eulerAngles.y);

            // Colour and grey changes made on the car also reach the clone's material.
            car.ChangeColor(Color.green);
            Assert.Equal(Color.green, Body(clone.GetComponent<GarageCarController2>()).GetColor("_Color"));
            car.MakeCarGray();
            Assert.Equal(1f, Body(clone.GetComponent<GarageCarController2>()).GetFloat("_Grey"));
        }
    }
}
