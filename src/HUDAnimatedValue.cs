/*
 * Eases a displayed number from what is on screen toward a new target, over a time that grows with
 * the size of the change. Call Initialize once, then Update each frame with the live value and
 * elapsed seconds and read displayValue; a one-shot threshold reports when the shown value reaches
 * a set level.
 */
using UnityEngine;

public class HUDAnimatedValue
{
	private float mNewValue;
	private float mOldValue;
	private float mDisplayValue;
	private float mAnimTimeRemaining;
	private float mSecondsToAnimate;
	private float mThreshold;
	
	private float mDeltaRangeForAnimTime = 1.0f;
	private FloatRange mAnimTimeRange = new FloatRange();
	
	
	public void Initialize(float initialValue, float minAnimTime, float maxAnimTime, float deltaRangeForAnimTime)
	{
		mNewValue = initialValue;
		mOldValue = initialValue;
		mDisplayValue = initialValue;
		
		mAnimTimeRange.min = minAnimTime;
		mAnimTimeRange.max = maxAnimTime;
		mDeltaRangeForAnimTime = deltaRangeForAnimTime;
	}
	

	public void Update(float currentValue, float secondsElapsed)
	{
		if (currentValue != mNewValue)
		{
			mNewValue = currentValue;
			// Starting from the shown value lets a change that arrives mid-animation continue
			// without a jump.
			mOldValue = mDisplayValue;
			
			float deltaValue = Mathf.Abs(mNewValue - mOldValue);
			float deltaRatio = 1.0f;

			if (mDeltaRangeForAnimTime > 0.0f)
			{
				deltaRatio = Mathf.Clamp(deltaValue / mDeltaRangeForAnimTime, 0.0f, 1.0f);
			}
			
			// With min 1, max 2 and delta range 10, a change of 5 gives ratio 0.5 and 1.5 seconds;
			// a change of 20 clamps to 2 seconds.
			mAnimTimeRemaining = Mathf.Lerp(mAnimTimeRange.min, mAnimTimeRange.max, deltaRatio);
			mSecondsToAnimate = mAnimTimeRemaining;
		}
		
		if (mAnimTimeRemaining > 0.0f)
		{
			mDisplayValue = Mathf.Lerp(mOldValue, mNewValue, (mSecondsToAnimate - mAnimTimeRemaining) / mSecondsToAnimate);
		}
		else
		{
			mDisplayValue = mNewValue;
		}
		
		mAnimTimeRemaining = Mathf.Max(mAnimTimeRemaining - secondsElapsed, 0.0f);
	}
	
	
	public float displayValue
	{
		get
		{
			return mDisplayValue;	
		}	
	}
	
	public bool isAnimating
	{
		get
		{
			return (mAnimTimeRemaining > 0.0f);
		}	
	}
	
	public bool isIncreasing
	{
		get
		{
			return (mNewValue > mOldValue && isAnimating);
		}	
	}

	public void SetThreshold(float threshold)
	{
		mThreshold = threshold;
	}
	
	
	public bool CheckAndResetThreshold()
	{
		bool thresholdReached = false;
		
		if (mThreshold > 0.0f && mDisplayValue >= mThreshold)
		{
			thresholdReached = true;
			// Clearing the threshold makes this report true only once; a threshold of zero or
			// below never fires.
			mThreshold = 0.0f;
		}	
		
		return thresholdReached;
	}
}
