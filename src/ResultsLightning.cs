/*
 * Draws a randomized lightning bolt between two world points through the ThunderAndLightning
 * LightningBoltScript on the same GameObject. Awake caches that script, and each MakeLightning
 * call combines fixed shape settings with a random growth speed and a freshly seeded random
 * source, then keeps the new bolt in Bolt.
 */
using System;

using UnityEngine;

using DigitalRuby.ThunderAndLightning;

public class ResultsLightning : MonoBehaviour
{
    public LightningBoltScript m_lightningBoltScript;
    public LightningBolt Bolt;
	

	void Awake()
	{
        // Overwrites any inspector reference with the component on this GameObject.
        m_lightningBoltScript = gameObject.GetComponent<LightningBoltScript>();
	}
	
	public void MakeLightning( Vector3 _start, Vector3 _end, float _delay)
	{
		int boltCount = 1;
		
		// random growth speed
		float growthMultiplier = UnityEngine.Random.Range(0.1f, 0.25F);
		
		// delay between spawning bolts
		float delayBetweenBolts = _delay;
		
		// random seed
		int rs = UnityEngine.Random.Range(10, 200000);
		// The seed comes from Unity's int range, which excludes the upper bound.
		System.Random r = new System.Random(rs);
		
		// parameters to pass into create lightning method
		Vector3 start = _start;
		Vector3 end = _end;
		int generations = 6;
		float jaggedness = 0.2F;
		float trunkWidth = 1;
		float glowIntensity = 0.1F;
		float glowWidthMultiplier = 4;
		float forkedness = 0.5F;

		float fadePercent = 0.15F;
		
        // Growth is at least 0.1, so the lifetime floor of 1/30 s never applies.
        float boltLifeTime = Mathf.Max(1.0f / 30.0f, growthMultiplier / boltCount);
		
		float boltDelayModifier = 0.0f;
		while (boltCount-- > 0)
		{
			// The loop runs once and boltCount is already 0 inside it, so the lifetime gets a
			// random factor between 0.8 and 1.2.
			LightningBoltParameters p = new LightningBoltParameters
			{
                Start = start,
                End = end,
				Generations = generations,
                LifeTime = (boltCount == 1 ? boltLifeTime : boltLifeTime * (((float)r.NextDouble() * 0.4f) + 0.8f)),
				Delay = delayBetweenBolts,
				ChaosFactor = jaggedness,
				TrunkWidth = trunkWidth,
				GlowIntensity = glowIntensity,
				GlowWidthMultiplier = glowWidthMultiplier,
				Forkedness = forkedness,
				Random = r,
				FadePercent = fadePercent,
				GrowthMultiplier = growthMultiplier
            };

            Bolt = m_lightningBoltScript.CreateLightningBolt(p);
			
			delayBetweenBolts += boltLifeTime * (((float)r.NextDouble() * 0.8f) + 0.4f);
		}
    }
}
