using UnityEngine;

/// <summary>
/// Spawns one copy of m_testitem at (10, 0, 10) on start; m_testitem must be assigned.
/// </summary>
public class Cloner : MonoBehaviour {

	public GameObject m_testitem; 

	// Use this for initialization
	void Start ()
	{
		GameObject clonetest = Object.Instantiate(m_testitem);
		clonetest.transform.position= new Vector3(10,0,10);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
}
