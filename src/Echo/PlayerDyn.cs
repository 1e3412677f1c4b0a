using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Steers the player's car by swipes: a move left or right asks the car's nav brain to change
    /// one lane that way. Also holds the tint of the player's bullets.
    /// </summary>
    public class PlayerDyn : MonoBehaviour
    {
        public static float SwipeSensitivity = 5.0f;

        [SerializeField] private Color m_bulletTint = Color.white;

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
            AiNavBrain navBrain = GetComponent<AiNavBrain>();
            if (delta < 0)
                navBrain.BumpPlayerToLeft();
            else
                navBrain.BumpPlayerToRight();
        }
    }
}
