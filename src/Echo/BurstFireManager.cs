/*
 * Awake subscribes to the three shoot input signals and OnDestroy drops them; each handler shoots
 * only if its Use flag is set and the component is active. Shoot spends ammo, then queues
 * ProjectilesPerBurst rounds through the base FireShots, each staggered by one round interval, and
 * the base Update fires them as their delays run out.
 */
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Fires bursts: ProjectilesPerBurst rounds of the managed shots, ProjectilesPerSec rounds a
    /// second. A burst starts on Shoot, on the chosen player inputs, or every BurstInterval
    /// seconds while AutoFire is on.
    /// </summary>
    public class BurstFireManager : FireManager
    {
        [SerializeField] private bool m_autoFire = false;

        public bool UseTapToShoot = false;
        public bool UseSwipeUpToShoot = false;
        public bool UseSwipeDownToShoot = false;
        public int ProjectilesPerSec = 10;
        public int ProjectilesPerBurst = 1;
        public float BurstInterval = 1.0f;
        public float BurstTimer = 1.0f;

        public bool AutoFire
        {
            get { return m_autoFire; }
            set { m_autoFire = value; }
        }

        public override void Awake()
        {
            base.Awake();

            EchoInputSignalManager.Instance.SubscribeToSignal("ShootTap", OnShootTap);
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeUp", OnShootSwipeUp);
            EchoInputSignalManager.Instance.SubscribeToSignal("kShootSwipeDown", OnShootSwipeDown);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            EchoInputSignalManager.Instance.UnsubscribeToSignal("ShootTap", OnShootTap);
            EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeUp", OnShootSwipeUp);
            EchoInputSignalManager.Instance.UnsubscribeToSignal("kShootSwipeDown", OnShootSwipeDown);
        }

        /// <summary>
        /// Queues one burst, if the powerup category has ammo.
        /// </summary>
        public void Shoot()
        {
            // One ammo round pays for the whole burst; with none left, nothing is queued.
            if (!UseAmmo())
            {
                return;
            }

            // Round n is delayed n times this interval: at 10 per second, a burst of 3 goes out at
            // 0, 0.1 and 0.2 s; at 0 or less, every round is queued with no extra delay.
            float roundInterval = ProjectilesPerSec > 0 ? 1.0f / ProjectilesPerSec : 0.0f;
            for (int i = 0; i < ProjectilesPerBurst; i++)
            {
                FireShots(i * roundInterval);
            }
        }

        void OnShootTap()
        {
            // The subscription lasts until OnDestroy, so a disabled manager still receives the
            // signal and must ignore it here.
            if (UseTapToShoot && isActiveAndEnabled)
            {
                Shoot();
            }
        }

        void OnShootSwipeUp()
        {
            if (UseSwipeUpToShoot && isActiveAndEnabled)
            {
                Shoot();
            }
        }

        void OnShootSwipeDown()
        {
            if (UseSwipeDownToShoot && isActiveAndEnabled)
            {
                Shoot();
            }
        }

        public override void Update()
        {
            if (m_autoFire)
            {
                // The timer only counts down while AutoFire is on; turning it off keeps the
                // remaining time.
                BurstTimer -= Time.deltaTime;
                if (BurstTimer <= 0.0f)
                {
                    BurstTimer = BurstInterval;
                    Shoot();
                }
            }

            base.Update();
        }
    }
}
