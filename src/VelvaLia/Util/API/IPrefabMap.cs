/*
 * Looks up prefabs in named categories: one by category and name, a random one from a category,
 * all of a category, the category's names, or those matched by a component type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelvaLia.Util.API
{
    /// <summary>
    /// Prefabs grouped in named categories.
    /// </summary>
    public interface IPrefabMap
    {
        GameObject GetPrefab(string categoryName, string prefabName);
        GameObject GetRandomPrefab(string categoryName);
        List<GameObject> GetPrefabsWithComponent<T>();
        List<GameObject> GetAllPrefabsOfCatagory(string _categoryName);
        List<string> GetNamesForCategory(string categoryName);
    }
}
