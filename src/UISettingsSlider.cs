/*
 * Draggable slider whose knob moves along a bar between minVal and maxVal; the bar is treated as
 * horizontal when its sprite is wider than tall and vertical when taller.
 */
using UnityEngine;

public class UISettingsSlider : UIDraggable
{
	public GameObject bar;				// Bar object
	public GameObject knob;				// Knob object
	
	public float minVal;
	public float maxVal;
	public float defaultVal;			// Default value set
	
	public float currentVal;			// Default value in use
	
	Vector3 mBarSize;					// Size of bar sprite
	Vector3 mBarPos;					// Position of bar
	Vector3 mKnobPos;					// Position of knob
	
	bool mEnabled = true;
	
	void Awake()
	{
		mKnobPos = knob.transform.localPosition;
		mBarPos = bar.transform.localPosition;
	}
	
	void Start()
	{
		// Without a UIBorderedSprite the size stays zero, neither axis branch runs, and the knob
		// never moves.
		mBarSize = Vector3.zero;
		UIBorderedSprite barSprite = bar.GetComponent<UIBorderedSprite>();
		if(barSprite)
		{
			Vector3 temp = new Vector3(barSprite.size.x, barSprite.size.y, 1f);
			mBarSize = temp;
		}
		
		SetCurrentValue(currentVal);
	}
	
	public void EnableSlider(bool enable)
	{
		mEnabled = enable;
	}
	
	public void SetCurrentValue(float _current)
	{
		currentVal = _current;
		// Maps the value linearly onto the bar: for a bar at x 0 of width 200 and range 0 to 10,
		// value 5 gives fraction 0.5 and knob x -100 + 0.5 * 200 = 0; nothing clamps, so
		// out-of-range values put the knob past the bar ends.
		if(mBarSize.x > mBarSize.y)
		{
			mKnobPos.x = mBarPos.x - mBarSize.x*.5f + ((currentVal - minVal)/(maxVal - minVal))
							* ((mBarPos.x + mBarSize.x*.5f) - (mBarPos.x - mBarSize.x*.5f));
		}
		else if(mBarSize.x < mBarSize.y)
		{
			mKnobPos.y = mBarPos.y - mBarSize.y*.5f + ((currentVal - minVal)/(maxVal - minVal))
							* ((mBarPos.y + mBarSize.y*.5f) - (mBarPos.y - mBarSize.y*.5f));
		}
		knob.transform.localPosition = mKnobPos;
	}
	
	protected override void OnDrag(Vector3 delta)
	{
		if(!mEnabled)
			return;
		
		// Drag is amplified 2.5 times before the knob is clamped to the bar ends.
		delta.x *= 2.5f;
		delta.y *= 2.5f;
		
		if(mBarSize.x > mBarSize.y)
		{
			mKnobPos.x += delta.x;
		
			if(mKnobPos.x < mBarPos.x - mBarSize.x*.5f)
				mKnobPos.x = mBarPos.x - mBarSize.x*.5f;
		
			if(mKnobPos.x > mBarPos.x + mBarSize.x*.5f)
				mKnobPos.x = mBarPos.x + mBarSize.x*.5f;
			knob.transform.localPosition = mKnobPos;
			// Inverse of SetCurrentValue: knob x 50 on the bar above gives (50 + 100) / 200 =
			// 0.75, so 7.5; the dragged value also replaces defaultVal.
			currentVal = minVal + ((mKnobPos.x - (mBarPos.x - mBarSize.x*.5f))/(mBarSize.x)
							* (maxVal - minVal));
			defaultVal = currentVal;
		}
		else if(mBarSize.x < mBarSize.y)
		{
			mKnobPos.y += delta.y;
		
			if(mKnobPos.y < mBarPos.y - mBarSize.y*.5f)
				mKnobPos.y = mBarPos.y - mBarSize.y*.5f;
		
			if(mKnobPos.y > mBarPos.y + mBarSize.y*.5f)
				mKnobPos.y = mBarPos.y + mBarSize.y*.5f;
			knob.transform.localPosition = mKnobPos;
			currentVal = minVal + ((mKnobPos.y - (mBarPos.y - mBarSize.y*.5f))/(mBarSize.y)
							* (maxVal - minVal));
			defaultVal = currentVal;
		}
	}
}
