using UnityEngine;

namespace Echo
{
    /// <summary>
    /// The player's ammo and special weapon. It holds one powerup category with its ammo count:
    /// "kChangeWeapAmmoType" switches the category (new ammo) or adds to it (same category), and
    /// the car's fire managers spend it. Changes go out as "kAddWeapAmmo" (the change) and
    /// "kWeapAmmoUpdated" (category and count). A swipe fires the special weapon once the special
    /// meter is full.
    /// </summary>
    public class PlayerWeaponManager : MonoBehaviour
    {
        [SerializeField] private GameObject m_specialPrefab = null;
        [SerializeField] private float m_specialFuseTime = 1.0f;

        private string m_ammoCategory;
        private int m_ammo;

        public string ConsecutiveHitWeaponId { get; set; }
        public int ConsecutiveHitCount { get; set; }

        public bool IsSpecialUnlocked
        {
            get
            {
                SpecialWeaponManifest special = EchoServiceLocator.singleton.GameInfo.GetCurrentSpecialWeapon();
                return special != null && EchoServiceLocator.singleton.GameInfo.GetWeaponUnlocked(special.Id);
            }
        }

        void Awake()
        {
            EchoSignalManager.Instance.SubscribeToSignal<string, string, int>("kChangeWeapAmmoType", OnChangeWeapAmmoType);
            EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", OnProjectileHit);
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeUp", OnSpecialSwipe);
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeDown", OnSpecialSwipe);
        }

        void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal<string, string, int>("kChangeWeapAmmoType", OnChangeWeapAmmoType);
            EchoSignalManager.Instance.UnsubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", OnProjectileHit);
            EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeUp", OnSpecialSwipe);
            EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeDown", OnSpecialSwipe);
        }

        public void CompletelyFillSpecial()
        {
            EchoServiceLocator.singleton.SpecialMeter.ChargePercent = 1.0f;
        }

        /// <summary>
        /// Spends one round of the category; false when the car holds other ammo or none is
        /// left. InfiniteWeapons fires without spending.
        /// </summary>
        public bool UseAmmo(string category)
        {
            if (category != m_ammoCategory || m_ammo <= 0)
            {
                return false;
            }

            if (!GetComponent<CarScript>().InfiniteWeapons)
            {
                AddAmmo(-1);
            }
            return true;
        }

        void OnChangeWeapAmmoType(string category, string projectileType, int amount)
        {
            if (EchoServiceLocator.singleton.PlayerCar != GetComponent<CarScript>())
            {
                return;
            }
            if (category != m_ammoCategory)
            {
                m_ammoCategory = category;
                m_ammo = 0;
            }
            AddAmmo(amount);
        }

        private void AddAmmo(int amount)
        {
            m_ammo += amount;
            EchoSignalManager.Instance.EmitSignal<int>("kAddWeapAmmo", amount);
            EchoSignalManager.Instance.EmitSignal<string, int>("kWeapAmmoUpdated", m_ammoCategory, m_ammo);
        }

        /// <summary>
        /// Counts this car's hits in a row with one weapon; a hit with another weapon starts a
        /// new streak.
        /// </summary>
        void OnProjectileHit(Projectile projectile, CarScript launcherCar, CarScript hitCar)
        {
            if (launcherCar == null || launcherCar.gameObject != gameObject)
            {
                return;
            }

            if (projectile.WeaponId == ConsecutiveHitWeaponId)
            {
                ConsecutiveHitCount++;
            }
            else
            {
                ConsecutiveHitWeaponId = projectile.WeaponId;
                ConsecutiveHitCount = 1;
            }
        }

        void OnSpecialSwipe()
        {
            SpecialMeter meter = EchoServiceLocator.singleton.SpecialMeter;
            if (!isActiveAndEnabled || m_specialPrefab == null || meter == null || meter.ChargePercent < 1.0f || !IsSpecialUnlocked)
            {
                return;
            }

            meter.ChargePercent = 0.0f;
            GameObject special = Instantiate(m_specialPrefab, transform.position, transform.rotation);
            Nuke nuke = special.GetComponent<Nuke>();
            if (nuke != null)
            {
                nuke.Car = GetComponent<CarScript>();
            }
            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(special, m_specialFuseTime);
            EchoSignalManager.Instance.EmitSignal("SpecialFired");
        }
    }
}
