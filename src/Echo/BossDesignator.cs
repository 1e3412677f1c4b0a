namespace Echo
{
	using UnityEngine;

	/// <summary>
	/// Marks a boss car; bosses are tagged "AiCar" like other enemies, and this tells them apart.
	/// </summary>
	public class BossDesignator : MonoBehaviour
	{
	}
}
