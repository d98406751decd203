/*
 * Shows a 0 to 1 progress value by scaling a sibling UISprite along one axis and cropping its
 * textureRect to match, both measured against the scale and rect captured in Awake.
 */
using UnityEngine;

public class UISpriteProgressBar : MonoBehaviour {
	public bool useY;
	
	UISprite mSprite;
	Vector3 mInitialScale;
	Rect mInitialRect;
	void Awake () {
		mSprite = GetComponent<UISprite>();
		if (mSprite) {
			mInitialScale = mSprite.transform.localScale;
			mInitialRect = mSprite.textureRect;
		}
	}
	
	public void SetValue (float val) {
		val = Mathf.Clamp01(val);
		if (mSprite) {
			Transform t = mSprite.transform;
			if (useY) {
				t.localScale = new Vector3(t.localScale.x, mInitialScale.y * val, t.localScale.z);
				mSprite.textureRect.height = mInitialRect.height * val;
			} else {
				t.localScale = new Vector3(mInitialScale.x * val, t.localScale.y, t.localScale.z);
				mSprite.textureRect.width = mInitialRect.width * val;
			}
		}
	}	
	
	/// <summary>
	/// Returns the current scale on the chosen axis rather than a fraction, so it equals the value
	/// set only when the initial scale was 1.
	/// </summary>
	public float GetValue () {
		if (useY) {
			return mSprite.transform.localScale.y; 
		}
		return mSprite.transform.localScale.x;
	}
}
