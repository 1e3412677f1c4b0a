using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The garage (J1-J7): line-up, browsing, skins, colour tool, buying a car, leaving.</summary>
    public class ScreensGarageTests : ScreensTest
    {
        readonly InventoryManager m_inventory;
        readonly PrefabMap m_map;

        public ScreensGarageTests()
        {
            m_inventory = Manager<InventoryManager>("m_inventoryManager");
            Manager<EchoEconomyManager>("EconomyManager");
            Manager<EchoLocalizationManager>("m_locMgr");
            Sound();
            m_map = Manager<PrefabMap>("m_prefabMap", m => m.Categories = new List<Category>());
            EngineHost.Frame();
            BootScene.AddGarage();
            PlainDialogs("CoinPurchaseDialog");
            Dialog<LoadingUISpinner>("LoadingDialog");
        }

        static SkinManifest Skin(string code, int cost, Color color)
        {
            SkinManifest skin = ScriptableObject.CreateInstance<SkinManifest>();
            Set(skin, "m_codeName", code);
            Set(skin, "m_cost", cost);
            Set(skin, "m_defaultColor", color);
            Set(skin, "m_garageSkin", new Material(Shader.Find("Garage/" + code)) { name = code });
            return skin;
        }

        /// <summary>A car of the line-up: its manifest and the start's "_Garage" prefab, with these skins in place of the start's.</summary>
        void Car(string code, float index, bool owned, params SkinManifest[] skins)
        {
            CarManifest manifest = ScriptableObject.CreateInstance<CarManifest>();
            manifest.m_codeName = code;
            manifest.m_displayName = "loc_" + code;
            manifest.m_garageIndex = index;
            m_inventory.AddAvailableCarManifest(manifest);
            if (owned) Info.AddInventoryItemToCategory("kPlayerCarsCategory", code, code);

            GameObject car = BootScene.GarageCar(code);
            if (skins.Length > 0) Set(car.GetComponent<SkinController>(), "m_skins", skins.ToList());
            BootScene.AddToMap(m_map, "Garage Cars", car.name, car);
        }

        Garage Open()
        {
            Garage garage = Show<Garage>("GarageUI");
            EngineHost.Frame();
            return garage;
        }

        static List<GarageCarController2> Cars(Garage g) { return Get<List<GarageCarController2>>(g, "m_cars"); }

        static GameObject Selected(GarageCarController2 car) { return Get<GameObject>(car, "m_selectedVersion"); }

        static Material Body(GarageCarController2 car) { return car.m_renderers[0].material; }

        [Fact]
        public void OpeningBuildsTheLineUpAndShowsTheSavedCar()
        {
            Car("Roadster", 0, true, Skin("Default", 0, Color.red));
            Car("Tank", 1, false, Skin("Default", 0, Color.blue));
            Info.SetInfoItem("PlayerCar", "Tank");
            Info.SetInfoItem("TotalCoins", "1234");
            Info.SetInfoItem("HasNewCarNotification", "True");

            Garage g = Open();

            RectTransform content = g.CarSelectScrollRect.content;
            Assert.Equal(2, content.childCount);
            Assert.Equal(400f, content.sizeDelta.x);
            Assert.Equal(1, content.GetChild(1).GetComponentInChildren<VelvaLia.SignalButton>().IntParam);
            List<GarageCarController2> cars = Cars(g);
            Assert.Equal(0f, Body(cars[0]).GetFloat("_Grey"));
            Assert.Equal(1f, Body(cars[1]).GetFloat("_Grey"));
            Assert.Equal(Color.blue, Body(cars[1]).GetColor("_Color"));
            Assert.True(Selected(cars[1]).activeSelf);
            Assert.False(Selected(cars[0]).activeSelf);
            Assert.Equal("1,234", g.m_coinText.text);
            Assert.Equal("TurnOnPriceToPay", g.GetComponent<PlayMakerFSM>().ReceivedEvents.Last());
            Info.GetInfoItem("HasNewCarNotification", out string notification);
            Assert.Equal("False", notification);
            AssertNoExceptions();
        }

        [Fact]
        public void BrowsingSelectsTheCarAndSavesOnlyAnOwnedOne()
        {
            Car("Roadster", 0, true);
            Car("Tank", 1, false);
            Car("Buggy", 2, true);
            Garage g = Open();
            List<GarageCarController2> cars = Cars(g);

            Press("kCarSelect_SelectCar", 1);
            EngineHost.RunFor(0.5f);
            Assert.True(Selected(cars[1]).activeSelf);
            Assert.False(Selected(cars[0]).activeSelf);
            Info.GetInfoItem("PlayerCar", out string saved);
            Assert.Equal("Roadster", saved);

            Press("kCarSelect_SelectCar", 2);
            EngineHost.RunFor(0.5f);
            Info.GetInfoItem("PlayerCar", out saved);
            Assert.Equal("Buggy", saved);
            Assert.Contains("FadeAllOn", g.GetComponent<PlayMakerFSM>().ReceivedEvents);
            AssertNoExceptions();
        }

        [Fact]
        public void ChoosingASkinBuysItAppliesItAndRemembersIt()
        {
            SkinManifest gold = Skin("Gold", 100, Color.yellow);
            Car("Roadster", 0, true, Skin("Default", 0, Color.red), gold);
            Info.SetInfoItem("TotalCoins", "500");
            Garage g = Open();

            g.m_skinThumbs[1].GetComponent<Button>().onClick.Invoke();

            Assert.Equal(400, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("1", Info.GetInventoryValueForKey("CarSkinsUnlocked", "Gold"));
            Assert.Equal("Gold", Info.GetInventoryValueForKey("LastCarSkins", "Roadster_lastskin"));
            GarageCarController2 car = Cars(g)[0];
            Assert.Equal("Gold", Body(car).name.Replace(" (Instance)", ""));
            Assert.Equal(Color.yellow, Body(car).GetColor("_Color"));
            Assert.Equal(Color.yellow, Body(Selected(car).GetComponent<GarageCarController2>()).GetColor("_Color"));
            Assert.Equal(Color.red.r.ToString(), Info.GetInventoryValueForKey("CarColors", "Roadster_skm_DefaultR"));
            AssertNoExceptions();
        }

        [Fact]
        public void ASkinTooDearSendsThePlayerToTheCoinStore()
        {
            Car("Roadster", 0, true, Skin("Default", 0, Color.red), Skin("Gold", 100, Color.yellow));
            Info.SetInfoItem("TotalCoins", "50");
            Garage g = Open();

            g.m_skinThumbs[1].OnThumbPressed();

            Assert.Equal(50, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Coin Store", Triggers.Last());
            Assert.True(Ui.IsDialogShowing("CoinPurchaseDialog"));
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("GarageUI"));
        }

        [Fact]
        public void TheColourToolIsBoughtEditedAndSavedOnLeaving()
        {
            Car("Roadster", 0, true, Skin("Default", 0, Color.red));
            Info.SetInfoItem("TotalCoins", "200");
            Garage g = Open();
            Assert.False(g.m_ColorHue.gameObject.activeSelf);

            g.OnBuyColorizerButtonPressed();
            Assert.Equal(50, Info.GetRequiredInfoItemInt("TotalCoins"));
            Assert.Equal("Roadster", Info.GetInventoryValueForKey("CarColorizerCategory", "Roadster"));
            Assert.True(g.m_ColorHue.gameObject.activeSelf);

            g.m_ColorHue.value = 0.5f;
            g.OnHueChange();
            Color expected = Color.HSVToRGB(0.5f, g.m_ColorSaturation.value, g.m_ColorValue.value);
            Assert.Equal(expected, Body(Cars(g)[0]).GetColor("_Color"));

            g.OnBackButtonPressed();
            Assert.Equal(expected.g.ToString(), Info.GetInventoryValueForKey("CarColors", "Roadster_skm_DefaultG"));
            Assert.Equal("Exit Garage", Triggers.Last());
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("GarageUI"));
        }

        [Fact]
        public void BuyingALockedCarGoesThroughTheStore()
        {
            Car("Roadster", 0, true);
            Car("Tank", 1, false);
            Info.SetInfoItem("PlayerCar", "Tank");
            Set(m_inventory, "m_isInitialize", true);
            EngineHost.Frames(3);
            Garage g = Open();
            GarageCarController2 tank = Cars(g)[1];
            PlayMakerFSM fsm = g.GetComponent<PlayMakerFSM>();
            Assert.True(g.m_buyButton.gameObject.activeSelf);
            Assert.Equal(1f, Body(tank).GetFloat("_Grey"));

            UnityEngine.Purchasing.StandInStore.PayNext = true;
            g.OnBuyButtonPressed();
            EngineHost.Frames(2);
            Assert.Equal(0f, Body(tank).GetFloat("_Grey"));
            Assert.Equal("TurnOnOptions", fsm.ReceivedEvents.Last());
            AssertNoExceptions();
        }

        [Fact]
        public void ASavedSkinOrCarTheGarageNoLongerHasFallsBack()
        {
            Car("Roadster", 0, true, Skin("Default", 0, Color.red));
            Car("Tank", 1, true);
            Car("Buggy", 2, true);
            m_map.Categories[0].list.RemoveAt(2);
            Info.AddInventoryItemToCategory("LastCarSkins", "Roadster_lastskin", "Retired");
            Info.SetInfoItem("PlayerCar", "Buggy");

            Garage g = Show<Garage>("GarageUI");
            Press("kCarSelect_SelectCar", 1);
            EngineHost.RunFor(0.5f);
            Assert.True(Selected(Cars(g)[1]).activeSelf);
            Assert.False(Selected(Cars(g)[0]).activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void TheDisplayCarIsAHiddenCloneThatGrowsAndSpinsWhenSelected()
        {
            GarageCarController2 car = Object.Instantiate(BootScene.GarageCar("Car")).GetComponent<GarageCarController2>();
            Transform parent = new GameObject("Selected").transform;

            car.Init(parent, 8, 18);
            GameObject clone = Selected(car);
            Assert.False(clone.activeSelf);
            Assert.Equal(new Vector3(8, 8, 8), car.transform.localScale);
            Assert.NotSame(car.m_renderers[0], clone.GetComponent<GarageCarController2>().m_renderers[0]);

            car.SelectMe();
            EngineHost.RunFor(0.5f);
            Assert.Equal(new Vector3(18, 18, 18), clone.transform.localScale);
            Assert.NotEqual(0f, clone.transform.eulerAngles.y);

            car.ChangeColor(Color.green);
            Assert.Equal(Color.green, Body(clone.GetComponent<GarageCarController2>()).GetColor("_Color"));
            car.MakeCarGray();
            Assert.Equal(1f, Body(clone.GetComponent<GarageCarController2>()).GetFloat("_Grey"));
        }
    }
}
