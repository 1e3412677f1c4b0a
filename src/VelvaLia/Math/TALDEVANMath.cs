using UnityEngine;
using System;

namespace VelvaLia.Math
{
/// <summary>
/// Static easing helpers. Each call moves a value a fraction of the remaining gap toward its
/// target, by at least a minimum step, and never past the target.
/// </summary>
public class TALDEVANMath {
	public TALDEVANMath() {}
 	
	/*************************************************************************************************
	Control Targets
	
	The following functions allow you to control something targeting a value.  The important thing
	to note about these functions is:
	
	-	You have the values swap around so they aren't target, current, percentage, but
		current, target, percentage.  This is simply used to keep with the KISS (Keep It Simple Stupid)
		Principle for keeping your code simple and easy to understand.
		
	/*************************************************************************************************/
	 public static float Select ( float a, float b, float c ) {
		// A negative selector returns c. Zero or positive returns b, so a zero sign counts as the
		// "add" direction.
		return a<0 ? c : b;
	}
 
	/*************************************************************************************************
	Easy In values.
	
	These functions will use a modified asymptote to control your change within time controls like 
	update and lateupdate.
	/*************************************************************************************************/
	public static float SmoothEasyIn ( float currentValue, float targetValue, float percent, float tolerance ) {
		// Clamping keeps the proportional step between none and the whole gap. With percent 0 the
		// step is exactly tolerance, so a zero tolerance would never move.
		percent = Mathf.Clamp01(percent);
		
		float change = targetValue - currentValue;
		float absoluteChange = Mathf.Abs(change);
		float	changeSign = Mathf.Sign(change);
		
		//get our powered change
		float newChange = Mathf.Min( Mathf.Max( absoluteChange * percent, tolerance ), absoluteChange );
		// Example: current 0, target 10, percent 0.2, tolerance 0.5 gives a step of 2. At a gap of
		// 0.3 the floor of 0.5 is capped to 0.3, so the value lands exactly on target.
		return Select(changeSign, currentValue + newChange, currentValue - newChange );	
	}
	
	
		//vector accessor...XYZ
	public static Vector3 SmoothEasyIn(Vector3 currentValue, Vector3 targetValue, float percent, float tolerance) {
		Vector3 desiredVal = Vector3.zero;
		desiredVal.x = SmoothEasyIn( currentValue.x, targetValue.x, percent, tolerance );
		desiredVal.y = SmoothEasyIn( currentValue.y, targetValue.y, percent, tolerance );
		desiredVal.z = SmoothEasyIn( currentValue.z, targetValue.z, percent, tolerance );
		return desiredVal;
	}
	
	
	/// <summary>
	/// Angles here are radians, expected in the -PI..PI range.
	/// </summary>
	public static float SmoothEasyInAngle(float currentValue, float targetValue, float percent, float tolerance) {
		
			//determine our change.
			float change = targetValue - currentValue;
			// System.Math.Sign returns 0 for no change. Select then adds a zero step, so the value
			// stays put.
			float absoluteChange = System.Math.Abs(change);
			float changeSign = System.Math.Sign(change);
		
			//do a pseudo if statement to determine if the absolute change is greater than Pi or not.
			float sout = (float)(absoluteChange - System.Math.PI);
			// A gap wider than PI is eased the short way round. Its size becomes 2PI minus the gap
			// and its direction flips. Example: 3.0 toward -3.0 gives a gap of 6.0, which becomes
			// about 0.283 going upward.
			absoluteChange = Select(sout, (float)(System.Math.PI*2.0 - absoluteChange), absoluteChange);
			changeSign = Select (sout, -changeSign, changeSign);
		
			//get our powered change
			float newChange = Mathf.Min( Mathf.Max( absoluteChange * percent, tolerance ), absoluteChange );
		
			float returnVal = Select(changeSign, currentValue + newChange, currentValue - newChange );
			// Wraps one turn at most, so the result lies in [-PI, PI). Continuing the example,
			// 3.283 becomes about -3.0. Exactly PI maps to -PI.
			returnVal = Select((float)(returnVal - System.Math.PI), (float)(returnVal - 2.0*System.Math.PI), Select((float)(returnVal + System.Math.PI), returnVal, (float)(returnVal + 2.0*System.Math.PI)));
		
			//brings it back into the -Pi/Pi range
			return returnVal;
	}
	
	/// <summary>
	/// Eases each Euler axis on its own through the float overload, in radians, then rebuilds the rotation.
	/// </summary>
	public static Quaternion SmoothEasyInAngle(Quaternion currentValue, Quaternion targetValue, float percent, float tolerance)
	{
		//returns a quaternion, using SmoothEasyInAngle(Float ... )
		Vector3 tmpEulerAngles = Vector3.zero;
		tmpEulerAngles.x = SmoothEasyInAngle( currentValue.eulerAngles.x * Mathf.Deg2Rad, targetValue.eulerAngles.x * Mathf.Deg2Rad, percent, tolerance );
		tmpEulerAngles.y = SmoothEasyInAngle( currentValue.eulerAngles.y * Mathf.Deg2Rad, targetValue.eulerAngles.y * Mathf.Deg2Rad, percent, tolerance );
		tmpEulerAngles.z = SmoothEasyInAngle( currentValue.eulerAngles.z * Mathf.Deg2Rad, targetValue.eulerAngles.z * Mathf.Deg2Rad, percent, tolerance );
		return Quaternion.Euler (tmpEulerAngles * Mathf.Rad2Deg);
	}
	
/*************************************************************************************************
Easy In (Time Critical) values.

These functions will use a modified asymptote to control your change, but time critical
ensures that you hit your target within your target frame rate time. 

-	You could notice some roughness if it has to compensate strongly due to a stutter.
-	If your delta time is negative, this function will start to misbehave.	
/*************************************************************************************************/
	public static float SmoothEasyInTC ( float currVal, float desiredVal, float percentage, float minChange ) {	
		// The clamp keeps 1 - percentage within 0..1 for the Pow below. A negative base with a
		// fractional exponent would give NaN.
		percentage = Mathf.Clamp01(percentage);
		
		//get our FPS...we may have to alter this later
		int fps = (Application.targetFrameRate <= 0) ? 30 : Application.targetFrameRate;
		
		//get our time scalar
		float tscalar = Time.deltaTime * fps;
		
		//is our time twice as long?
		if(tscalar > 1)
		{
			//convert our percentage to time
			percentage = 1-Mathf.Pow(1-percentage,tscalar);
			
			//convert our min change to time accordingly.
			minChange *= tscalar;
		}
		
		
		// Here percentage and minChange are already scaled to elapsed frames. At 30 fps with
		// deltaTime 1/15, tscalar is 2, so 0.2 becomes 1 - 0.8^2 = 0.36 and minChange doubles.
		// Frames shorter than one target frame are left unscaled.
		float change = desiredVal - currVal;
		float absoluteChange = Mathf.Abs(change);
		float	changeSign = Mathf.Sign(change);
		
		//get our powered change
		float newChange = Mathf.Min(Mathf.Max(absoluteChange*percentage, minChange), absoluteChange);
		
		return Select(changeSign, currVal + newChange, currVal - newChange );
	}
 
	//vector accessor...XYZ
	public static Vector3 SmoothEasyInTC( Vector3 currentValue, Vector3 targetValue, float percent, float tolerance ) {
				
		
		Vector3 desiredVal = Vector3.zero;
		desiredVal.x = SmoothEasyInTC(currentValue.x, targetValue.x, percent, tolerance);
		desiredVal.y = SmoothEasyInTC(currentValue.y, targetValue.y, percent, tolerance);
		desiredVal.z = SmoothEasyInTC(currentValue.z, targetValue.z, percent, tolerance);
		return desiredVal;
	}
	
	
		//ANGULAR CALCULATIONS
	//figures out which way the value should adjust and adjusts it that way.
	public static float SmoothEasyInAngleTC(float currVal, float desiredVal, float percentage, float minChange) {
		
		//clamp our percentage
		percentage = Mathf.Clamp01(percentage);
		
		
		//get our FPS...we may have to alter this later
		int fps = (Application.targetFrameRate <= 0) ? 30 : Application.targetFrameRate;
		
		//get our time scalar
		float tscalar = Time.deltaTime * fps;
		
		//is our time twice as long?
		if(tscalar > 1)
		{
			//convert our percentage to time
			percentage = 1-Mathf.Pow(1-percentage,tscalar);
			
			//convert our min change to time accordingly.
			minChange *= tscalar;
		}

		//determine our change.
		float change = desiredVal - currVal;
		// Same short-way and wrap rules as SmoothEasyInAngle, applied after the frame scaling.
		float absoluteChange = Mathf.Abs(change);
		float changeSign = Mathf.Sign(change);
		
		//do a pseudo if statement to determine if the absolute change is greater than Pi or not.
		float sout = absoluteChange - (float)System.Math.PI;
		absoluteChange = Select(sout, (float)(System.Math.PI*2.0) - absoluteChange, absoluteChange);
		changeSign = Select (sout, -changeSign, changeSign);
		
		//get our powered change
		float newChange = Mathf.Min(Mathf.Max(absoluteChange*percentage, minChange), absoluteChange);
		
		float returnVal = Select(changeSign, currVal + newChange, currVal - newChange );
		// Result lies in [-PI, PI), wrapping by one turn at most.
		returnVal = Select(returnVal - (float)System.Math.PI, returnVal - (float)(2.0*System.Math.PI), Select(returnVal + (float)System.Math.PI, returnVal, returnVal + (float)(2.0*System.Math.PI)));
		
		//brings it back into the -Pi/Pi range
		return returnVal;
	}
	
	public static Quaternion SmoothEasyInAngleTC(Quaternion currentValue, Quaternion targetValue, float percent, float tolerance)
	{
		//returns a quaternion, using SmoothEasyInAngleTC(Float ... )
		Vector3 tmpEulerAngles = Vector3.zero;
		tmpEulerAngles.x = SmoothEasyInAngleTC( currentValue.eulerAngles.x * Mathf.Deg2Rad, targetValue.eulerAngles.x * Mathf.Deg2Rad, percent, tolerance );
		tmpEulerAngles.y = SmoothEasyInAngleTC( currentValue.eulerAngles.y * Mathf.Deg2Rad, targetValue.eulerAngles.y * Mathf.Deg2Rad, percent, tolerance );
		tmpEulerAngles.z = SmoothEasyInAngleTC( currentValue.eulerAngles.z * Mathf.Deg2Rad, targetValue.eulerAngles.z * Mathf.Deg2Rad, percent, tolerance );
		return Quaternion.Euler (tmpEulerAngles * Mathf.Rad2Deg);
	}

//end class
} 
}
