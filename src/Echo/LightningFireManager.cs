using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    /// <summary>
    /// Fires the chain-lightning weapon: a tap spends one round of ammo and starts a
    /// LightningProjectile on the car, one at a time. The hit effects are chosen per AI car
    /// type.
    /// </summary>
    public class LightningFireManager : FireManager
    {
        [System.Serializable]
        public class ClassHitPFX
        {
            public AiChaserSpawnerScript.AiType AiCarType;
            public GameObject ZapPFXPrefab;
            public GameObject StunPFXPrefab;
        }

        /// <summary>
        /// -1 runs the player's weapon level for the manifest's duration; 0 or more runs that
        /// level without end.
        /// </summary>
        public int TuneLevel = -1;
        public List<ClassHitPFX> ClassHitPFXList = new List<ClassHitPFX>();

        [SerializeField] private string m_projectileType = "lightningWeapon";

        private LightningProjectile m_projectile;

        public override void Awake()
        {
            base.Awake();

            EchoInputSignalManager.Instance.SubscribeToSignal("ShootTap", OnShootTap);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            EchoInputSignalManager.Instance.UnsubscribeToSignal("ShootTap", OnShootTap);
        }

        void OnShootTap()
        {
            if (isActiveAndEnabled && m_projectile == null && UseAmmo())
            {
                Shoot();
            }
        }

        private void Shoot()
        {
            Transform car = Car.transform;
            WeaponManifest manifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(m_projectileType);
            GameObject projectile;
            if (manifest != null)
            {
                int level = EchoServiceLocator.singleton.GameInfo.GetWeaponLevel(m_projectileType);
                projectile = Instantiate(manifest.GetUpgradeLevel(level).VisualPrefab, car.position, car.rotation);
            }
            else
            {
                projectile = EchoServiceLocator.singleton.GlobalPrefabFactory.GetSpecific("Weapons", m_projectileType, car.position, car.rotation);
            }

            if (projectile != null)
            {
                projectile.transform.SetParent(car);
                m_projectile = projectile.GetComponent<LightningProjectile>();
                m_projectile.FireManager = this;
            }
        }
    }
}
