/*
 * Static angle helpers in degrees: wrapping into roughly -180 to 180, testing membership in an arc
 * that may cross 180, and radian conversion.
 */
using UnityEngine;
using System;


public class MathUtils : MonoBehaviour {
	
	private const float MIN_ANGLE = -180.0f;
	private const float MAX_ANGLE = 180.0f;
	
	public static float FitAngle(float angle)
	{
		float fittedAngle = angle;
		// Rounds to the nearest whole turn, e.g. 370 gives round(1.03) = 1, so 10; 190 gives
		// round(0.53) = 1, so -170.
		int numlap = (int)Mathf.Round(angle / 360.0f);		
		fittedAngle -= numlap * 360.0f;
		
		return fittedAngle;
	}
	
	public static bool IsAngleInRange(float angle, float startAngle, float endAngle)
	{
		DebugUtils.Assert((MIN_ANGLE <= angle && angle <= MAX_ANGLE), "The given angle is not valid: " + angle);
		DebugUtils.Assert((MIN_ANGLE <= startAngle && startAngle <= MAX_ANGLE), "The given start angle is not valid: " + startAngle);
		DebugUtils.Assert((MIN_ANGLE <= endAngle && endAngle <= MAX_ANGLE), "The given end angle is not valid: " + endAngle);
		
		/* The given angle and start/end angle should be from -180 to 180. */
		
		bool ret = false;		
		// A start above end means the arc wraps through 180, e.g. start 170, end -170 accepts 175
		// and -175 but not 0.
		if (startAngle > endAngle)
		{
			/* start angle should not be greater than the end angle. */			
			ret = ((startAngle <= angle && angle <= MAX_ANGLE) ||
				   (MIN_ANGLE <= angle && angle < endAngle));
		}
		else
		{
			// Start is inclusive and end exclusive.
			ret = (startAngle <= angle && angle < endAngle);
		}
		
		return ret;
	}
	
    public static float RadiansToDegrees(float rad)
    {
        // MAX_ANGLE is 180, so this computes rad * 180 / pi.
        return rad * MAX_ANGLE / (float)Math.PI;
    }
}
