/*
 * Looks up prefabs set in the inspector, grouped into named categories of named entries.
 * Categories and entries are found by linear search on name, and the first match wins. A miss
 * gives null or an empty list, plus a log line in debug builds. GetRandomPrefab picks uniformly,
 * or by cumulative weight for weighted categories. The other queries scan every category to
 * collect prefabs or components of a given type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Echo;
using VelvaLia.Extentions;
using VelvaLia.Util.API;

// PrefabMap provides a mapping of prefabs to string categories and names.
namespace Echo
{
	[Serializable]
	public class WeightedPrefab
	{
		public string name = string.Empty;
		public GameObject prefab;
		/// <summary>
		/// This is read only when the owning category has isWeighted set. The weight is that
		/// entry's share of the [0, 1] roll.
		/// </summary>
		public float weight = -1f;
	};

[Serializable]
public class Category
	{
		public string name = string.Empty;
		public List<WeightedPrefab> list = new List<WeightedPrefab> ();
		public bool isWeighted;
		
		public Category(string _name)
		{
			name = _name;
		}
	};

public class PrefabMap : MonoBehaviour, IPrefabMap
{
	#region Private Variables
	[SerializeField]
	List<Category> m_categories;

    #endregion
    #region Public Interface Properties

    /// <summary>
    /// Returns the serialized list itself, so changes made through it change the map.
    /// </summary>
    public List<Category> Categories
    {
        get
        {
            return m_categories;
        }

        set
        {
            m_categories = value;
        }
    }
    #endregion

    #region Public Interface Methods
    // Returns the list of prefab names given a category name.
    public List<string> GetNamesForCategory (string categoryName)
	{
		var retVal = new List<string> ();
		var prefabCategory = m_categories.FirstOrDefault (cat => cat.name == categoryName);

		if (prefabCategory != null)
		{
			for (int i = 0; i < prefabCategory.list.Count; i++)
			{
				retVal.Add (prefabCategory.list [i].name);
			}
		}

		return retVal;
	}

	/// <summary>
	/// Entries with a null prefab are added as null, so the result follows the same entry order as
	/// GetNamesForCategory.
	/// </summary>
	public List<GameObject> GetAllPrefabsOfCatagory(string _categoryName)
	{
		var retVal = new List<GameObject>();

		var prefabCategory = m_categories.FirstOrDefault(cat => cat.name == _categoryName);

		if (prefabCategory != null)
		{
			for (var i = 0; i < prefabCategory.list.Count; i++)
			{
				retVal.Add(prefabCategory.list[i].prefab);
			}
		}

		return retVal;
	}

	// Returns the prefab given the category name and prefab name.
	public GameObject GetPrefab (string categoryName, string prefabName)
	{
		var prefabCategory = m_categories.FirstOrDefault (cat => cat.name == categoryName);

		if (prefabCategory != null)
		{
			var prefabList = prefabCategory.list;

			if (prefabList != null)
			{                
				var prefabMatch = prefabList.FirstOrDefault(elem => elem.name == prefabName);
				
				if (prefabMatch != null)
				{
					return prefabMatch.prefab;
				}
			}
		}

        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log("Failed to find prefab " + categoryName + "->" + prefabName);
        }

		return null;        
	}

	// Returns a random prefab from the category name.
	public GameObject GetRandomPrefab (string categoryName)
	{
		var prefabCategory = m_categories.FirstOrDefault (cat => cat.name == categoryName);

		if (prefabCategory != null)
		{
			var prefabList = prefabCategory.list;

			if (prefabList != null)
			{
				if (prefabCategory.isWeighted)
				{
					float totalWeight = 0f;
					// Weights act as consecutive slices of the roll. With weights 0.2, 0.5, 0.3
					// and a roll of 0.6, the test 0.6 < 0.2 fails and 0.6 < 0.7 passes, so the
					// second prefab is returned.
					float randWeightMark = UnityEngine.Random.Range(0f, 1f);
					for (int i = 0; i < prefabList.Count; i++)
					{
						var prefab = prefabList.ElementAt(i);
						if (randWeightMark < (prefab.weight + totalWeight))
						{
							return prefab.prefab;
						}
						totalWeight += prefab.weight;
					}

					// This is reached when the roll is not below the sum of all weights. The
					// method then also logs the category message below and returns null.
					if (UnityEngine.Debug.isDebugBuild) 
				        UnityEngine.Debug.Log("GetRandomWeightedPrefab: Invalid weight values for category '" + categoryName + "'");
				}
				else
				{
					// An empty list gives Range(0,0) = 0, and no element there: null, as on other misses.
					int randIndex = UnityEngine.Random.Range(0, prefabList.Count);
					// Range(0, Count) excludes Count, so each index from 0 to Count - 1 is equally
					// likely.
					WeightedPrefab prefabMatch = prefabList.ElementAtOrDefault(randIndex);
					
					if (prefabMatch != null)
					{
						return prefabMatch.prefab;
					}
				}
			}
		}

        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log("Failed to find category " + categoryName);
        }

		return null;        
	}

	public List<GameObject> GetPrefabsWithComponent<T>()
	{
		var retVal = new List<GameObject>();

		for (int i = 0; i < m_categories.Count; i++)
		{
			var category = m_categories.ElementAt(i);

			for (int j = 0; j < category.list.Count; j++)
			{
				var prefabEntry = category.list.ElementAt(j);

				if (prefabEntry.prefab == null)
				{
					if (UnityEngine.Debug.isDebugBuild)
					    UnityEngine.Debug.Log("WARNING: PrefabMap null entry (" + category.name + ", " + prefabEntry.name + ")");
					continue;
				}

				// Contains keeps a prefab listed in several categories from appearing more than
				// once.
				if (prefabEntry.prefab.GetComponent<T>() != null && !retVal.Contains(prefabEntry.prefab))
				{
					retVal.Add(prefabEntry.prefab);
				}
			}
		}

		return retVal;
	}

    public List<GameObject> GetPrefabsWithInterface<T>() where T : class
    {
        var retVal = new List<GameObject>();

        for (int i = 0; i < m_categories.Count; i++)
        {
            var category = m_categories.ElementAt(i);

            for (int j = 0; j < category.list.Count; j++)
            {
                var prefabEntry = category.list.ElementAt(j);

				if (prefabEntry.prefab == null)
                {
                    if (UnityEngine.Debug.isDebugBuild)
                        UnityEngine.Debug.Log("WARNING: PrefabMap null entry (" + category.name + ", " + prefabEntry.name + ")");
                    continue;
                }

                // Uses the same scan, null handling and duplicate check as
                // GetPrefabsWithComponent, with the match made by GetInterface<T>.
                if (prefabEntry.prefab.GetInterface<T>() != null && !retVal.Contains(prefabEntry.prefab))
                {
                    retVal.Add(prefabEntry.prefab);
                }
            }
        }

        return retVal;
    }

	public List<T> GetComponentsFromPrefabs<T>()
	{
		var retVal = new List<T>();

		for (int i = 0; i < m_categories.Count; i++)
		{
			var category = m_categories.ElementAt(i);
			
			for (int j = 0; j < category.list.Count; j++)
			{
				var prefabEntry = category.list[j];
				
				if (prefabEntry.prefab == null)
				{
					if (UnityEngine.Debug.isDebugBuild)
					    UnityEngine.Debug.Log("WARNING: PrefabMap null entry (" + category.name + ", " + prefabEntry.name + ")");
					continue;
				}

				// There is no duplicate check here, so a prefab listed in two categories
				// contributes its component twice.
				var component = prefabEntry.prefab.GetComponent<T>();
				if (component != null)
				{
					retVal.Add(component);
				}
			}
		}
		
		return retVal;
	}

	public void PatchPrefabs()
	{
	}
	#endregion
}
}
