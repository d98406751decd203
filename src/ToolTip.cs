/*
 * Pops a tooltip open and closes it after a delay by scaling its transform. Show sets the scale to
 * zero and starts a grow timer; Update grows x and y until they reach 1. Hide only sets a flag;
 * Update then counts down the display time and, when it runs out, starts a shrink back to zero.
 * The timers are shared, so Show also resets the display time and cancels any shrink in progress.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/HUD/Tool Tip")]
public class ToolTip : MonoBehaviour 
{
	private float mAnimDuration = 0.2f;			// in seconds; tooltip animates to full size
	private float mAnimOutDuration = 0.1f;
	private float mDisplayDuration = 1.5f;		// in seconds; tooltip displays at full size this long	

	private float mAnimTimeRemaining;
	private float mAnimOutTimeRemaining;
	private float mDisplayTimeRemaining;

	private bool mCloseToolTip;
	private bool mToolTipIsOpen;

	// Update is called once per frame
	void Update () 
	{
		if (mAnimTimeRemaining > 0f)
		{
			mAnimTimeRemaining -= Time.deltaTime;

			Vector3 newScale = new Vector3(transform.localScale.x, transform.localScale.y, 1f);

			// Growth is per second: with a 0.2 s duration at 60 fps each frame adds about 0.083,
			// so full size takes about 12 frames.
			newScale.x += Time.deltaTime / mAnimDuration;
			newScale.y += Time.deltaTime / mAnimDuration;

			// Both axes snap to 1 as soon as either one reaches it, and the timer is zeroed to
			// stop the grow step.
			if (newScale.x >= 1f || newScale.y >= 1f)
			{
				newScale.x = 1f;
				newScale.y = 1f;
				mAnimTimeRemaining = 0f;
			}
			
			transform.localScale = newScale;
		}
		
		if (mAnimOutTimeRemaining > 0f)
		{
			mAnimOutTimeRemaining -= Time.deltaTime;

			Vector3 newScale = new Vector3(transform.localScale.x, transform.localScale.y, 1f);

			newScale.x -= Time.deltaTime / mAnimOutDuration;
			newScale.y -= Time.deltaTime / mAnimOutDuration;

			if (newScale.x <= 0f || newScale.y <= 0f)
			{
				newScale.x = 0f;
				newScale.y = 0f;
				mAnimOutTimeRemaining = 0f;
			}
			
			transform.localScale = newScale;
		}
		
		// The display countdown only runs after Hide; until then the tooltip stays open without a
		// time limit.
		if (mCloseToolTip)
		{
			if (mDisplayTimeRemaining > 0f)
			{
				mDisplayTimeRemaining -= Time.deltaTime;
			}
			else
			{
				mCloseToolTip = false;
				mToolTipIsOpen = false;
				mDisplayTimeRemaining = 0f;
				mAnimOutTimeRemaining = mAnimOutDuration;
			}
		}
	}
	
	public void Show()
	{
		if (!mToolTipIsOpen)
		{
			mToolTipIsOpen = true;
			mAnimTimeRemaining = mAnimDuration;
			transform.localScale = new Vector3(0f, 0f, 1f);
		}

		mAnimOutTimeRemaining = 0f; // in case the old animation was in the middle of reducing scale
		// A Show after Hide restarts the 1.5 s wait but leaves the close flag set, so the tooltip
		// still closes afterwards.
		mDisplayTimeRemaining = mDisplayDuration;
	}
	
	public void Hide()
	{
		mCloseToolTip = true;
	}
}
