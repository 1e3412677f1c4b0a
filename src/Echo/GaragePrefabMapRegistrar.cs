/*
 * Registers this object's PrefabMap component with the service locator when the object wakes.
 */
using UnityEngine;

namespace Echo
{
	public class GaragePrefabMapRegistrar : MonoBehaviour 
	{
		Garage garage;
		
		void Awake()
		{
			EchoServiceLocator.singleton.PrefabMap = gameObject.GetComponent<PrefabMap>();
			GameObject o = GameObject.FindGameObjectWithTag("GarageUI");
		}
	}
}
