using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    /// <summary>
    /// Fires a set of managed shots through a car's weapon launchers, each after its own delay.
    /// A manager with a powerup category fires only while the player's weapon manager holds ammo
    /// of that category; the subclasses decide when to fire.
    /// </summary>
    public class FireManager : MonoBehaviour
    {
        private class PendingShot
        {
            public ManagedShot Shot;
            public float Timer;
            public GameObject Target;
        }

        public List<ManagedShot> m_managedShots = new List<ManagedShot>();
        public string m_powerupCategory;

        protected GameObject m_target;

        private List<PendingShot> m_pendingShots = new List<PendingShot>();
        private bool m_firing;

        public virtual void Awake()
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Points each managed shot at the launcher with its launcher id.
        /// </summary>
        public void Initialize(WeaponLauncher[] launchers)
        {
            foreach (ManagedShot shot in m_managedShots)
            {
                foreach (WeaponLauncher launcher in launchers)
                {
                    if (launcher != null && launcher.LauncherId == shot.m_launcherId)
                    {
                        shot.m_launcher = launcher;
                    }
                }
            }
        }

        /// <summary>
        /// Also turns the managed shots' launchers toward the target.
        /// </summary>
        public void SetTarget(GameObject target)
        {
            m_target = target;
            foreach (ManagedShot shot in m_managedShots)
            {
                if (shot != null && shot.m_launcher != null)
                {
                    shot.m_launcher.SetTarget(target);
                }
            }
        }

        public void ClearDelayedShots()
        {
            m_pendingShots.Clear();
        }

        /// <summary>
        /// The car this manager belongs to; the player's managers sit on a child of the car.
        /// </summary>
        public CarScript Car
        {
            get { return GetComponentInParent<CarScript>(); }
        }

        /// <summary>
        /// The target set on this manager, else the car's own target.
        /// </summary>
        protected GameObject CurrentTarget
        {
            get
            {
                if (m_target != null)
                {
                    return m_target;
                }
                CarScript car = Car;
                return car != null ? car.Target : null;
            }
        }

        /// <summary>
        /// Spends one round of the powerup category's ammo; managers without a category, or on
        /// a car without a PlayerWeaponManager, always may fire.
        /// </summary>
        protected bool UseAmmo()
        {
            if (string.IsNullOrEmpty(m_powerupCategory))
            {
                return true;
            }
            CarScript car = Car;
            PlayerWeaponManager weaponManager = car != null ? car.GetComponent<PlayerWeaponManager>() : null;
            return weaponManager == null || weaponManager.UseAmmo(m_powerupCategory);
        }

        /// <summary>
        /// Queues every managed shot; each fires once its delay has run out, the first ones in
        /// the next Update. extraDelay pushes the whole round back.
        /// </summary>
        protected void FireShots(float extraDelay = 0.0f)
        {
            GameObject target = CurrentTarget;
            foreach (ManagedShot shot in m_managedShots)
            {
                if (shot != null)
                {
                    m_pendingShots.Add(new PendingShot { Shot = shot, Timer = extraDelay + shot.m_delay, Target = target });
                }
            }
        }

        /// <summary>
        /// Fires the queued shots whose delay has run out; once a round is over, the launchers'
        /// muzzle flashes stop.
        /// </summary>
        public virtual void Update()
        {
            for (int i = 0; i < m_pendingShots.Count; i++)
            {
                PendingShot pending = m_pendingShots[i];
                pending.Timer -= Time.deltaTime;
                if (pending.Timer <= 0.0f)
                {
                    m_pendingShots.RemoveAt(i--);
                    pending.Shot.Fire(pending.Target);
                    m_firing = true;
                }
            }

            // also once the queued shots were cleared
            if (m_firing && m_pendingShots.Count == 0)
            {
                m_firing = false;
                foreach (ManagedShot shot in m_managedShots)
                {
                    if (shot != null && shot.m_launcher != null)
                    {
                        shot.m_launcher.StopMuzzleFlash();
                    }
                }
            }
        }
    }
}
