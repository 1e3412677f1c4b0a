/*
 * Runs the intro car: spline commands fire its left and right guns at the player car, and contact
 * with the player or with an object whose name contains BossCream drains its health to zero once
 * and spawns a destroy effect.
 */
using System;
using UnityEngine;

namespace Echo
{
	public class BossCreamIntroAiCarBrain : MonoBehaviour
	{
		[SerializeField] private GameObject m_destroyPfxPrefab = null;
		[SerializeField] private BurstFireManager m_leftFireManager = null;
		[SerializeField] private BurstFireManager m_rightFireManager = null;
		
		private bool m_destroyed = false;

		private void ShootLeft(SplineKitPro.SKCmd cmd) {
			if(m_leftFireManager != null) {
				GameObject target = null;
				// The target is the player car only when the HUD exists; otherwise the gun gets a
				// null target.
				if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.InGameHud != null) {
					target = EchoServiceLocator.singleton.PlayerCar.gameObject;
				}
				m_leftFireManager.SetTarget(target);
				m_leftFireManager.Shoot();
			}
		}

		private void ShootRight(SplineKitPro.SKCmd cmd) {
			if(m_rightFireManager != null) {
				GameObject target = null;
				if(EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.InGameHud != null) {
					target = EchoServiceLocator.singleton.PlayerCar.gameObject;
				}
				m_rightFireManager.SetTarget(target);
				m_rightFireManager.Shoot();
			}
		}

		private void OnTriggerEnter(Collider other) {
			// boss collision with player or player-spawned enemies
			if(other.gameObject.name.Contains("BossCream") || other.gameObject.tag.Equals("Player")) { 
				if(m_destroyed == false) {
					if (Debug.isDebugBuild) Debug.Log("COLLIDED");
					HealthComp healthComp = GetComponent<HealthComp>();
					if (healthComp != null)
					{
						// A delta of minus the current health brings it to zero in one hit; the
						// effect object is removed after 5 seconds.
						healthComp.AddDelta(-healthComp.Health, -Vector3.up, other.gameObject, "Drop Bomb");

						if (m_destroyPfxPrefab != null)
						{
							var destroyPfx = Instantiate(m_destroyPfxPrefab, transform.position, transform.rotation);
							VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(destroyPfx, 5f);
						}
					}
					// Set even without a HealthComp, so every later contact is ignored.
					m_destroyed = true;
				}
			}
		}
	}
}
