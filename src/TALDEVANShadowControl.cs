/*
 * At Start, copies ShadowDistance into the global quality settings and logs it.
 */
using UnityEngine;

public class TALDEVANShadowControl : MonoBehaviour
{
	public float ShadowDistance;

	void Start()
	{
		QualitySettings.shadowDistance = ShadowDistance;
		Debug.Log("Setting shadowDistance = "+ShadowDistance);
	}
}
