/*
 * Damages enemies caught in an expanding particle shockwave, each at most once. Every frame it
 * derives a radius from the particle system's size curve, hits Fodder and AiCar colliders inside
 * it through HealthComp with the player car as source, records them in the skip list, and
 * exterminates itself once the radius reaches the full size.
 */
namespace Echo {
using UnityEngine;
using System.Collections.Generic;

public class Shockwave : MonoBehaviour
{
	private float m_damageAtCenter = 100;
	private float m_radius;
	private List<GameObject> m_skipList = new List<GameObject>();
	public float DamageAtCenter { get {return m_damageAtCenter; } set { m_damageAtCenter = value; } }

	public void AddToSkipList(GameObject skipObj)
	{
		m_skipList.Add(skipObj);
	}

	void Update()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		// A tenth of the start size, used as both final radius and falloff distance; start size 20
		// gives 2.
		float scaler = ps.startSize * 0.1f;
		m_radius = ps.sizeOverLifetime.size.Evaluate(ps.time) * scaler;

		
		int enemyLayerMask = LayerMask.GetMask("Fodder") | LayerMask.GetMask("AiCar");

		foreach (Collider collider in Physics.OverlapSphere(transform.position, m_radius, enemyLayerMask))
		{
			GameObject obj = collider.gameObject;

			// Objects passed to AddToSkipList beforehand are never hit.
			if (m_skipList.Contains(obj)) continue;
			m_skipList.Add(obj);

			HealthComp fodderHealth = obj.GetComponent<HealthComp>();
			if (fodderHealth != null)
			{
				float dist = Vector3.Distance(transform.position, obj.transform.position);
				// Damage is the centre damage scaled by one less distance over scaler, so it is full
				// at the centre and falls to zero at the full radius.
				float hitStrength = 1.0f - Mathf.Clamp01(dist / scaler);
				RaycastHit hit = new RaycastHit();
				hit.point = obj.transform.position;
				// With start size 20 and default damage, an object 0.5 from the centre takes 100 ×
				// 0.75 = 75.
				fodderHealth.TakeDamage(m_damageAtCenter * hitStrength, hit, EchoServiceLocator.singleton.PlayerCar.gameObject, "Shockwave");
			}
		}

		if(m_radius >= scaler)
		{
			VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate( gameObject, 0f );
		}

	}

}
}
