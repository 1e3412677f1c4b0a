/*
 * Fires the shots it inherits on a countdown. Each frame, Update subtracts the frame time from
 * m_fireTimer. Once the timer reaches zero and the input gate allows, it resets the timer to
 * FireInterval and spends ammo before firing. The input handlers only set m_inputDown, which the
 * gate reads when OnlyOnInputDown is true.
 */
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Fires the managed shots every FireInterval seconds, or, with OnlyOnInputDown, only while
    /// the player holds a touch down.
    /// </summary>
    public class FixedRateFireManager : FireManager
    {
        public bool OnlyOnInputDown = false;
        public float FireInterval = 0.25f;

        /// <summary>
        /// Starts at zero, so the first frame the gate allows fires at once.
        /// </summary>
        private float m_fireTimer;
        private bool m_inputDown;

        public override void Awake()
        {
            base.Awake();

            EchoInputSignalManager.Instance.SubscribeToSignal<int>("InputBegan", OnInputBegan);
            EchoInputSignalManager.Instance.SubscribeToSignal<int>("InputEnded", OnInputEnded);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            EchoInputSignalManager.Instance.UnsubscribeToSignal<int>("InputBegan", OnInputBegan);
            EchoInputSignalManager.Instance.UnsubscribeToSignal<int>("InputEnded", OnInputEnded);
        }

        void OnInputBegan(int touch)
        {
            m_inputDown = true;
        }

        void OnInputEnded(int touch)
        {
            m_inputDown = false;
        }

        public override void Update()
        {
            m_fireTimer -= Time.deltaTime;
            // While the input gate holds it back, the timer keeps falling below zero, so a shot
            // fires on the first frame a touch begins.
            if (m_fireTimer <= 0.0f && (!OnlyOnInputDown || m_inputDown))
            {
                // The reset comes before UseAmmo, so with no ammo it retries once per FireInterval
                // rather than every frame.
                m_fireTimer = FireInterval;
                if (UseAmmo())
                {
                    FireShots();
                }
            }

            base.Update();
        }
    }
}
