/*
 * Each frame, moves two bend values of the curved-world controller back and forth between plus and
 * minus limits, giving the road a shifting hill and curve. Each value changes by its delta times
 * Time.timeScale and reverses direction when it reaches its limit. Nothing changes while paused or
 * while the player car is inactive.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace Echo
{
    public class BenderRTController : MonoBehaviour
    {
        public float MaxCurvature;
        public float MovingCurveDelta;
        public float MaxHill;
        public float MovingHillDelta;

        float m_curveVal;
        float m_hillVal;
        int m_curveDir = 1;
        int m_hillDir = 1;
        bool m_paused;

        int m_frames;

        public bool Pause { get { return m_paused; } set { m_paused = value; } }

        // Use this for initialization
        void Start()
        {
            m_frames = 0;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_paused || !EchoServiceLocator.singleton.PlayerCar.gameObject.activeInHierarchy)
                return;
            if (m_hillDir == 1)
            {
                // The step is applied per frame rather than per second, and a time scale of zero
                // freezes it. Example: with a delta of 0.01 and a limit of 1, the value takes 100
                // frames to climb from 0 to 1, then 200 frames to reach -1.
                m_hillVal += (MovingHillDelta * Time.timeScale);
                if (m_hillVal >= MaxHill)
                    m_hillDir = -1;
            }
            else
            {
                m_hillVal -= (MovingHillDelta * Time.timeScale);
                if (m_hillVal <= -MaxHill)
                    m_hillDir = 1;
            }

            if (m_curveDir == 1)
            {
                m_curveVal += (MovingCurveDelta * Time.timeScale);
                if (m_curveVal >= MaxCurvature)
                    m_curveDir = -1;
            }
            else
            {
                m_curveVal -= (MovingCurveDelta * Time.timeScale);
                if (m_curveVal <= -MaxCurvature)
                    m_curveDir = 1;
            }
            // The post-increment means the first two updates only build up the values, and writing
            // to the controller begins on the third.
            if (m_frames++ > 1)
            {
                // The hill value drives the X bend and the curve value drives the Y bend.
                CurvedWorld_Controller.get._V_CW_Bend_X = m_hillVal;
                CurvedWorld_Controller.get._V_CW_Bend_Y = m_curveVal;
            }
        }
    }
}
