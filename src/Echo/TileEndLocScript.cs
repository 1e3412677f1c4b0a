using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Marks a road tile's far end; RoadBuilder places the next tile at this object's position.
	/// </summary>
	public class TileEndLocScript : MonoBehaviour
	{
	}
}
