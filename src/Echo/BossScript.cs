/*
 * Registers this object as the service locator's Target on Start and clears Target when it is
 * destroyed.
 */
using UnityEngine;

namespace Echo
{
	public class BossScript : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
			EchoServiceLocator.singleton.Target = gameObject;
		}

        void OnDestroy()
        {
            EchoServiceLocator.singleton.Target = null;
        }

	}
}
