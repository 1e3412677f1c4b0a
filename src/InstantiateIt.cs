/*
 * On Start, spawns m_count copies of m_prefab along the x axis, 5 units apart from the origin.
 */
using UnityEngine;

public class InstantiateIt : MonoBehaviour {

	public GameObject m_prefab;
	public int m_count;

	// Use this for initialization
	void Start () 
	{
		for (int count = 0; count < m_count; count++)
		{
			GameObject go = Instantiate(m_prefab);
			Vector3 pos = new Vector3(count * 5.0f, 0, 0);
			go.transform.position = pos;
		}		
	}
}
