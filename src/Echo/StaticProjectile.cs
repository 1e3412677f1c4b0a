using UnityEngine;
using SplineKitPro;

namespace Echo
{
    /// <summary>
    /// A projectile that is lobbed onto the road and then stays there, such as the boss's cones.
    /// When its lob lands it reports "kDropConeComplete"; a car other than its owner that drives
    /// into it takes m_damage and the projectile is removed, reported as done if it had not landed.
    /// </summary>
    public class StaticProjectile : MonoBehaviour
    {
        [SerializeField] private float m_damage = 10.0f;

        private CarScript m_car;
        private bool m_landed;

        public CarScript Car
        {
            get { return m_car; }
            set { m_car = value; }
        }

        void Awake()
        {
            SKSplineSignalManager.Instance.SubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
        }

        void OnDestroy()
        {
            SKSplineSignalManager.Instance.UnsubscribeToSignal<SKSplineAnimator>("kSplineAnimComplete", OnSplineAnimComplete);
        }

        void OnSplineAnimComplete(SKSplineAnimator splineAnim)
        {
            if (splineAnim != null && splineAnim.gameObject == gameObject)
            {
                m_landed = true;
                EchoSignalManager.Instance.EmitSignal<GameObject>("kDropConeComplete", gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            HealthComp health = other.GetComponentInParent<HealthComp>();
            CarScript car = other.GetComponentInParent<CarScript>();
            if (health == null || car == null || car == m_car)
            {
                return;
            }

            health.TakeDamage(m_damage, transform.position, m_car != null ? m_car.gameObject : null, "StaticProjectile");
            if (!m_landed)
                EchoSignalManager.Instance.EmitSignal<GameObject>("kDropConeComplete", gameObject);
            VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject);
        }
    }
}
