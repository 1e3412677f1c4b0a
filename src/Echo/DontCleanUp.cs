/*
 * Empty component with no fields or methods; its only effect is being attached.
 */
using UnityEngine;


namespace Echo
{
public class DontCleanUp : MonoBehaviour
	{

	}

}
