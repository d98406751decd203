/*
 * Shrinks a bordered sprite along one axis to show a fraction from 0 to 1. Start caches the
 * sprite's starting scale, size and border rects, and each SetValue call scales those cached
 * values by the clamped fraction. Start must have run before any SetValue call does anything.
 */
using UnityEngine;


public class UIBorderedProgressBar: MonoBehaviour
{
	public FillDirection fillDirection = FillDirection.Left;
	
	private UIBorderedSprite mBorderedSprite;
	private Vector3 mInitialScale;
	private Vector2 mInitialSize;
	private Rect mInitialOuterRect;
	private Rect mInitialInnerRect;
	
	/// <summary>
	/// Caches the starting geometry once. If no UIBorderedSprite sits on this object, the field
	/// stays null and both setters then do nothing.
	/// </summary>
	void Start() {	
		mBorderedSprite = GetComponent<UIBorderedSprite>();
		if(mBorderedSprite != null) {
			mInitialScale = mBorderedSprite.transform.localScale;
			mInitialSize = mBorderedSprite.size;
			mInitialInnerRect = mBorderedSprite.innerRect;
			mInitialOuterRect = mBorderedSprite.outerRect;
		}
	}
	
	/// <summary>
	/// Scales width for Left or height for Down; for Right or Up nothing changes. For example,
	/// starting scale x 2 with val 0.5 gives 1, and a 40-wide outer rect becomes 20.
	/// </summary>
	public void SetValue(float val) {
		val = Mathf.Clamp01(val);
		if(mBorderedSprite != null) {
			if( fillDirection == FillDirection.Left ) {
				Transform trans = mBorderedSprite.transform;
				trans.localScale = new Vector3(mInitialScale.x * val, trans.localScale.y, trans.localScale.z);
				mBorderedSprite.outerRect.width = mInitialOuterRect.width * val;
				mBorderedSprite.innerRect.width = mInitialInnerRect.width * val;
			} else if( fillDirection == FillDirection.Down ) {
				Transform trans = mBorderedSprite.transform;
				trans.localScale = new Vector3(trans.localScale.x, mInitialScale.y * val, trans.localScale.z);
				mBorderedSprite.outerRect.height = mInitialOuterRect.height * val;
				mBorderedSprite.innerRect.height = mInitialInnerRect.height * val;
			}
		}
	}
	
	/// <summary>
	/// Always scales horizontally, whatever fillDirection says, and also scales size.x.
	/// </summary>
	public void SetValue2(float val) {
		val = Mathf.Clamp01(val);

			if(mBorderedSprite != null) {
				Transform trans = mBorderedSprite.transform;
				trans.localScale = new Vector3(mInitialScale.x * val, trans.localScale.y, trans.localScale.z);
				
				// At zero, size.x keeps its last value while scale and rect widths still drop to
				// zero.
				if(val != 0) {
					mBorderedSprite.size.x = mInitialSize.x * val;
				}

				mBorderedSprite.outerRect.width = mInitialOuterRect.width * val;
				mBorderedSprite.innerRect.width = mInitialInnerRect.width * val;
			}
	}
	
	public enum FillDirection {
		Right,
		Left,
		Up,
		Down
	}
}
