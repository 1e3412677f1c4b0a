// Stand-in for the Curved World asset's controller (the asset and its shaders are not available here): keeps the
// bend values set on it.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        static CurvedWorld_Controller s_instance;

        public float _V_CW_Bend_X;
        public float _V_CW_Bend_Y;
        public float _V_CW_Bend_Z;

        // the controller in the scene, made on first use when there is none
        public static CurvedWorld_Controller get
        {
            get
            {
                if (s_instance == null) s_instance = FindObjectOfType<CurvedWorld_Controller>();
                if (s_instance == null) s_instance = new GameObject("CurvedWorld_Controller").AddComponent<CurvedWorld_Controller>();
                return s_instance;
            }
        }

        public Vector3 GetBend() { return new Vector3(_V_CW_Bend_X, _V_CW_Bend_Y, _V_CW_Bend_Z); }

        public void SetBend(Vector3 bend)
        {
            _V_CW_Bend_X = bend.x;
            _V_CW_Bend_Y = bend.y;
            _V_CW_Bend_Z = bend.z;
        }
    }
}
