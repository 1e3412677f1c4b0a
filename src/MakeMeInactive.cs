/*
 * Lets other code or events deactivate this object by calling MakeInactive.
 */
using UnityEngine;

public class MakeMeInactive : MonoBehaviour 
{
	public void MakeInactive()
	{
		gameObject.SetActive(false);
	}
}
