using UnityEngine;

namespace Echo
{
	/// <summary>
	/// One drop pattern of the cream boss: the cone locators under this object, each a landing spot.
	/// </summary>
	public class BossConePattern : MonoBehaviour
	{
		public BossConeLocator[] ConeLocators
		{
			get { return GetComponentsInChildren<BossConeLocator>(); }
		}
	}
}
