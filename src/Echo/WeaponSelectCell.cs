using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	/// <summary>
	/// A weapon cell of the weapons screen; the badge marks a weapon with an upgrade to see.
	/// </summary>
	public class WeaponSelectCell : MonoBehaviour
	{
		public Image BadgeImage;
	}
}
