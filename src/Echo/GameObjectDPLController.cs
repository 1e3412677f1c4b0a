/*
 * Sets this GameObject active on Start, or on any later UpdateActiveState call, only when the
 * performance manager's current level is at least _EnableLevel. Without a manager, nothing
 * changes.
 */
using UnityEngine;

namespace Echo
{
    public class GameObjectDPLController : MonoBehaviour
    {
        public EchoPerformanceManager.DevicePerformanceLevel _EnableLevel;

        void Start()
        {
            UpdateActiveState();
        }

        public void UpdateActiveState()
        {
            EchoPerformanceManager pMan = EchoServiceLocator.singleton.PerformanceManager;
            if (pMan != null)
            {
                gameObject.SetActive(pMan.CurrentDPL >= _EnableLevel);
            }
        }
    }
}
