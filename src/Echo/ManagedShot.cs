using UnityEngine;

namespace Echo
{
    /// <summary>
    /// One shot a FireManager fires: which launcher, which projectile, and how it flies. The
    /// launcher is found by m_launcherId when the FireManager is initialized with the car's
    /// launchers.
    /// </summary>
    [System.Serializable]
    public class ManagedShot
    {
        public WeaponLauncher m_launcher;
        public string m_launcherId;
        public string m_projectileType;
        public int m_weaponUpgradeCategory;
        public float m_delay;
        public float m_hSpread;
        public float m_vSpread;
        public float m_pitchSmoother = -1.0f;
        public float m_headingSmoother = -1.0f;
        public float m_homingRadius = -1.0f;

        public void Fire(GameObject target)
        {
            if (m_launcher == null)
            {
                return;
            }

            m_launcher.StartMuzzleFlash();
            m_launcher.Shoot(m_projectileType, m_weaponUpgradeCategory, m_hSpread, m_vSpread, target, m_pitchSmoother, m_headingSmoother, m_homingRadius);
        }
    }
}
