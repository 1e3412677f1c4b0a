/*
 * Each active ShootTap is compared with the previous tap's time; a pair within kDoubleTapTime
 * fires every managed shot once, if the cooldown is over and ammo is spent, and restarts the
 * cooldown.
 */
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Fires the managed shots on a double tap (two taps within kDoubleTapTime), then waits
    /// m_cooldown seconds before it can fire again.
    /// </summary>
    public class DoubleTapFireManager : FireManager
    {
        private const float kDoubleTapTime = 0.3f;

        public float m_cooldown = 1.0f;

        private float m_cooldownTimer;
        private float m_lastTapTime = -1.0f;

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
            if (!isActiveAndEnabled)
            {
                return;
            }

            // A value of -1 means no first tap is waiting; taps at 5.0 and 5.25 s pair, but 5.0
            // and 5.4 s do not.
            bool doubleTap = m_lastTapTime >= 0.0f && Time.time - m_lastTapTime <= kDoubleTapTime;
            m_lastTapTime = Time.time;
            if (doubleTap && m_cooldownTimer <= 0.0f && UseAmmo())
            {
                // Clearing it keeps a third quick tap from pairing with the second and firing
                // again.
                m_lastTapTime = -1.0f;
                m_cooldownTimer = m_cooldown;
                FireShots();
            }
        }

        public override void Update()
        {
            m_cooldownTimer -= Time.deltaTime;

            base.Update();
        }
    }
}
