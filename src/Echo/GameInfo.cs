/*
 * Keeps the player's saved progress and the current run's session values, and gives typed getters
 * and setters for both. Saved data lives in a GPData object. Load reads it from a file under
 * Application.persistentDataPath, and Save writes it back as pretty-printed JSON passed through
 * SimpleXOREncryption; most setters call Save straight away, and OnDestroy saves once more. Init
 * runs from Awake and Reset; it loads first and only then adds missing defaults, so stored values
 * win. Update runs two timers stored as DateTime.ToBinary strings, one for life regeneration and
 * one for the daily gift, while loot boxes, inventory and weapon levels go through the same
 * GPData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.IO;


namespace Echo
{
    public class GameInfo : MonoBehaviour
    {
        /// <summary>
        /// Every name in its Items is added to the player cars category on each Init; it must be
        /// assigned, since Items is iterated with no null check.
        /// </summary>
        public InventoryManifest m_initCarUnlocks = null;
        /// <summary>
        /// Joined straight onto Application.persistentDataPath, so the leading slash is the path
        /// separator.
        /// </summary>
        public const string kUserBlobSaveFile = "/user_blob.json";

        /// <summary>
        /// The keys below name inventory categories inside GPData.generalInventory, not entries in
        /// gameInfo.
        /// </summary>
        public const string kPlayerCarsCategory = "kPlayerCarsCategory";
        public const string kCarSkinsCategory = "kCarSkinsCategory";
        public const string kCarColorizerCategory = "CarColorizerCategory";
        public const string kMissionsCategory = "MissionsCategory";
        public const string kFTUECategory = "FTUECategory";

        /// <summary>
        /// Persisted state; Load replaces it wholesale, so any reference held elsewhere goes stale
        /// after Reset.
        /// </summary>
        private GPData gpData;
        /// <summary>
        /// Per-run values that are never saved; Init resets most of its fields.
        /// </summary>
        private SessionData sData = new SessionData();

        #region Lives
        /// <summary>
        /// Lives are clamped to 0..MAX_LIVES by IncrementLives and DecrementLives, and regeneration
        /// in Update stops once this count is reached.
        /// </summary>
        public const int MAX_LIVES = 7;
        public const int LIVES_EARNED_TIME = 600;//time in seconds
        /// <summary>
        /// Upper bound of the level search in GetWeaponUnlockLevel, and its fallback result.
        /// </summary>
        public const int MAX_PLAYER_LEVEL = 50;

        #endregion Lives

        #region Daily Gift
        /// <summary>
        /// 86400 seconds. It is both the wait between gifts and the grace window in which a claim
        /// still extends the streak.
        /// </summary>
        public const int DAILY_GIFT_DELAY = 24 * 3600;
        /// <summary>
        /// Indexed by the consecutive-gift streak and capped at the last entry, so a streak of 0
        /// pays 5 and a streak of 7 pays 25.
        /// </summary>
        protected int[] DailyGiftRewards = new int[] { 5, 10, 15, 20, 25 };
        /// <summary>
        /// Set by Update when the gift time has passed and cleared by ShowDailyGiftDialog; while it
        /// is true, Update stops checking the gift timer.
        /// </summary>
        public bool NeedToShowDailyGiftDialog { get; set; }
        #endregion Daily Gift

        /// <summary>
        /// The shape LitJson maps the save file to and from, so renaming these public fields
        /// changes the file format.
        /// </summary>
        public class GPData
        {
            /// <summary>
            /// Flat key/value store for counters and timestamps; all values are strings and are
            /// parsed on read.
            /// </summary>
            public Dictionary<string, string> gameInfo = new Dictionary<string, string>();
            /// <summary>
            /// A plain list, so the same loot box name can appear more than once; OpenLootBox
            /// removes one entry per opening.
            /// </summary>
            public List<string> lootBoxes = new List<string>();
            /// <summary>
            /// Maps a weapon id to its own key/value map, which currently holds only kWeaponLevel.
            /// </summary>
            public Dictionary<string, Dictionary<string, string>> weaponInfo = new Dictionary<string, Dictionary<string, string>>();
            /// <summary>
            /// Maps a category name to a key/value map; AddInventoryItemToCategory creates
            /// categories on demand.
            /// </summary>
            public Dictionary<string, Dictionary<string, string>> generalInventory = new Dictionary<string, Dictionary<string, string>>();
        }




        /// <summary>
        /// Keys into gpData.gameInfo; Init gives most of them a default value.
        /// </summary>
        public const string kLives = "Lives";
        public const string kNextEarnedLife = "NextEarnedLife";
        public const string kCoinDoubler = "CoinDoubler";
        public const string kTotalCoins = "TotalCoins";
        public const string kTotalGoldBars = "TotalGoldBars";
        public const string kHighScore = "HighScore";
        /// <summary>
        /// Init's default for this key is "Roadster", while the car automatically added to the
        /// inventory is "Spectre".
        /// </summary>
        public const string kPlayerCar = "PlayerCar";
        public const string kPlayerCarSkin = "PlayerCarSkin";
        public const string kCarArmorLevel = "ArmorLevel";
        public const string kWeaponLevel = "WeaponLevel";
        public const string kCarColor = "CarColors";
        public const string kLastCarSkins = "LastCarSkins";
        public const string kCarSkinsUnlocked = "CarSkinsUnlocked";


        /// <summary>
        /// Holds a DateTime.ToBinary value as a string; "0" means no gift has been scheduled yet.
        /// </summary>
        public const string kNextDailyGift = "NextDailyGift";
        public const string kConsecutiveDailyGifts = "ConsecutiveDailyGifts";


        void Awake()
        {
            Init();
        }

        void Init()
        {
            // Must come before the defaults below. EnsureInfoItemExists only fills keys that are
            // missing, so loaded values are kept.
            Load();

            // Re-adding an existing car overwrites its value with the same name, so running this
            // on every start does no harm to the inventory.
            AddInventoryItemToCategory(kPlayerCarsCategory, "Spectre", "Spectre");
            foreach (string carName in m_initCarUnlocks.Items)
            {
                AddInventoryItemToCategory(kPlayerCarsCategory, carName, carName);
            }

            // A brand-new profile starts with full lives and the "0" sentinel for both timers,
            // which Update turns into real times on first use.
            EnsureInfoItemExists(kLives, MAX_LIVES.ToString());
            EnsureInfoItemExists(kNextEarnedLife, "0");
            EnsureInfoItemExists(kCoinDoubler, "0");
            EnsureInfoItemExists(kTotalCoins, "0");
            EnsureInfoItemExists(kTotalGoldBars, "0");
            EnsureInfoItemExists(kHighScore, "0");
            EnsureInfoItemExists(kPlayerCar, "Roadster");

            EnsureInfoItemExists(kNextDailyGift, "0");
            EnsureInfoItemExists(kConsecutiveDailyGifts, "0");

            // Session counters are cleared on every Init, including after Reset.
            sData.mCurrentScore = 0;
            sData.mCurrentCoins = 0;
            sData.mCurrentGoldBars = 0;
            sData.mTotalScore = 0;
            sData.mPlayerZ = 0;

            sData.mEnemyCount = 5;
            sData.mEnemyCountOverride = -1;

            sData.m_dayOverride = false;
            sData.m_nightOverride = false;

            // Nothing here calls Save; the seeded defaults reach disk on the next setter call or
            // on OnDestroy.
            NeedToShowDailyGiftDialog = false;
        }


        void OnDestroy()
        {
            Save();
        }




        /// <summary>
        /// Reads the whole file and decodes it with the same EncryptDecrypt call that Save uses to
        /// encode. A missing file gives an empty GPData that Init then seeds. A file that fails to
        /// decode or parse throws, since there is no catch here.
        /// </summary>
        void Load()
        {
            if (File.Exists(Application.persistentDataPath + kUserBlobSaveFile))
            {
                StreamReader sr = new StreamReader(Application.persistentDataPath + kUserBlobSaveFile);
                string data = sr.ReadToEnd();
                sr.Close();
                string dataDecrypted = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(data);
                gpData = JsonMapper.ToObject<GPData>(dataDecrypted);


                if (Debug.isDebugBuild)
                {
                    Debug.Log("GameInfo - userblob loaded: " + Application.persistentDataPath + kUserBlobSaveFile);
                }
            }
            else
            {
                gpData = new GPData();

                if (Debug.isDebugBuild)
                {
                    Debug.Log("GameInfo - userblob not found: " + Application.persistentDataPath + kUserBlobSaveFile);
                }
            }
        }

        /// <summary>
        /// Serializes gpData as JSON indented by two spaces, encodes it, and overwrites the whole
        /// file. It is called after nearly every mutation, so each setter costs one file write.
        /// </summary>
        void Save()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer = new JsonWriter(sb);
            writer.PrettyPrint = true;
            writer.IndentValue = 2;
            JsonMapper.ToJson(gpData, writer);
            string dataToEncrypt = sb.ToString();
            string encryptedData = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(dataToEncrypt);


            StreamWriter fileWriter = new StreamWriter(Application.persistentDataPath + kUserBlobSaveFile);
            fileWriter.Write(encryptedData);
            fileWriter.Close();


            if (Debug.isDebugBuild)
            {
                Debug.Log("GameInfo - userblob created: " + Application.persistentDataPath + kUserBlobSaveFile);
            }
        }

        /// <summary>
        /// Deletes the save file first, so that the Load inside Init finds nothing and starts from
        /// a fresh GPData with defaults. Unity also calls a method named Reset in the editor when
        /// the component is added or reset.
        /// </summary>
        public void Reset()
        {
            if (File.Exists(Application.persistentDataPath + kUserBlobSaveFile))
            {
                File.Delete(Application.persistentDataPath + kUserBlobSaveFile);
            }

            Init();
        }



        /// <summary>
        /// Removing and then adding has the same effect as overwriting. Every call writes the file.
        /// </summary>
        public void SetInfoItem(string desc, string value)
        {
            if (gpData.gameInfo.ContainsKey(desc))
            {
                gpData.gameInfo.Remove(desc);
            }

            gpData.gameInfo.Add(desc, value);

            Save();
        }

        /// <summary>
        /// Returns false and leaves outValue null when the key is absent.
        /// </summary>
        public bool GetInfoItem(string desc, out string outValue)
        {
            return gpData.gameInfo.TryGetValue(desc, out outValue);
        }

        /// <summary>
        /// Appends the stored value to preString. If the key is missing, preString comes back
        /// unchanged and debug builds log an error.
        /// </summary>
        public string ConcatRequiredInfoItem(string desc, string preString)
        {
            string value = string.Empty;
            string concatedString = preString;

            if (!gpData.gameInfo.TryGetValue(desc, out value))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("ERROR - Missing required Info item: " + desc);
                }
            }
            else
            {
                concatedString += value;
            }

            return concatedString;
        }

        /// <summary>
        /// A missing key yields 0. A stored value that is not an integer makes int.Parse throw.
        /// </summary>
        public int GetRequiredInfoItemInt(string desc)
        {
            string value = string.Empty;
            int output = 0;

            if (!gpData.gameInfo.TryGetValue(desc, out value))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("ERROR - Missing required Info item: " + desc);
                }
            }
            else
            {
                output = int.Parse(value);
            }

            return output;
        }

        /// <summary>
        /// Used for the timer keys, which hold DateTime.ToBinary values; a missing key yields 0,
        /// which callers treat as not scheduled.
        /// </summary>
        public long GetRequiredInfoItemLong(string desc)
        {
            string value = string.Empty;
            long output = 0;

            if (!gpData.gameInfo.TryGetValue(desc, out value))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("ERROR - Missing required Info item: " + desc);
                }
            }
            else
            {
                output = long.Parse(value);
            }

            return output;
        }


        /// <summary>
        /// Adds the default only when the key is absent and does not save.
        /// </summary>
        void EnsureInfoItemExists(string desc, string defaultValue)
        {
            string outValue = string.Empty;
            if (!gpData.gameInfo.TryGetValue(desc, out outValue))
            {
                gpData.gameInfo.Add(desc, defaultValue);
            }
        }

        /// <summary>
        /// Only changes memory; the list reaches disk on the next Save.
        /// </summary>
        public void AddLootBoxToPlayerInventory(string lootBoxName)
        {
            gpData.lootBoxes.Add(lootBoxName);
        }

        public int GetNumberOfLootBoxesInInventory()
        {
            return gpData.lootBoxes.Count;
        }

        /// <summary>
        /// Creates the category if needed, then inserts or overwrites the key. It returns the
        /// previous value, or an empty string when the key was new; OpenLootBox relies on that
        /// empty result to tell a new car from a duplicate.
        /// </summary>
        public string AddInventoryItemToCategory(string category, string key, string val)
        {
            if (!gpData.generalInventory.ContainsKey(category))
            {
                gpData.generalInventory.Add(category, new Dictionary<string, string>());
            }

            string retVal = string.Empty;
            if (gpData.generalInventory[category].TryGetValue(key, out retVal))
            {
                gpData.generalInventory[category][key] = val;
            }
            else
            {
                gpData.generalInventory[category].Add(key, val);
            }

            if (retVal == null)
            {
                retVal = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Returns -1 for a category that was never created and 0 for one that exists but is empty.
        /// </summary>
        public int GetInventoryCategoryCount(string category)
        {
            if (gpData.generalInventory.ContainsKey(category))
            {
                return gpData.generalInventory[category].Count;
            }

            return -1;
        }

        public bool IsKeyInInventory(string category, string key)
        {
            return gpData.generalInventory.ContainsKey(category) && gpData.generalInventory[category].ContainsKey(key);
        }

        /// <summary>
        /// Returns an empty string when either the category or the key is missing.
        /// </summary>
        public string GetInventoryValueForKey(string category, string key)
        {
            string val = string.Empty;
            if (gpData.generalInventory.ContainsKey(category))
            {
                gpData.generalInventory[category].TryGetValue(key, out val);
                if (val == null)
                {
                    val = string.Empty;
                }
            }

            return val;
        }

        /// <summary>
        /// Removes the whole category, so GetInventoryCategoryCount then returns -1 rather than 0.
        /// </summary>
        public void ClearInventoryCategory(string category)
        {
            if (gpData.generalInventory.ContainsKey(category))
            {
                gpData.generalInventory.Remove(category);
            }
        }

        public void ClearInventoryKey(string category, string key)
        {
            if (gpData.generalInventory.ContainsKey(category) &&
                gpData.generalInventory[category].ContainsKey(key))
            {
                gpData.generalInventory[category].Remove(key);
            }
        }

        /// <summary>
        /// Picks the named box if the player has it, otherwise the first box in the list. It asks
        /// InventoryManager for a reward code and then pays coins, a new car, or a duplicate bonus.
        /// The box is removed and the file saved only when a reward code comes back; otherwise the
        /// result carries an empty reward.
        /// </summary>
        public LootBoxOpenResult OpenLootBox(string lootBoxName = "")
        {
            LootBoxOpenResult retVal = null;

            string lootBoxCode = null;
            int index = -1;
            // With the default empty name, or a name the player does not own, this falls through
            // to the first box. With no boxes at all, lootBoxCode stays null and index stays -1.
            if (lootBoxName != string.Empty && gpData.lootBoxes.Contains(lootBoxName))
            {
                lootBoxCode = lootBoxName;
                index = gpData.lootBoxes.IndexOf(lootBoxName);
            }
            else if (gpData.lootBoxes.Count > 0)
            {
                lootBoxCode = gpData.lootBoxes[0];
                index = 0;
            }

            // An empty code is the failure signal checked just below.
            string rewardManifestCode = EchoServiceLocator.singleton.InventoryManager.GenerateRewardsFromLootBoxManifest(lootBoxCode);

            if (rewardManifestCode != string.Empty)
            {
                retVal = new LootBoxOpenResult();
                // Removes the chosen entry before any reward is applied; with duplicate names,
                // IndexOf picks the first one.
                gpData.lootBoxes.RemoveAt(index);

                if (rewardManifestCode.IndexOf("COIN_") != -1)
                {//generate coin reward
                    // Takes everything after the first underscore, so "COIN_50" pays 50 and
                    // "COIN_10,20" pays a random amount in a range.
                    int coinIndex = rewardManifestCode.IndexOf('_');
                    if (coinIndex >= 0)
                    {
                        string valString = rewardManifestCode.Substring(coinIndex + 1);
                        int commaIndex = valString.IndexOf(',');
                        int coinsEarned = 0;
                        if (commaIndex >= 0)
                        {
                            string subVal = valString.Substring(0, commaIndex);
                            int lowCoinVal = int.Parse(subVal);

                            subVal = valString.Substring(commaIndex + 1);
                            int highCoinVal = int.Parse(subVal);

                            // Unity's integer Random.Range excludes its upper bound, so
                            // "COIN_10,20" yields 10 through 19.
                            coinsEarned = UnityEngine.Random.Range(lowCoinVal, highCoinVal);
                        }
                        else
                        {
                            coinsEarned = int.Parse(valString);
                        }

                        string outVal = string.Empty;
                        // Coins are credited only if TotalCoins exists, which Init guarantees.
                        // baseCoins records the balance before the award so the caller can show
                        // both.
                        if (GetInfoItem(kTotalCoins, out outVal))
                        {
                            int totalCoins = int.Parse(outVal) + coinsEarned;
                            string totalCoinsString = totalCoins.ToString();
                            SetInfoItem(kTotalCoins, totalCoinsString);
                            retVal.coinDelta = coinsEarned;
                            retVal.baseCoins = int.Parse(outVal);
                            retVal.reward = "COINS";
                            retVal.isDupe = false;
                        }
                    }
                }
                else
                {//weapon or car reward
                    // Looked up before the inventory insert because both branches below read its
                    // coin fields.
                    CarManifest carReward = EchoServiceLocator.singleton.InventoryManager.GetAvailableCarManifest(rewardManifestCode);
                    // An empty return means the code was not in the cars category yet; the call
                    // has already added it either way.
                    if (AddInventoryItemToCategory(GameInfo.kPlayerCarsCategory, rewardManifestCode, rewardManifestCode) == string.Empty)
                    {//new weapon/car item add to inventory
                        retVal.coinDelta = 0;
                        retVal.baseCoins = 0;
                        retVal.reward = rewardManifestCode;
                        retVal.isDupe = false;


                        string outVal = string.Empty;
                        if (GetInfoItem(kTotalCoins, out outVal))
                        {
                            retVal.baseCoins = int.Parse(outVal);
                            // A new car also pays a random bonus from MinCoinAward up to but not
                            // including MaxCoinAward.
                            retVal.coinDelta = UnityEngine.Random.Range(carReward.MinCoinAward, carReward.MaxCoinAward);
                            int totalCoins = int.Parse(outVal) + retVal.coinDelta;
                            string totalCoinsString = totalCoins.ToString();
                            SetInfoItem(kTotalCoins, totalCoinsString);
                        }

						// Stores the string "True", since bool.ToString capitalises it.
						EchoServiceLocator.singleton.GameInfo.SetInfoItem("HasNewCarNotification", true.ToString());
                    } else
                    {//dupe weapon/car
                        retVal.coinDelta = 0;
                        retVal.baseCoins = 0;
                        retVal.reward = rewardManifestCode;
                        retVal.isDupe = true;

                        string outVal = string.Empty;
                        if (GetInfoItem(kTotalCoins, out outVal))
                        {
                            retVal.baseCoins = int.Parse(outVal);
                            // A duplicate pays the car's fixed DupeCoinValue instead of a random
                            // range.
                            retVal.coinDelta = carReward.DupeCoinValue;
                            int totalCoins = int.Parse(outVal) + retVal.coinDelta;
                            string totalCoinsString = totalCoins.ToString();
                            SetInfoItem(kTotalCoins, totalCoinsString);
                        }
                    }
                }

                // SetInfoItem has already saved, but this call also persists the loot box removal
                // when no coins were credited.
                Save();
            }
            else
            {
                retVal = new LootBoxOpenResult();
                retVal.reward = string.Empty;
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("LootBoxManifest in inventory: " + lootBoxName + " manifest code not be found! No Award Granted!");
                }
            }

            return retVal;
        }

        #region Weapon Info

        /// <summary>
        /// Weapons with no stored level count as level 0, the base upgrade entry.
        /// </summary>
        public int GetWeaponLevel(string weaponId)
        {
            if (gpData.weaponInfo.ContainsKey(weaponId) &&
                gpData.weaponInfo[weaponId].ContainsKey(kWeaponLevel))
            {
                return Convert.ToInt32(gpData.weaponInfo[weaponId][kWeaponLevel]);
            }

            return 0;
        }

        /// <summary>
        /// Creates the weapon's map on first use and saves at once.
        /// </summary>
        public void SetWeaponLevel(string weaponId, int weaponLevel)
        {
            if (!gpData.weaponInfo.ContainsKey(weaponId))
            {
                gpData.weaponInfo.Add(weaponId, new Dictionary<string, string>());
            }

            Dictionary<string, string> weaponDict = gpData.weaponInfo[weaponId];

            weaponDict[kWeaponLevel] = weaponLevel.ToString();
            Save();
        }

        //Check the weapon's null setting in the WeaponPickupSpawner's array and also the special weapon manifest's unlock level
        //Return true if the weapon has been unlocked
        public bool GetWeaponUnlocked(string weaponId)
        {
            // Reads the player's current level from StatsManager under the key "kExpLevel".
            int playerLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
            return GetWeaponUnlocked(weaponId, playerLevel);
        }
        public bool GetWeaponUnlocked(string weaponId, int level)
        {
            // Finds the WeaponPickupSpawner somewhere under the PrefabMap object, so that object
            // must be present whenever this runs.
            WeaponPickupSpawner weaponSpawner = ((PrefabMap)EchoServiceLocator.singleton.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
            WeaponPickupSpawner.DropRateInfo info = weaponSpawner.GetDropRateInfo(weaponId);
            if (info == null)
            {
                WeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
                if (manifest is SpecialWeaponManifest)
                {
                    return level >= ((SpecialWeaponManifest)manifest).UnlockLevel;
                }//if
            }//if
            // A weapon that has no drop info and is not a special weapon counts as locked.
            return info != null && info.GetDropRate(level) > 0f;
        }

        //Return the unlock level for the weapon
        //If we cannot get the info from the DropRateInfo, it has to be a special weapon so get it from
        //the weapon manifest.
        //If it is not a special weapon but is not in the DropRateInfo, the weapon is some special non-droppable
        //and it is full level unlock (max player level).
        public int GetWeaponUnlockLevel(string weaponId)
        {
            WeaponPickupSpawner weaponSpawner = ((PrefabMap)EchoServiceLocator.singleton.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
            WeaponPickupSpawner.DropRateInfo info = weaponSpawner.GetDropRateInfo(weaponId);
            if (info == null)
            {
                WeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);
                if (manifest is SpecialWeaponManifest)
                {
                    return ((SpecialWeaponManifest)manifest).UnlockLevel;
                }//if
                return MAX_PLAYER_LEVEL;
            }//if
            else
            {
                //find the first player level with a drop rate
                for (int i = 1; i <= MAX_PLAYER_LEVEL; ++i)
                {
                    // Level 0 is never checked; the search runs from 1 through 50 and falls back
                    // to 50 when no level has a positive rate.
                    if (info.GetDropRate(i) > 0)
                    {
                        return i;
                    }//if
                }//for i
            }//else

            return MAX_PLAYER_LEVEL;
        }


        /// <summary>
        /// An empty or null id gives the neutral 1.0. Otherwise it reads the manifest's upgrade
        /// entry for the stored level, so level 0 maps to whatever GetUpgradeLevel returns for 0.
        /// </summary>
        public float GetWeaponDamageModifier(string weaponId)
        {
            if (String.IsNullOrEmpty(weaponId))
                return 1.0f;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            return weaponUpgradeLevel.DamageModifier;
        }

        /// <summary>
        /// Same lookup as the damage modifier, reading the speed field instead.
        /// </summary>
        public float GetWeaponSpeedModifier(string weaponId)
        {
            if (String.IsNullOrEmpty(weaponId))
                return 1.0f;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            return weaponUpgradeLevel.SpeedModifier;
        }

        /// <summary>
        /// Same lookup path, reading the direct-hit damage field.
        /// </summary>
        public float GetWeaponDirectHitDamageModifier(string weaponId)
        {
            if (String.IsNullOrEmpty(weaponId))
                return 1.0f;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            return weaponUpgradeLevel.DirectHitDamageModifier;
        }

        /// <summary>
        /// Same lookup path, reading the homing field.
        /// </summary>
        public float GetWeaponHomingModifier(string weaponId)
        {
            if (String.IsNullOrEmpty(weaponId))
                return 1.0f;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            return weaponUpgradeLevel.HomingModifier;
        }

        /// <summary>
        /// Returns false for an empty id; otherwise reads the flag from the current upgrade entry.
        /// </summary>
        public bool WeaponHasDoubleShot(string weaponId)
        {
            if (String.IsNullOrEmpty(weaponId))
                return false;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            return weaponUpgradeLevel.DoubleShot;
        }

        /// <summary>
        /// Indexes the upgrade entry's ConsecutiveHitModifiers by hit count. An empty array gives
        /// 1.0.
        /// </summary>
        public float GetConsecutiveHitDamageModifier(string weaponId, int consecutiveHitCount)
        {
            if (String.IsNullOrEmpty(weaponId))
                return 1.0f;

            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(weaponId);

            int upgradeLevel = GetWeaponLevel(weaponId);
            WeaponUpgradeLevel weaponUpgradeLevel = weaponManifest.GetUpgradeLevel(upgradeLevel);

            if (weaponUpgradeLevel.ConsecutiveHitModifiers.Length <= 0)
                return 1.0f;

            // cap the consecutive hit count to last array index
            if (consecutiveHitCount >= weaponUpgradeLevel.ConsecutiveHitModifiers.Length)
                consecutiveHitCount = weaponUpgradeLevel.ConsecutiveHitModifiers.Length - 1;

            // With four modifiers and a count of 9, the cap makes this read index 3.
            return weaponUpgradeLevel.ConsecutiveHitModifiers[consecutiveHitCount];
        }
        #endregion Weapon Info

        //for the activation of our special weapon abilitiy
        public SpecialWeaponManifest GetCurrentSpecialWeapon()
        {
            // Asks InventoryManager for its SpecialWeaponManifest and does not consult this
            // class's saved data.
            return EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest<SpecialWeaponManifest>();
        }



        //////////////////////////////////////////////////////////////////////////
        //
        //
        //                          Update()
        //
        //
        //
        //////////////////////////////////////////////////////////////////////////
        void Update()
        {
            //trigger lives regeneration
            DateTime getDateTime = DateTime.UtcNow;

            // Regeneration only runs below MAX_LIVES, so the stored timestamp can go stale while
            // lives are full; DecrementLives restarts it for that reason.
            if (GetNumLives() < MAX_LIVES)
            {
                long getTime = GetRequiredInfoItemLong(kNextEarnedLife);
                // A 0 timestamp means no life is pending, so the first life is scheduled 600
                // seconds from now and saved.
                if (getTime == 0)
                {
                    DateTime newEarnedLife = getDateTime.AddSeconds(LIVES_EARNED_TIME);
                    getTime = newEarnedLife.ToBinary();
                    SetInfoItem(kNextEarnedLife, getTime.ToString());
                }

                DateTime earnedLifeDateTime = DateTime.FromBinary(getTime);
                if (getDateTime >= earnedLifeDateTime)
                {
                    TimeSpan td = getDateTime - earnedLifeDateTime;
                    // The cast applies to TotalSeconds before the integer division. Being 1300
                    // seconds past due gives 1 + 1300/600 = 3 lives, and IncrementLives clamps the
                    // total to MAX_LIVES.
                    int livesToAdd = 1 + (int)td.TotalSeconds / LIVES_EARNED_TIME;
                    IncrementLives(livesToAdd);


                    // Carries the leftover forward: with 1300 seconds overdue, 100 seconds of the
                    // next interval have passed, so the next life is due in 500 seconds.
                    float remainingTime = (float)td.TotalSeconds % LIVES_EARNED_TIME;
                    float displayTime = (LIVES_EARNED_TIME - remainingTime);

                    earnedLifeDateTime = getDateTime.AddSeconds(displayTime);
                    // The new timestamp is written even when lives are now full; DecrementLives
                    // replaces it before it matters.
                    SetInfoItem(kNextEarnedLife, earnedLifeDateTime.ToBinary().ToString());

                }
            }

            //trigger daily gift
            if (!NeedToShowDailyGiftDialog)
            {
                // Only checked while no gift is pending; a 0 value schedules the first gift 24
                // hours from now.
                long getTime = GetRequiredInfoItemLong(kNextDailyGift);
                if (getTime == 0)
                {
                    DateTime newDailyGift = getDateTime.AddSeconds(DAILY_GIFT_DELAY);
                    getTime = newDailyGift.ToBinary();
                    SetInfoItem(kNextDailyGift, getTime.ToString());
                }

                DateTime dt = DateTime.FromBinary(getTime);
                if (getDateTime >= dt)
                {
                    // Raised once per due gift, because the flag suppresses further checks until
                    // ShowDailyGiftDialog clears it.
                    NeedToShowDailyGiftDialog = true;
                    EchoSignalManager.Instance.EmitSignal("DailyGiftReady");
                }
            }
        }

        /// <summary>
        /// Clears the pending flag and schedules the next gift 24 hours from now. The streak is
        /// incremented only if this claim comes within 24 hours of the scheduled time, and reset to
        /// 0 otherwise. Then the dialog is shown.
        /// </summary>
        public void ShowDailyGiftDialog()
        {
            NeedToShowDailyGiftDialog = false;

            long getTime = GetRequiredInfoItemLong(kNextDailyGift);
            // The old scheduled time is read before it is overwritten, because the streak check
            // below needs it.
            DateTime nextDailyGiftTime = DateTime.FromBinary(getTime);
            DateTime getDateTime = DateTime.UtcNow;
            DateTime newDailyGift = getDateTime.AddSeconds(DAILY_GIFT_DELAY);
            getTime = newDailyGift.ToBinary();
            SetInfoItem(kNextDailyGift, getTime.ToString());

            int numConsecutiveGifts = 0;
            // Claiming 3 hours after the gift became due keeps the streak; claiming 30 hours after
            // it drops the streak to 0.
            if ((getDateTime - nextDailyGiftTime).TotalSeconds <= DAILY_GIFT_DELAY)
            {
                numConsecutiveGifts = GetRequiredInfoItemInt(kConsecutiveDailyGifts);
                ++numConsecutiveGifts;
            }
            SetInfoItem(kConsecutiveDailyGifts, numConsecutiveGifts.ToString());


            VelvaLia.UIManager.singleton.SwapDialogs("DailyGiftDialog", "TitleUI", null);
        }

        /// <summary>
        /// Maps the saved streak onto DailyGiftRewards and caps it at the last reward.
        /// </summary>
        public int GetDailyGiftAmount()
        {
            int numConsecutiveGifts = GetRequiredInfoItemInt(kConsecutiveDailyGifts);
            if (numConsecutiveGifts >= DailyGiftRewards.Length)
            {
                return DailyGiftRewards[DailyGiftRewards.Length - 1];
            }
            else
            {
                return DailyGiftRewards[numConsecutiveGifts];
            }

        }

        /// <summary>
        /// Whole seconds until the next gift. It is 0 while a gift is pending, before the first
        /// schedule, or once the time has passed.
        /// </summary>
        public long GetTimeToNextDailyGift()
        {
            if (!NeedToShowDailyGiftDialog)
            {
                long nextDailyGiftTime = GetRequiredInfoItemLong(kNextDailyGift);

                if (nextDailyGiftTime > 0)
                {
                    DateTime futureTime = DateTime.FromBinary(nextDailyGiftTime);
                    DateTime currentTime = DateTime.UtcNow;

                    if (futureTime > currentTime)
                    {
                        return (long)(futureTime - currentTime).TotalSeconds;
                    }
                }
            }

            return 0L;
        }

        /// <summary>
        /// Returns the full 600 seconds when no timer is stored. It can be negative if a life is
        /// overdue and Update has not yet run; the string version below handles that case.
        /// </summary>
        public TimeSpan GetTimeToNextLife()
        {
            if (GetNumLives() < MAX_LIVES)
            {
                DateTime currentTime = DateTime.UtcNow;
                long nextLifeTime = GetRequiredInfoItemLong(kNextEarnedLife);
                if (nextLifeTime > 0)
                {
                    DateTime futureTime = DateTime.FromBinary(nextLifeTime);
                    return (futureTime - currentTime);
                }
                else
                {
                    return TimeSpan.FromSeconds(LIVES_EARNED_TIME);
                }
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Gives an empty string at full lives and "00:00" when the remaining time is zero or
        /// negative.
        /// </summary>
        public string GetTimeToNextLifeString()
        {

            if (GetNumLives() < MAX_LIVES)
            {
                TimeSpan duration = GetTimeToNextLife();

                string displayString = GetTimespanDisplayString(duration);
                if (!String.IsNullOrEmpty(displayString))
                {
                    return displayString;
                }
                return "00:00";
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Uses the Hours, Minutes and Seconds components, not totals, so 90 seconds shows "01:30"
        /// and 3725 seconds shows "01:02:05". Non-positive spans give an empty string.
        /// </summary>
        public static string GetTimespanDisplayString(TimeSpan duration)
        {
            if (duration.Ticks > 0)
            {
                if (duration.Hours > 0)
                {
                    return String.Format("{0:D2}:{1:D2}:{2:D2}", duration.Hours, duration.Minutes, duration.Seconds);
                }
                else
                {
                    return String.Format("{0:D2}:{1:D2}", duration.Minutes, duration.Seconds);
                }
            }

            return String.Empty;
        }

        public int GetNumLives()
        {
            return GetRequiredInfoItemInt(kLives);
        }

        /// <summary>
        /// Clamps the result to 0..MAX_LIVES.
        /// </summary>
        public void DecrementLives(int amount = 1)
        {
            int numLives = GetNumLives();
            int newLives = numLives - amount;
            newLives = Mathf.Clamp(newLives, 0, GameInfo.MAX_LIVES);
            SetLives(newLives);

            // Leaving full lives restarts the regeneration timer from now. Without this, Update
            // would use the stale stored time and could grant the life back at once.
            if (numLives == GameInfo.MAX_LIVES)
            {
                DateTime getTime = DateTime.UtcNow;
                DateTime newEarnedLife = getTime.AddSeconds(LIVES_EARNED_TIME);
                SetInfoItem(kNextEarnedLife, newEarnedLife.ToBinary().ToString());
            }
        }

        public void IncrementLives(int amount = 1)
        {
            int numLives = GetNumLives();
            int newLives = numLives + amount;
            newLives = Mathf.Clamp(newLives, 0, GameInfo.MAX_LIVES);
            SetLives(newLives);
        }

        /// <summary>
        /// Max rather than a plain assignment, so the count ends at MAX_LIVES or above; 3 becomes
        /// 7.
        /// </summary>
        public void RefillLives()
        {
            int numLives = GetNumLives();
            numLives = Mathf.Max(numLives, GameInfo.MAX_LIVES);
            SetLives(numLives);
        }

        /// <summary>
        /// SetInfoItem saves, and this method saves again.
        /// </summary>
        public void SetLives(int numLives)
        {
            SetInfoItem(kLives, numLives.ToString());
            Save();
        }


        /// <summary>
        /// The properties below forward to SessionData and are never written to disk.
        /// </summary>
        public bool DayLevelOverride
        {
            get { return sData.m_dayOverride; }
            set { sData.m_dayOverride = value; }
        }

        public bool NightLevelOverride
        {
            get { return sData.m_nightOverride; }
            set { sData.m_nightOverride = value; }
        }

        public string LevelName
        {
            get { return sData.mLevelName; }
            set { sData.mLevelName = value; }
        }

        public string GameMode
        {
            get { return sData.mGameMode; }
            set { sData.mGameMode = value; }
        }

        public int CurrentScore
        {
            get { return sData.mCurrentScore; }
            set { sData.mCurrentScore = value; }
        }

        public int CurrentCoins
        {
            get { return sData.mCurrentCoins; }
            set { sData.mCurrentCoins = value; }
        }

        public int CurrentGoldBars
        {
            get { return sData.mCurrentGoldBars; }
            set { sData.mCurrentGoldBars = value; }
        }

        public int TotalScore
        {
            get { return sData.mTotalScore; }
            set { sData.mTotalScore = value; }
        }

        public int PlayerZ
        {
            get { return sData.mPlayerZ; }
            set { sData.mPlayerZ = value; }
        }

        public int EnemyCount
        {
            get { return sData.mEnemyCount; }
            set { sData.mEnemyCount = value; }
        }

        /// <summary>
        /// Init sets this to -1 each time.
        /// </summary>
        public int EnemyCountOverride
        {
            get { return sData.mEnemyCountOverride; }
            set { sData.mEnemyCountOverride = value; }
        }




        /// <summary>
        /// Plain per-run fields kept apart from GPData so they never reach the save file.
        /// </summary>
        private class SessionData
        {
            public string mLevelName = null;
            public string mGameMode;
            public int mCurrentScore;
            public int mCurrentCoins;
            public int mCurrentGoldBars;
            public int mTotalScore;
            public int mPlayerZ;

            public int mEnemyCount;
            public int mEnemyCountOverride;

            public bool m_dayOverride;
            public bool m_nightOverride;
        }

        /// <summary>
        /// Only logs the focus change in debug builds and changes no state.
        /// </summary>
        public void OnApplicationFocus(bool pauseStatus)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("##################### OnApplicationPause ... " + pauseStatus.ToString());
            }
        }
    }
}
