using UnityEngine;

namespace Echo
{
	/// <summary>
	/// A cone's landing spot in a BossConePattern, with the delay before its cone is lobbed.
	/// </summary>
	public class BossConeLocator : MonoBehaviour
	{
		[SerializeField]
		private float m_delay;

		public float Delay { get { return m_delay; } }
	}
}
