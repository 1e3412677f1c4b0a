/*
 * Scrolls this object's main texture at constant U and V speeds.
 */
using UnityEngine;

public class ESPUVScroller : MonoBehaviour
{
	public float UScrollSpeed;
	public float VScrollSpeed;
	private Renderer m_renderer;

	public ESPUVScroller ()
	{
	}

	void Start ()
	{
		m_renderer = GetComponent<Renderer> ();
	}

	void Update ()
	{
		// Modulo 1 keeps only the fractional part; at time 2.5 and speed 1 the offset is 0.5.
		Vector2 offset = new Vector2 (Time.time * UScrollSpeed % 1, Time.time * VScrollSpeed % 1);
		m_renderer.material.SetTextureOffset ("_MainTex", offset);
	}
}
