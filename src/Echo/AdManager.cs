namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// The hub's ad service. No ads are shown here; nothing calls into it.
	/// </summary>
	public class AdManager : MonoBehaviour
	{
	}
}
