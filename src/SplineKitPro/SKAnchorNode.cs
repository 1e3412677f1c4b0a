using UnityEngine;

namespace SplineKitPro { 
    /// <summary>
    /// Spline Kit Pro: Anchor Node
    /// 
    /// A spline node that can be placed at a given tension value along its spline.
    /// </summary>
    [ExecuteInEditMode]
    public class SKAnchorNode : SKNode
    {
        // internal tension position
        [SerializeField] private float m_tVal=0;

        // tension position along the spline
        public override float tVal {
            get { return m_tVal; }
            // No clamping here, unlike SetStartTValue, which checks the value against the spline
            // first.
            set { m_tVal = value; }
        }

        // Use this for initialization
        void Start () {
            InitSignals();
	    }

        void OnDestroy() {
        }

        void InitSignals() {
            // Check for valid Scene parameters
            if (gameObject.activeInHierarchy && isActiveAndEnabled) {
            }
        }

        public void SetStartTValue(float tvalue) {
            Vector3 val = Vector3.zero;
            // tVal and the position change together, and only when Evaluate reports success;
            // otherwise both keep their old values.
            if(Spline.Evaluate(tvalue, ref val)) {
                this.m_tVal = tvalue;
                this.transform.position = val;
            }
        }

    } // class SKAnchorNode
} // namespace SplineKitPro
