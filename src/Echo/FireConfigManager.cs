/*
 * On Awake, spawns a copy of the FireManager prefab as a child of this object and hands the
 * serialized launcher array to every FireManager component on that copy.
 */
using UnityEngine;

namespace Echo
{

    public class FireConfigManager : MonoBehaviour
    {
        [SerializeField]
        private FireManager FireManagerPrefab;

        [SerializeField]
        private WeaponLauncher[] CarsWeaponLaunchers;

        private void Awake()
        {
            var fireManager = Instantiate(FireManagerPrefab);
            fireManager.transform.SetParent(transform);
            foreach (var manager in fireManager.GetComponents<FireManager>())
            {
                manager.Initialize(CarsWeaponLaunchers);
            }
        }
    }
}
