/*
 * On wake, picks one of the first three myColors at random for both the material and the car's
 * debris color.
 */
using UnityEngine;
using Echo;

public class ColorizeFodder : MonoBehaviour {

public CarScript myCarScript;

public Color[] myColors = new Color[3];

	void Awake()
	{
		Renderer r = GetComponent<Renderer>();	
		int randomColor = Random.Range(0,3);
		r.material.color = myColors[randomColor] ;
		myCarScript.m_debrisCubeColor = myColors[randomColor] ;
	}

}
