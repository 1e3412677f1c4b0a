using UnityEngine;

/// <summary>
/// Destroys its GameObject selfdestruct_in seconds after it starts.
/// </summary>
public class SelfDestruct : MonoBehaviour
{
	public float selfdestruct_in = 2.0f;

	void Start()
	{
		Destroy(gameObject, selfdestruct_in);
	}
}
