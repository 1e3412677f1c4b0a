using UnityEngine;


public class LineAnimScript : MonoBehaviour 
{
	public Color startColor;
	public Color endColor;
	private LineRenderer m_lineRender;

	// Use this for initialization
	void Start () 
	{
		m_lineRender = GetComponent<LineRenderer>();

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Colours are reapplied every frame so changes made in the inspector or by an animation
		// show up live.
		m_lineRender.SetColors(startColor, endColor);
	}
}
