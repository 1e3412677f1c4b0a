/*
 * Drives an on-screen charge slider. The slider fills slowly over time while a player car exists,
 * and jumps by set fractions when the player destroys or rams tagged objects. The meter registers
 * itself with the service locator in Awake and subscribes to the scoring signal in Start.
 * AddCharge is the shared step that raises the slider, recolors the fill and emits
 * "SpecialCharged" once full, while the ChargePercent setter writes the value directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class SpecialMeter : MonoBehaviour
    {
        //assigned in editor
        [SerializeField]
        private Slider m_slider = null;
        [SerializeField]
        private Image m_fill = null;

        //tweakables
        [SerializeField]
        private float m_pctFodderRam = 0.01f;

        [SerializeField]
        private float m_pctFodderDestroy = 0.07f;

        [SerializeField]
        private float m_pctAiRam = 0.1f;

        [SerializeField]
        private float m_pctAiDestroy = 0.2f;

        [SerializeField]
        private float m_pctWeaponLauncherDestroy = 0.15f;

        [SerializeField]
        private float m_chargeRate = 60.0f;

        /// <summary>
        /// Reads and writes the slider's value; writing goes through SetChargePercent, which clamps
        /// and recolors but emits no signal.
        /// </summary>
        public float ChargePercent
        {
            get { return m_slider.value; }
            set { SetChargePercent(value); }
        }

        #region Unity Methods
        void Awake()
        {
            EchoServiceLocator.singleton.SpecialMeter = this;
        }

        void Start()
        {
            EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>(
                "PlayerDestroyedObj", OnPlayerScored);
        }

        void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal<GameObject, int, bool, string>(
                "PlayerDestroyedObj", OnPlayerScored);
        }

        /// <summary>
        /// Clamp01 keeps the value within 0..1, so 1.3 becomes 1 and paints the fill yellow, and
        /// -0.2 becomes 0 with a white fill.
        /// </summary>
        void SetChargePercent(float pct)
        {
            m_slider.value = Mathf.Clamp01(pct);

            if (m_slider.value < 1.0f)
            {
                m_fill.color = Color.white;
            }
            else
            {
                m_fill.color = Color.yellow;
            }
        }
        
        /// <summary>
        /// Emits "SpecialCharged" on every call that leaves the value at or above 1, including
        /// score bonuses that arrive while the meter is already full.
        /// </summary>
        void AddCharge(float pctChange)
        {
            m_slider.value += pctChange;

            if (m_slider.value < 1.0f)
            {
                m_fill.color = Color.white;
            }
            else
            {
                m_fill.color = Color.yellow;
                EchoInputSignalManager.Instance.EmitSignal("SpecialCharged");
            }
        }

        /// <summary>
        /// Charge comes only from tagged objects: fodder and AI cars give more when destroyed than
        /// when rammed, a weapon launcher gives the same amount either way, and a null or any other
        /// object gives none.
        /// </summary>
        void OnPlayerScored(GameObject hitObj, int points, bool fromRam, string hitType)
        {
            if (hitObj != null)
            {                
                if (hitObj.CompareTag("Fodder"))
                {
                    float dPct = (fromRam ? m_pctFodderRam : m_pctFodderDestroy);
                    AddCharge(dPct);
                }
                else if (hitObj.CompareTag("AiCar"))
                {
                    float dPct = (fromRam ? m_pctAiRam : m_pctAiDestroy);
                    AddCharge(dPct);
                }
                else if (hitObj.CompareTag("WeaponLauncher"))
                {
                    float dPct = m_pctWeaponLauncherDestroy;
                    AddCharge(dPct);
                }
            }
        }

        void Update()
        {
            if (EchoServiceLocator.singleton.PlayerCar == null)
            {
                // No player, no charge
                return;
            }
            UpdateCharge();
        }

        void UpdateCharge()
        {
            if (m_slider.value < 1.0f)
            {
                // Time.deltaTime / m_chargeRate makes m_chargeRate the number of seconds for a
                // full charge from empty; with 60 and a 0.02 s frame this adds about 0.00033.
                float dPct = Time.deltaTime / m_chargeRate;               

                AddCharge(dPct);
            }
        }

        void UpdatePosition()
        {
            if (Camera.main == null)
                return;

            Vector3 target = EchoServiceLocator.singleton.PlayerCar.transform.position;
            Vector3 screenPt = Camera.main.WorldToScreenPoint(target);

            Vector3 newPos = new Vector3(screenPt.x, screenPt.y - 90.0f, screenPt.z);
            GetComponent<RectTransform>().position = newPos;
        }
        #endregion Unity Methods
    }
}
