/*
 * Converts between x positions in meters and lane numbers spaced ten feet apart; lane 2 sits at x
 * = 0.
 */
namespace Echo
{
	using UnityEngine;
	
	public class MathHelper
	{
		public static float FeetToMeters = 0.3048f;
		public static int calculateLane( float _xVal )
		{
			return (int)(((_xVal + 1f) / FeetToMeters + 20f) / 10f);
		}
		
		public static float calcuateXFromLane( int _lane )
		{
			return (_lane * 10f - 20f) * FeetToMeters;
		}
	}
}
