/*
 * Keeps car manifests, loot box manifests and weapon manifests, and picks loot rewards. Start
 * loads the initial car manifests asynchronously from an asset bundle into a dictionary keyed by
 * CodeName, then sets the flag that IsInitialized reports. Loot generation makes a weighted random
 * choice over a box's items. Its special entry expands into every lootable car currently in that
 * dictionary, so results depend on the cars loaded or added so far.
 */
namespace Echo
{
    using UnityEngine;
	using System.Collections.Generic;

    using System.Collections;
    using System.Linq;

    public class MyCarManifestComparer : IComparer<CarManifest>
    {
        /// <summary>
        /// Orders manifests with nulls first, then by ascending GarageIndex; for example, indexes
        /// 3, null and 1 sort as null, 1, 3.
        /// </summary>
        public int Compare( CarManifest xMan, CarManifest yMan )
        {
            if (xMan == null && yMan == null)
            {
                return 0;
            }
            else if (xMan != null && yMan == null)
            {
                return 1;
            }
            else if (xMan == null && yMan != null)
            {
                return -1;
            }
            else if (xMan.GarageIndex == yMan.GarageIndex)
            {
                // Equal GarageIndex values compare as 0, and List.Sort is not stable, so manifests
                // that tie may come out in any order.
                return 0;
            }
            else if (xMan.GarageIndex > yMan.GarageIndex)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }

    public class InventoryManager : MonoBehaviour
	{
        [SerializeField]
        private List<LootBoxManifest> m_lootBoxes;

        [SerializeField]
        private List<WeaponManifest> m_weapons;

        private Dictionary<string, CarManifest> m_allCarManifests;
        private bool m_isInitialize = false;
        private const string kCMD_ALL_AVAILABLE_CAR = "CMD_ALL_AVAILABLE_CAR";
        private struct LootRewardPriorityHelper
        {
            private string reward;
            private int priority;
        };

		// Use this for initialization
		IEnumerator Start()
		{
            // The dictionary exists only from here on; AddAvailableCarManifest and the lookups
            // need Start to have reached this line.
            m_allCarManifests = new Dictionary<string, CarManifest>();

            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync("initial_cml", "InitCars_CML", typeof(GameObject));

            if (request == null)
            {
                if( Debug.isDebugBuild )
                {
                    Debug.LogWarning("InventoryManager Cannot find CarManifestList asset bundle: initial_cml");
                }
                // Exiting here leaves the dictionary empty and IsInitialized false.
                yield break;
            }
			
            // Yielding on the request waits until the asset bundle load finishes before the asset
            // is read.
            yield return StartCoroutine(request);
			
            GameObject prefab = request.GetAsset<GameObject>();     
			
            CarManifestList cml = prefab.GetComponent<CarManifestList>();
			
            foreach (CarManifest manifest in cml.CarManifests)
			{
                // Indexing by CodeName means a later manifest with the same CodeName replaces an
                // earlier one.
                m_allCarManifests[manifest.CodeName] = manifest;
			}
			
			m_isInitialize = true;

        }

        public bool IsInitialized()
        {
            return m_isInitialize;
        }

        public void AddAvailableCarManifest( CarManifest manifest )
        {
            // Replaces any existing manifest with the same CodeName instead of adding a duplicate.
            m_allCarManifests[ manifest.CodeName ] = manifest;
        }

        public CarManifest GetAvailableCarManifest( string codeName )
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown codeName.
            return m_allCarManifests[ codeName ];
        }

        public List<CarManifest> GetListOfAvailableCarManifests()
        {
            List<CarManifest> list = m_allCarManifests.Values.ToList();
            IComparer<CarManifest> comparer = new MyCarManifestComparer();
            // Returns a new sorted copy; the dictionary's own order is not changed.
            list.Sort( comparer );
            return list;
        }
        
        public LootBoxManifest GetLootBoxManifest(string lootBoxName)
        {
            foreach (var lb in m_lootBoxes)
            {
                if (lb.LootBoxName == lootBoxName)
                    return lb;
            }
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("No LootBoxManifest found for: " + lootBoxName);
            }
            
            return null;
        }

        public string GenerateRewardsFromLootBoxManifest( string lootBoxName )
        {
            LootBoxManifest lb = GetLootBoxManifest(lootBoxName);

            if( lb == null )
            {
                // A missing loot box yields an empty string rather than null.
                return string.Empty;
            }

            return GenerateRewardsFromLootBoxManifest(lb);
        }

        public string GenerateRewardsFromLootBoxManifest( LootBoxManifest lb )
        {
            // add up total priority of all rewards
            int totalPriority = 0;
            List<LootItem> lootItems = new List<LootItem>();

            foreach (var item in lb.LootItems)
            {
                // This entry is not itself a reward. It is replaced by one item for each lootable
                // car, with weight taken from that car's LootPriority cast to int.
                if (item.itemName == kCMD_ALL_AVAILABLE_CAR)
                {
                    foreach (var carMan in m_allCarManifests)
                    {
                        if (carMan.Value.IsLootable)
                        {
                            LootItem li;
                            li.itemName = carMan.Value.CodeName;
                            li.lootPriority = (int)carMan.Value.LootPriority;
                            lootItems.Add(li);

                            totalPriority += li.lootPriority;
                        }
                    }

                    continue;
                }

                totalPriority += item.lootPriority;

                lootItems.Add(item);
            }

            // select an item by random
            int randomNum = UnityEngine.Random.Range(0, totalPriority);
            int lastNumInRange = 0;
            string lootReward = string.Empty;

            foreach (var item in lootItems)
            {
                // Each item owns a slice of the range as wide as its priority. With priorities 2,
                // 3 and 5, a randomNum of 4 falls in the second slice (2 to 4). Items with
                // priority 0 get an empty slice and are never picked.
                if (randomNum >= lastNumInRange && randomNum < item.lootPriority + lastNumInRange)
                {
                    lootReward = item.itemName;
                    break;
                }

                lastNumInRange += item.lootPriority;
            }

            // Stays empty if no slice contains randomNum.
            return lootReward;
        }

        public int GetWeaponCount()
        {
            return m_weapons.Count;
        }

        public WeaponManifest GetWeaponManifest(int index)
        {
            // The list indexer throws ArgumentOutOfRangeException when index is outside 0 to
            // GetWeaponCount() minus 1.
            return m_weapons[ index ];
        }
		
		public T GetWeaponManifest<T>() where T : WeaponManifest
		{
			// Returns the first weapon whose runtime type is T or derives from it, or null if none
			// match.
			for ( int i=0; i<m_weapons.Count; ++i )
			{
				if (m_weapons[ i ] is T)
				{
					return ( T )m_weapons[ i ];
				}
			}
			
			return null;
		}

        public WeaponManifest GetWeaponManifest( string id )
        {
            // Returns the first weapon with a matching Id, or null if none match.
            for (int i=0; i<m_weapons.Count; ++i)
            {
                if (m_weapons[i].Id == id)
                {
                    return m_weapons[ i ];
                }
            }

            return null;
        }
	}
}
