using System.Collections.Generic;
using System.Linq;
using Echo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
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
            BuildGarage();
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

        /// <summary>A car of the line-up: its manifest and its "_Garage" prefab with one body renderer and skins.</summary>
        void Car(string code, float index, bool owned, params SkinManifest[] skins)
        {
            CarManifest manifest = ScriptableObject.CreateInstance<CarManifest>();
            manifest.m_codeName = code;
            manifest.m_displayName = "loc_" + code;
            manifest.m_garageIndex = index;
            m_inventory.AddAvailableCarManifest(manifest);
            if (owned) Info.AddInventoryItemToCategory("kPlayerCarsCategory", code, code);

            GameObject car = new GameObject(code + "_Garage");
            car.transform.SetParent(Holder.transform);
            GameObject body = new GameObject("Body");
            body.transform.SetParent(car.transform);
            body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Car"));
            car.AddComponent<GarageCarController2>().m_colorizableStuff.Add(body);
            if (skins.Length > 0) Set(car.AddComponent<SkinController>(), "m_skins", skins.ToList());
            Category cars = m_map.Categories.FirstOrDefault(c => c.name == "Garage Cars");
            if (cars == null) m_map.Categories.Add(cars = new Category("Garage Cars"));
            cars.list.Add(new WeightedPrefab { name = car.name, prefab = car });
        }

        void BuildGarage()
        {
            Garage g = Dialog<Garage>("GarageUI");
            g.gameObject.AddComponent<PlayMakerFSM>();
            Transform t = g.transform;
            g.m_coinText = Add<Text>("Coins", t);
            g.m_selectedCarNameText = Add<Text>("CarName", t);
            g.m_buyMessageText = Add<Text>("BuyMessage", t);
            g.m_buyText = Add<Text>("BuyPrice", t);
            g.m_buyButton = Add<Button>("Buy", t);
            g.m_buyColorizerButton = Add<Button>("BuyColorizer", t);
            g.m_buyColorizerText = Add<Text>("BuyColorizerText", t);
            g.m_ColorSwatch = Add<Image>("Swatch", t);
            g.m_ColorHue = Add<Slider>("Hue", t);
            g.m_ColorSaturation = Add<Slider>("Saturation", t);
            g.m_ColorValue = Add<Slider>("Value", t);
            for (int i = 0; i < 4; i++) g.m_skinThumbs.Add(Add<SkinThumbController>("Thumb" + i, t));
            g.CarSelectScrollRect = SnapScroll(t);
            g.m_selectedCarParent = Node("SelectedCar", t).transform;
            GameObject cell = Node("CarCell", Holder.transform);
            ((RectTransform)cell.transform).sizeDelta = new Vector2(200, 200);
            SignalButton("Button", cell.transform, "kCarSelect_SelectCar");
            g.CarSelectCellPrefab = cell;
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
        public void BuyingALockedCarGoesThroughTheStoreWhichAnswersUnpaid()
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

            g.OnBuyButtonPressed();
            EngineHost.Frames(2);
            Assert.Equal(1f, Body(tank).GetFloat("_Grey"));
            Assert.Equal("TurnOnPriceToPay", fsm.ReceivedEvents.Last());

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
            GameObject prefab = new GameObject("Car_Garage");
            prefab.transform.SetParent(Holder.transform);
            GameObject body = new GameObject("Body");
            body.transform.SetParent(prefab.transform);
            body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Car"));
            prefab.AddComponent<GarageCarController2>().m_colorizableStuff.Add(body);
            GarageCarController2 car = ((GameObject)Object.Instantiate(prefab)).GetComponent<GarageCarController2>();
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
