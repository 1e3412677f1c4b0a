using UnityEngine;

/// <summary>
/// Simulates the child particles on unscaled time so they keep running during MENU PAUSE
/// </summary>
public class NoPauseParticle : MonoBehaviour 
{
	private ParticleSystem[] m_particles;


	void Awake()
	{
		m_particles = gameObject.GetComponentsInChildren<ParticleSystem>();
	}

	void Update()
	{
		for (int i = 0; i < m_particles.Length; i++)
		{
			// Simulates on unscaled time and leaves the timescale pause alone; restart is false,
			// so each call adds onto the current state. Children are in the list themselves, so
			// each system is simulated without its children.
			m_particles[i].Simulate( Time.unscaledDeltaTime, false, false);
		}
	}
}
