/*
 * On wake, sets the material's _WindowColor to a random entry of the static color table.
 */
using UnityEngine;

public class ColorizeSign : MonoBehaviour
{
	private static Color[] s_colors = { Color.magenta, Color.green, Color.yellow, Color.magenta };
	void Awake()
	{
		Renderer r = GetComponent<Renderer>();	
		int randomColor = Random.Range(0, s_colors.Length);
		r.material.SetColor("_WindowColor", s_colors[randomColor]);
	}
}
