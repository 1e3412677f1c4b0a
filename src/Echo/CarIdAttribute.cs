/*
 * Parameterless PropertyAttribute that only tags serialized fields and holds no data.
 */
using UnityEngine;
using Echo;

namespace Echo
{
	public class CarIdAttribute : PropertyAttribute
	{
		public CarIdAttribute() 
		{
		}
	}
}
