using UnityEngine;

namespace Echo
{
    /// <summary>
    /// What a WeaponLauncher sets on any projectile it spawns.
    /// </summary>
    public interface IProjectile
    {
        void SetLauncher(GameObject launcher);
        void SetTypeId(string typeId);
        void SetWeaponUpgradeCategory(int category);
        void SetTarget(GameObject target, float pitchSmoother, float headingSmoother, float homingRadius);
    }
}
