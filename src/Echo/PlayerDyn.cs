using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Steers the player's car by swipes: a move of the finger shifts the car sideways by the
    /// move times SwipeSensitivity, kept on the road. Also holds the tint of the player's bullets.
    /// </summary>
    public class PlayerDyn : MonoBehaviour
    {
        public static float SwipeSensitivity = 5.0f;

        [SerializeField] private Color m_bulletTint = Color.white;

        /// <summary>
        /// Half the road width in feet.
        /// </summary>
        private const float kMaxX = 22.0f;

        public Color BulletTint
        {
            get { return m_bulletTint; }
        }

        void Awake()
        {
            EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveLeft", OnMove);
            EchoInputSignalManager.Instance.SubscribeToSignal<float>("MoveRight", OnMove);
        }

        void OnDestroy()
        {
            EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveLeft", OnMove);
            EchoInputSignalManager.Instance.UnsubscribeToSignal<float>("MoveRight", OnMove);
        }

        void OnMove(float delta)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            Vector3 pos = transform.position;
            float maxX = kMaxX * MathHelper.FeetToMeters;
            pos.x = Mathf.Clamp(pos.x + delta * SwipeSensitivity, -maxX, maxX);
            transform.position = pos;
        }
    }
}
