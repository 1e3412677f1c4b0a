/*
 * Tracks which first-time tutorials the player has seen and gates gameplay and dialogs on them.
 * Flags are stored as strings in the GameInfo inventory category FTUECategory and count as seen
 * only when equal to true.ToString(). The game and special flags are cached in Awake; weapon
 * unlock and upgrade flags are read on demand. Until the game tutorial is complete, Awake and
 * OnStartGame switch off traffic and AI spawning, and CompleteGameFTUE switches them back on.
 * Upgrade notification keys combine a prefix, the weapon id and a level number, and the check and
 * the marker build the same key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class FTUEManager : MonoBehaviour
    {
        /// <summary>
        /// These are key names inside FTUECategory. Weapon keys append an underscore and an id,
        /// category or level.
        /// </summary>
        public const string kHasSeenGameFTUE = "HasSeenGameFTUE";
        public const string kHasSeenSpecialFTUE = "HasSeenSpecialFTUE";
        public const string kHasSeenWeaponUnlockFTUE = "HasSeenWeaponUnlockFTUE";
        public const string kHasSeenWeaponUpgradeFTUE = "HasSeenWeaponUpgradeFTUE";
        public const string kHasSeenForceWeaponUpgradeFTUE = "HasSeenForceWeaponUpgradeFTUE";
        public const string kHasNewCarNotification = "HasNewCarNotification";

        /// <summary>
        /// Cached from storage in Awake and updated by the Complete methods. ResetFTUE does not
        /// change them.
        /// </summary>
        bool hasSeenGameFTUE;
        bool hasSeenSpecialFTUE;

        public bool HasSeenGameFTUE
        {
            get { return hasSeenGameFTUE; }
        }
        public bool HasSeenSpecialFTUE
        {
            get { return hasSeenSpecialFTUE; }
        }

        void Awake()
        {
            string hasSeenGameFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", kHasSeenGameFTUE);
            // Any stored value other than true.ToString() reads as not seen.
            hasSeenGameFTUE = hasSeenGameFTUEString == true.ToString();
            string hasSeenSpecialFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", kHasSeenSpecialFTUE);
            hasSeenSpecialFTUE = hasSeenSpecialFTUEString == true.ToString();

            // Traffic, AI and stats stay off, and the weapon pickup spawner stops and offers only
            // weapon pickups, until CompleteGameFTUE reverses each of these.
            if (!hasSeenGameFTUE)
            {
                EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = false;
                EchoServiceLocator.singleton.AiSpawner.m_SpawnAi = false;
                EchoServiceLocator.singleton.StatsManager.RecordStats = false;

                var prefabMap = EchoServiceLocator.singleton.PrefabMap as PrefabMap;
                if(prefabMap != null)
                {
                    var weaponPickupSpawner =prefabMap.GetComponentInChildren<WeaponPickupSpawner>();
                    weaponPickupSpawner.OnDisableWeaponSpawn();
                    weaponPickupSpawner.SetOnlyWeaponPickups(true);
                }
            }

            EchoSignalManager.Instance.SubscribeToSignal("StartGame", OnStartGame);
        }

        void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", OnStartGame);
        }

        void OnStartGame()
        {
            // The game tutorial takes precedence, so the special-weapon dialog can only show once
            // the game tutorial is complete.
            if (ShouldShowGameFTUE()) {
                // While SpawnFodder is false, EndlessFodderSpawner keeps its marker a full range
                // ahead of the player, so traffic resumes from there when the tutorial ends.
                EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = false;
                EchoServiceLocator.singleton.AiSpawner.m_SpawnAi = false;
                VelvaLia.UIManager.singleton.ShowDialog("FTUEGameDragDialog", null);
            } else if (ShouldShowSpecialFTUE()) {
                VelvaLia.UIManager.singleton.ShowDialog("FTUEGameFireSpecialDialog", null);
            }
        }

        public bool ShouldShowGameFTUE()
        {
            return !hasSeenGameFTUE;
        }

        public bool ShouldShowSpecialFTUE()
        {
            // Also requires the player car's PlayerWeaponManager to report the special weapon as
            // unlocked.
            return !hasSeenSpecialFTUE && EchoServiceLocator.singleton.PlayerCar.GetComponent<PlayerWeaponManager>().IsSpecialUnlocked;
        }

        /// <summary>
        /// Persists the flag, then re-enables everything Awake disabled. Also restarts the AI
        /// spawner's timer and enables the HUD pause button.
        /// </summary>
        public void CompleteGameFTUE()
        {
            hasSeenGameFTUE = true;
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", kHasSeenGameFTUE, true.ToString());
            EchoServiceLocator.singleton.SocialManager.ReportTutorialAchievementProgress();

            EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = true;
            EchoServiceLocator.singleton.AiSpawner.m_SpawnAi = true;
            EchoServiceLocator.singleton.AiSpawner.ResetTimeSinceStart();
            EchoServiceLocator.singleton.StatsManager.RecordStats = true;
            ((InGameHudInputHandler)EchoServiceLocator.singleton.InGameHud).EnablePauseButton(true);

            var prefabMap = EchoServiceLocator.singleton.PrefabMap as PrefabMap;
            WeaponPickupSpawner weaponPickupSpawner = prefabMap.GetComponentInChildren<WeaponPickupSpawner>();
            weaponPickupSpawner.OnEnableWeaponSpawn();
            weaponPickupSpawner.SetOnlyWeaponPickups(false);
        }

        public void CompleteSpecialFTUE()
        {
            hasSeenSpecialFTUE = true;
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", kHasSeenSpecialFTUE, true.ToString());            
        }

        public void CompleteForceWeaponUpgradeFTUE()
        {
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", kHasSeenForceWeaponUpgradeFTUE, true.ToString());
        }

        /// <summary>
        /// Clears only the stored category; the cached flags keep their values until the next
        /// Awake.
        /// </summary>
        public void ResetFTUE()
        {
            EchoServiceLocator.singleton.GameInfo.ClearInventoryCategory("FTUECategory");
        }

        /// <summary>
        /// Stores the weapon's unlock flag under its manifest Id, then swaps TitleUI for the
        /// new-weapon dialog and closes both popup menus. Returns false without changes when no
        /// weapon qualifies.
        /// </summary>
        public bool TryShowNewWeaponFTUE()
        {
            WeaponManifest weaponManifest = GetNewWeaponManifestRequiringFTUE();
            if (weaponManifest != null)
            {
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", kHasSeenWeaponUnlockFTUE + "_" + weaponManifest.Id, true.ToString());
                VelvaLia.UIManager.singleton.SwapDialogs("FTUENewWeaponDialog", "TitleUI", weaponManifest);
                VelvaLia.UIManager.singleton.CloseDialog("PopupMenuLeft");
                VelvaLia.UIManager.singleton.CloseDialog("PopupMenuRight");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the upgrade dialog for the first weapon in the notification list, until
        /// CompleteForceWeaponUpgradeFTUE stores the one global flag. This method never sets that
        /// flag itself.
        /// </summary>
        public bool TryShowForceWeaponUpgradeFTUE()
        {
            var weaponsWithUpgradeFTUENotifications = GetWeaponsWithUpgradeFTUENotifications();
            if (weaponsWithUpgradeFTUENotifications.Count > 0)
            {
                bool hasSeenWeaponUpgradeFTUE = false;
                string hasSeenWeaponUpgradeFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", kHasSeenForceWeaponUpgradeFTUE);
                hasSeenWeaponUpgradeFTUE = hasSeenWeaponUpgradeFTUEString == true.ToString();
                if (!hasSeenWeaponUpgradeFTUE)
                {
                    VelvaLia.UIManager.singleton.ShowDialog("FTUEWeaponUpgradeDialog", EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponsWithUpgradeFTUENotifications[0]));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first qualifying DropRateItems entry: its pickup has an AmmoPickupComp, its
        /// unlock flag is unset, and its drop rate is above 0 at the player's level but 0 or less
        /// at level 1.
        /// </summary>
        private WeaponManifest GetNewWeaponManifestRequiringFTUE()
        {
            int playerLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

            var weaponPickupSpawner = (EchoServiceLocator.singleton.PrefabMap as PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
            for (int i = 0; i < weaponPickupSpawner.DropRateItems.Length; ++i)
            {
                var ammoPickupComp = weaponPickupSpawner.DropRateItems[i].PickupPrefab.GetComponent<AmmoPickupComp>();
                if (ammoPickupComp != null)
                {
                    string weaponFTUEKey = kHasSeenWeaponUnlockFTUE + "_" + ammoPickupComp.Category;
                    string hasSeenWeaponUnlockFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", weaponFTUEKey);
                    bool hasSeenWeaponUnlockFTUE = false;
                    hasSeenWeaponUnlockFTUE = hasSeenWeaponUnlockFTUEString == true.ToString();
                    if (!hasSeenWeaponUnlockFTUE)
                    {
                        float weaponDropRate = weaponPickupSpawner.DropRateItems[i].GetDropRate(playerLevel);
                        // Example: an entry with rate 0 at level 1 and 0.2 at level 5 qualifies
                        // for a level-5 player. An entry that already drops at level 1 never does.
                        if (weaponDropRate > 0.0f)
                        {
                            weaponDropRate = weaponPickupSpawner.DropRateItems[i].GetDropRate(1.0f);
                            if (weaponDropRate <= 0.0f)
                            {
                                return EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(ammoPickupComp.Category);
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns inventory indices, not ids, of unlocked weapons that have an unseen
        /// notification. The initial capacity of 5 does not limit the count.
        /// </summary>
        public List<int> GetWeaponsWithUpgradeFTUENotifications()
        {
            List<int> weaponList = new List<int>(5);
            var GameInfo = EchoServiceLocator.singleton.GameInfo;
            for (int weaponIndex = 0; weaponIndex < EchoServiceLocator.singleton.InventoryManager.GetWeaponCount(); ++weaponIndex)
            {
                WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponIndex);
                if (GameInfo.GetWeaponUnlocked(weaponManifest.Id))
                {
                    // This level-0 key covers the notification shown before any upgrade is
                    // unlocked.
                    string weaponFTUEKey = kHasSeenWeaponUpgradeFTUE + "_" + weaponManifest.Id + "_" + 0;
                    string hasSeenWeaponUpgradeFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", weaponFTUEKey);
                    bool hasSeenWeaponUpgradeFTUE = false;
                    hasSeenWeaponUpgradeFTUE = hasSeenWeaponUpgradeFTUEString == true.ToString();
                    // A weapon qualifies here while its level-0 key is unset and upgrade level 1
                    // is still locked.
                    if (!hasSeenWeaponUpgradeFTUE && !GameInfo.GetWeaponUnlocked(weaponManifest.Id, 1))
                    {
                        weaponList.Add(weaponIndex);
                    }
                    else
                    {
                        // Otherwise the weapon qualifies for the next level, weaponLevel + 1, if
                        // that key is unset, a level above it exists, and TotalCoins covers its
                        // cost. Example: at level 2 with 5 levels and a cost of 300, suffix _3 is
                        // checked, and 400 coins qualifies.
                        int weaponLevel = GameInfo.GetWeaponLevel(weaponManifest.Id);
                        weaponFTUEKey = kHasSeenWeaponUpgradeFTUE + "_" + weaponManifest.Id + "_" + (weaponLevel + 1);
                        hasSeenWeaponUpgradeFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", weaponFTUEKey);
                        hasSeenWeaponUpgradeFTUE = hasSeenWeaponUpgradeFTUEString == true.ToString();
                        if (!hasSeenWeaponUpgradeFTUE && weaponManifest.GetNumberUpgradeLevels() > (weaponLevel + 1))
                        {
                            int upgradeCost = weaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeCost;
                            int coins = GameInfo.GetRequiredInfoItemInt("TotalCoins");
                            if (upgradeCost <= coins)
                            {
                                weaponList.Add(weaponIndex);
                            }
                        }
                    }
                }
            }

            return weaponList;
        }

        /// <summary>
        /// Repeats the branch test of GetWeaponsWithUpgradeFTUENotifications to choose the same
        /// key, then stores it, so the notification just seen is not reported again.
        /// </summary>
        public void SetHasSeenWeaponUpgradeFTUENotification(int weaponIndex)
        {
            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponIndex);

            var GameInfo = EchoServiceLocator.singleton.GameInfo;
            string weaponFTUEKey = kHasSeenWeaponUpgradeFTUE + "_" + weaponManifest.Id + "_" + 0;
            string hasSeenWeaponUpgradeFTUEString = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", weaponFTUEKey);
            bool hasSeenWeaponUpgradeFTUE = false;
            hasSeenWeaponUpgradeFTUE = hasSeenWeaponUpgradeFTUEString == true.ToString();
            if (!hasSeenWeaponUpgradeFTUE && !GameInfo.GetWeaponUnlocked(weaponManifest.Id, 1))
            {
                GameInfo.AddInventoryItemToCategory("FTUECategory", weaponFTUEKey, true.ToString());
            }
            else
            {
                int weaponLevel = GameInfo.GetWeaponLevel(weaponManifest.Id);
                weaponFTUEKey = kHasSeenWeaponUpgradeFTUE + "_" + weaponManifest.Id + "_" + (weaponLevel + 1);
                GameInfo.AddInventoryItemToCategory("FTUECategory", weaponFTUEKey, true.ToString());
            }
        }
    }
}
