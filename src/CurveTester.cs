/*
 * Each frame publishes _gCurvature globally, moving x by 0.2 and reversing once past ±2.
 */
using UnityEngine;

public class CurveTester : MonoBehaviour
{
	private Vector4 curve = new Vector4(0,0,0,0);
	private float delta = 0.2f;
	void Update ()
	{	
		Shader.SetGlobalVector("_gCurvature",curve);   

		curve.x += delta;
		if (Mathf.Abs(curve.x)>2f)
			delta *=-1f;
	}
}
