/*
 * Maps the game's in-app purchases onto store product IDs and applies their rewards. The product
 * IDs are built from a shared bundle prefix plus a fixed suffix, and they are registered with the
 * purchasing configuration. When a purchase result comes in, its ID is parsed back to pick the
 * reward: lives, a coin doubler flag, coins, loot boxes or a vehicle in the player's inventory.
 * Every result is also broadcast as a signal to listeners. Start waits for the inventory manager
 * to finish initializing before running the base startup, because vehicle products are built from
 * its car manifest list. Public helpers rebuild the same IDs to buy items, read prices, check
 * availability and check ownership.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;

using VelvaLia;

namespace Echo
{
    public class EchoEconomyManager : TaldevanEconomyManager
    {
        //------------------------------------------------------------
        //
        // Protected
        //------------------------------------------------------------
        protected static string kBundleID = "biz.velvalia.cvb";
        /// <summary>
        /// Suffixes appended to kBundleID. ProcessPurchasedProduct matches incoming IDs against
        /// these same strings, so changing one changes both the registered IDs and how purchases
        /// are recognised.
        /// </summary>
        protected static string kEnergyRefill = ".energy.refill";
        protected static string kCoinDoubler = ".coin.doubler";
        protected static string kCoins = ".coins";
        protected static string kLootBox = ".lootbox";
        protected static string kVehicle = ".vehicle";
        protected static string kUnlock = ".unlock";

        /// <summary>
        /// Each entry becomes its own consumable product, and GetPurchasableCoinAmounts returns
        /// this same array, so the amounts shown to callers are exactly the registered ones.
        /// </summary>
        protected int[] mCoinAmounts = new int[] { 1000, 2500, 7500, 20000 };

	    /// <summary>
	    /// The only loot box quantity that Initialize registers with the store.
	    /// </summary>
	    protected const int LOOT_BOX_PURCHASE_QUANTITY = 5;

        protected static string GetEnergyRefillProductID()
        {
            return kBundleID + kEnergyRefill;
        }

        protected static string GetCoinDoublerProductID()
        {
            return kBundleID + kCoinDoubler;
        }

        /// <summary>
        /// The amount goes after a final period so that GetProductAmount can read it back, e.g.
        /// 2500 gives kBundleID + ".coins.2500", and parsing after the last period returns 2500.
        /// </summary>
        protected static string GetCoinsProductID(int amount)
        {
            return kBundleID + kCoins + "." + amount.ToString();
        }

	    /// <summary>
	    /// Same layout as the coin IDs: the quantity is the last period-separated part, and
	    /// GetProductAmount reads it back when the purchase is processed.
	    /// </summary>
	    protected static string GetLootBoxProductID(int amount = LOOT_BOX_PURCHASE_QUANTITY)
	    {
		    return kBundleID + kLootBox + "." + amount.ToString();
	    }

        /// <summary>
        /// The vehicle ID is lower-cased inside the product ID, e.g. "Rally" gives kBundleID +
        /// ".vehicle.rally.unlock"; GetVehicleCodeNameFromVehicleID later restores the original
        /// casing from the manifests.
        /// </summary>
        protected static string GetVehicleUnlockProductID(string vehicleID)
        {
            return kBundleID + kVehicle + "." + vehicleID.ToLower() + kUnlock;
        }

        // Strip the kBundleID + kVehicle prefix and the trailing suffix to get the vehicleID
        protected static string GetVehicleIDFromProductID(string productID)
        {
            string vehicleID = productID;

            // The trailing period is included so the remainder starts directly at the vehicle ID.
            string kCompare = kBundleID + kVehicle + ".";
            if(vehicleID.StartsWith(kCompare))
            {
                vehicleID = vehicleID.Substring(kCompare.Length);
            }

            // The vehicle ID is taken as everything before the next period, e.g. "rally.unlock"
            // has its period at index 5, which gives "rally".
            int periodIndex = vehicleID.IndexOf('.');
            int endSubStringIndex = (periodIndex != -1) ? periodIndex : vehicleID.Length - 1;
            vehicleID = vehicleID.Substring(0, endSubStringIndex);

            return vehicleID;
        }

        /// <summary>
        /// Returns the manifest's CodeName whose lower-cased form equals vehicleID, or an empty
        /// string when none matches. Callers treat an empty result as failure.
        /// </summary>
        protected static string GetVehicleCodeNameFromVehicleID(string vehicleID)
        {
            string codeName = string.Empty;
            List<CarManifest> manifests = EchoServiceLocator.singleton.InventoryManager.GetListOfAvailableCarManifests();
            // The loop stops as soon as codeName is non-empty, so the first matching manifest
            // wins.
            for( int i = 0; i < manifests.Count && (codeName.Length == 0); i++ )
            {
                CarManifest manifest = manifests[i];
                if( manifest.CodeName.ToLower() == vehicleID ) 
                {
                    codeName = manifest.CodeName;
                }
            }
            return codeName;
        }

        /// <summary>
        /// Polls once per frame until the inventory manager exists and reports initialized, then
        /// runs the base startup as a nested coroutine.
        /// </summary>
        protected override IEnumerator Start()
        {
            while(EchoServiceLocator.singleton.InventoryManager == null ||
                    EchoServiceLocator.singleton.InventoryManager.IsInitialized() == false)
                yield return null;

            yield return StartCoroutine(base.Start());
        }

        /// <summary>
        /// Registers every product before handing the builder to the base class: one energy refill,
        /// one coin doubler, one product per coin amount, one loot box quantity and one unlock per
        /// available car manifest.
        /// </summary>
        protected override void Initialize(ConfigurationBuilder builder)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("EchoEconomyManager Initialize");
            }

            // Add Energy Refill and Coin Doubler products
            builder.AddProduct(GetEnergyRefillProductID(), ProductType.Consumable);
            // Registered as non-consumable, so the store can report it as owned later, which
            // IsCoinDoublerOwned relies on.
            builder.AddProduct(GetCoinDoublerProductID(), ProductType.NonConsumable);

            // Add Coin amounts
            foreach(int amount in mCoinAmounts)
            {
                builder.AddProduct(GetCoinsProductID(amount), ProductType.Consumable);
            }

            // Add Loot Box amounts
		    builder.AddProduct(GetLootBoxProductID(LOOT_BOX_PURCHASE_QUANTITY), ProductType.Consumable);

            // Add vehicle unlocking products
            List<CarManifest> manifests = EchoServiceLocator.singleton.InventoryManager.GetListOfAvailableCarManifests();
            // One non-consumable unlock per manifest, keyed by the lower-cased CodeName through
            // GetVehicleUnlockProductID.
            foreach (CarManifest manifest in manifests)
            {
                builder.AddProduct(
                    GetVehicleUnlockProductID(manifest.CodeName),
                    ProductType.NonConsumable);
            }

            // Runs last, so the base receives the builder with all game products already added.
            base.Initialize(builder);
        }

        /// <summary>
        /// The first matching branch decides the reward: the exact suffixes for energy refill and
        /// coin doubler are checked first, then substring matches for coins, loot boxes and
        /// unlocks. Rewards are granted only when success is true, but the matching signal is
        /// emitted either way so that listeners also hear about failures. An ID that matches no
        /// branch grants nothing and emits no signal.
        /// </summary>
        protected override void ProcessPurchasedProduct(Product purchasedProduct, bool success)
        {
            string productID = purchasedProduct.definition.id;

            if (Debug.isDebugBuild)
            {
                Debug.Log(string.Format("EchoEconomyManager ProcessPurchasedProduct({0}, {1})", productID, success));
            }

            // Process purchased energy refill
            if (productID.EndsWith(kEnergyRefill))
            {
                // A failed refill still falls through to the signal below, carrying false.
                if (success)
                {
                    EchoServiceLocator.singleton.GameInfo.RefillLives();
                }

                // Inform interested parties of the purchase
                EchoSignalManager.Instance.EmitSignal<bool>("PurchasedEnergyRefill", success);
            }
            // Process purchasing a Coin Doubler
            else if (productID.EndsWith(kCoinDoubler))
            {
                if (success)
                {
                    EchoServiceLocator.singleton.GameInfo.SetInfoItem("CoinDoubler", "1");
                }

                // Inform interested parties of the purchase
                EchoSignalManager.Instance.EmitSignal<bool>("PurchasedCoinDoubler", success);
            }
            // Process purchased coins
            else if (productID.Contains(kCoins))
            {
                // The amount is parsed even on failure so the signal can report it.
                int amount = GetProductAmount(productID);

                if (success)
                {
                    // Grab current player coins
                    int playerCoins = EchoServiceLocator.singleton.GameInfo.GetRequiredInfoItemInt("TotalCoins");

                    // Add amount to the player coins
                    int amountToSet = amount + playerCoins;

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log(string.Format("EchoEconomyManager ProcessPurchasedProduct: {0} + {1} = {2}", playerCoins, amount, amountToSet));
                    }

                    // The new total is the stored total plus the purchased amount, e.g. 1200 held
                    // plus 2500 bought stores "3700".
                    EchoServiceLocator.singleton.GameInfo.SetInfoItem("TotalCoins", amountToSet.ToString());
                }

                EchoSignalManager.Instance.EmitSignal<bool, int>("PurchasedCoins", success, amount);
            }
            // Process purchased Loot Box
            else if (productID.Contains(kLootBox))
            {
			    // With the registered loot box ID this parses to LOOT_BOX_PURCHASE_QUANTITY. An
			    // unparsable suffix falls back to 1.
			    int amount = GetProductAmount(productID);
			    if (success)
			    {
				    // Adds one box per unit of the parsed amount, one inventory call each.
				    for(int i = 0; i < amount; ++i)
				    {
					    EchoServiceLocator.singleton.GameInfo.AddLootBoxToPlayerInventory("Standard_LB");
				    }
			    }

                EchoSignalManager.Instance.EmitSignal<bool, int>("PurchasedLootBoxSuccess", success, amount);
            }
            // Process purchase of vehicle unlock
            else if (productID.Contains(kUnlock))
            {
                // The parsed ID is lower-case, as built by GetVehicleUnlockProductID.
                string vehicleID = GetVehicleIDFromProductID(productID);
                if (vehicleID.Length > 0)
                {
                    // Need to use the proper vehicle name when adding to inventory
                    // Iterate through the vehicle manifests. Match manifest.codeName.ToLower() to the vehicleID parsed from our productID
                    string codeName = GetVehicleCodeNameFromVehicleID(vehicleID);
                    // An empty code name means no manifest matched; the else branch then still
                    // emits the signal, with an empty name.
                    if (codeName.Length > 0)
                    {
                        if (success)
                        {
                            if (Debug.isDebugBuild)
                            {
                                Debug.Log(string.Format("EchoEconomyManager ProcessPurchasedProduct: PASS. Unlocked vehicle '{0}'.", codeName));
                            }

                            // The manifest's original-case code name is used as both the key and
                            // the value of the inventory entry.
                            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("kPlayerCarsCategory", codeName, codeName);
                        }

                        // Inform interested parties of the purchase
                        EchoSignalManager.Instance.EmitSignal<bool, string>("PurchaseVehicleUnlock", success, codeName);
                    }
                    else
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(string.Format("EchoEconomyManager ProcessPurchasedProduct: FAIL. Couldn't find vehicle codeName '{0}' using product '{1}'.", vehicleID, productID));
                        }

                        // Inform interested parties of the purchase
                        EchoSignalManager.Instance.EmitSignal<bool, string>("PurchaseVehicleUnlock", success, string.Empty);
                    }
                }
                else
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log(string.Format("EchoEconomyManager ProcessPurchasedProduct: FAIL. Couldn't find vehicle ID for product '{0}'.", productID));
                    }

                    // Inform interested parties of the purchase
                    EchoSignalManager.Instance.EmitSignal<bool, string>("PurchaseVehicleUnlock", success, string.Empty);
                }
            }

            // The purchase sound plays only when m_restoringPurchases is false.
            if(m_restoringPurchases == false)
            {
                EchoServiceLocator.singleton.SoundManager.PlayClip("Successful IAP", 128, 1.0f, false, true, true, true);
            }
        }

        //------------------------------------------------------------
        //
        // PurchaseProduct Methods
        //------------------------------------------------------------
        public bool PurchaseEnergyRefill()
        {
            string productID = GetEnergyRefillProductID();
            // The bool result comes straight from the base PurchaseProduct. The other Purchase
            // methods below follow the same pattern with their own product IDs.
            return PurchaseProduct(productID);
        }

        public bool PurchaseCoinDoubler()
        {
            string productID = GetCoinDoublerProductID();
            return PurchaseProduct(productID);
        }

        public bool PurchaseCoins(int amount)
        {
            string productID = GetCoinsProductID(amount);
            return PurchaseProduct(productID);
        }

	    /// <summary>
	    /// Only the amount equal to LOOT_BOX_PURCHASE_QUANTITY matches a product that Initialize
	    /// registered.
	    /// </summary>
	    public bool PurchaseLootBox(int amount = 5)
	    {
		    string productID = GetLootBoxProductID(amount);
		    return PurchaseProduct(productID);
	    }

        public bool PurchaseVehicleUnlock(string vehicleID)
        {
            string productID = GetVehicleUnlockProductID(vehicleID);
            return PurchaseProduct(productID);
        }

        /// <summary>
        /// Reads the text after the last period as an integer, e.g. ".lootbox.5" gives 5. When that
        /// text is not a number, such as the "refill" ending of the energy product, it logs in
        /// debug builds and returns 1.
        /// </summary>
        public int GetProductAmount(string productID)
        { 
            string temp = productID.Substring(productID.LastIndexOf('.') + 1);
            int amount = 1;
            // TryParse overwrites amount even when it fails, so the fallback value is the explicit
            // return 1 below.
            if (int.TryParse(temp, out amount))
            {
                return amount;
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log(
                    string.Format("EchoEconomyManager GetProductAmount: FAIL. Parsing '{0}' found no amount. Defaulting to 1.",
                    productID));
            }

            return 1;
        }

        //------------------------------------------------------------
        //
        // Coin Doubler Methods
        //------------------------------------------------------------
        public string GetCoinDoublerPrice()
        {
            string productID = GetCoinDoublerProductID();
            return GetProductPrice(productID);
        }

        /// <summary>
        /// Checks the locally saved flag first. Otherwise it asks the store whether the product is
        /// owned, and if so saves the flag, so later calls stop at the local check.
        /// </summary>
        public bool IsCoinDoublerOwned()
        {
            // Only a stored value of exactly 1 counts as owned here.
            int value = EchoServiceLocator.singleton.GameInfo.GetRequiredInfoItemInt("CoinDoubler");
            if (value == 1)
                return true;

            string productID = GetCoinDoublerProductID();
            if (IsProductOwned(productID))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("EchoEconomyManager IsCoinDoublerOwned() Added to user's inventory");
                }

                EchoServiceLocator.singleton.GameInfo.SetInfoItem("CoinDoubler", "1");
                return true;
            }

            return false;
        }

        public int[] GetPurchasableCoinAmounts()
        {
            return mCoinAmounts;
        }

        public string GetCoinsPrice(int amount)
        {
            string productID = GetCoinsProductID(amount);
            return GetProductPrice(productID);
        }

        //------------------------------------------------------------
        //
        // Vehicle Unlock Methods
        //------------------------------------------------------------
        public bool IsVehicleUnlockAvailableToPurchase(string vehicleID)
        {
            string productID = GetVehicleUnlockProductID(vehicleID);
            return IsProductAvailableToPurchase(productID);
        }

        /// <summary>
        /// Checks the local car inventory first. When the car is missing locally but the store
        /// reports the unlock as owned, the car is added to the inventory and the method returns
        /// true.
        /// </summary>
        public bool IsVehicleUnlocked(string vehicleID)
        {
            bool carAlreadyinInventory = EchoServiceLocator.singleton.GameInfo.IsKeyInInventory("kPlayerCarsCategory", vehicleID);
            if (carAlreadyinInventory == true)
            {
                return true;
            }

            string productID = GetVehicleUnlockProductID(vehicleID);
            if (IsProductOwned(productID))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(string.Format("EchoEconomyManager IsVehicleUnlocked({0}) Add purchased car to user's inventory.", vehicleID));
                }

                // The entry is added under the vehicleID exactly as passed in, whereas
                // ProcessPurchasedProduct adds it under the manifest's CodeName.
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("kPlayerCarsCategory", vehicleID, vehicleID);
                return true;
            }

            return false;
        }

        public string GetVehicleUnlockPrice(string vehicleID)
        {
            string productID = GetVehicleUnlockProductID(vehicleID);
            return GetProductPrice(productID);
        }

        //------------------------------------------------------------
        //
        // Loot Box Methods
        //------------------------------------------------------------
	    public bool IsLootBoxAvailableToPurchase(int amount = LOOT_BOX_PURCHASE_QUANTITY)
	    {
		    string productID = GetLootBoxProductID(amount);
		    return IsProductAvailableToPurchase(productID);
	    }

	    public string GetLootBoxPrice(int amount = LOOT_BOX_PURCHASE_QUANTITY)
	    {
		    string productID = GetLootBoxProductID(amount);
		    return GetProductPrice(productID);
	    }

        //------------------------------------------------------------
        //
        // Show/Hide Processing UI
        //------------------------------------------------------------
        protected override void ShowProcessingUI()
	    {
            if(Debug.isDebugBuild)
            {
                Debug.Log("EchoEconomyManager ShowProcessingUI()");
            }

            // Disable input
            LoadingUISpinner spinner = UIManager.singleton.
                                        ShowDialog("LoadingDialog") as LoadingUISpinner;
            // The spinner stays up until the state machine reaches PurchaseCompleteState, which
            // HideProcessingUI enters. The dialog must be a LoadingUISpinner for the cast to yield
            // a usable object.
            spinner.ShowUntilState = "PurchaseCompleteState";
            // Moves the dialog to the end of its sibling list so it draws above other UI.
            spinner.transform.SetAsLastSibling();
            UIManager.singleton.DisableInput();
	    }

	    protected override void HideProcessingUI()
	    {
            // Ends the processing UI started by ShowProcessingUI: entering PurchaseCompleteState
            // releases the spinner, and input is then re-enabled.
            if(Debug.isDebugBuild)
            {
                Debug.Log("EchoEconomyManager HideProcessingUI()");
            }

            // Exit purchase complete state
            EchoSignalManager.Instance.EmitSignal<string>("EnterState", "PurchaseCompleteState");

            // Enable input
            UIManager.singleton.EnableInput();
	    }
    }
}
