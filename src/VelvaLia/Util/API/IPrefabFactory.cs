using UnityEngine;

namespace VelvaLia.Util.API
{
    /// <summary>
    /// Spawns prefabs of an IPrefabMap by category and name, or at random from a category.
    /// </summary>
    public interface IPrefabFactory
    {
        void LoadStartup();
        GameObject GetSpecific(string category, string name, Vector3 position = default(Vector3));
        GameObject GetSpecific(string category, string name, Vector3 position, Quaternion rotation);
        GameObject GetRandom(string category, Vector3 position = default(Vector3));
        GameObject GetRandom(string category, Vector3 position, Quaternion rotation);
        void Exterminate(GameObject toDestroy, float _delay);
    }
}
