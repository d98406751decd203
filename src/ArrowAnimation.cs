/*
 * Bobs this object up and down between a start height and a point 10 units below it, once
 * StartAnmiation has been called.
 */
using UnityEngine;

/// <summary>
/// Animates an arrow up and down.
/// </summary>
[AddComponentMenu("Scripts/Tutorial/Arrow Animation")]
public class ArrowAnimation : MonoBehaviour
{
    private static ArrowAnimation mInstance = null;
    public static ArrowAnimation Instance
    {
        get { return mInstance; }
    }

    /// <summary>
    /// Each frame moves the object by curve.Evaluate(Time.time), so the step follows time since
    /// startup, not time since the animation began.
    /// </summary>
    public AnimationCurve curve = new AnimationCurve(new Keyframe(0.0f,0.0f),new Keyframe(0.3f,.5f));  

	private bool mEndPosSet = false;
	private bool mTurnDirection = false;
	private bool mStartAnimnation = false;

	private Vector3 mStartPos = new Vector3();
	private Vector3 mEndPos = new Vector3();

	private void Start()
	{
        // The first instance to start keeps the static slot; later instances don't replace it.
        if (mInstance == null)
        {
            mInstance = this;
        }

		mStartPos = this.gameObject.transform.position;
		mEndPos = mStartPos + new Vector3(0, -10, 0);
		mEndPosSet = true;
	}

	private void Update()
	{
		if (mEndPosSet && mStartAnimnation)
		{
			if (!mTurnDirection)
			{
				Vector3 pos = this.gameObject.transform.position;
				pos.y -= curve.Evaluate(Time.time);
				this.gameObject.transform.position = pos;
			}
			else
			{
				Vector3 pos = this.gameObject.transform.position;
				pos.y += curve.Evaluate(Time.time);
				this.gameObject.transform.position = pos;
			}

			// The step is applied before this check, so the object can pass either end by up to
			// one frame's step before turning.
			if (this.gameObject.transform.position.y <= mEndPos.y)
			{
				mTurnDirection = true;
			}
			else if (this.gameObject.transform.position.y >= mStartPos.y)
			{
				mTurnDirection = false;
			}
		}
	}

	public void StartAnmiation(Vector3 newPos)
	{
		// If this runs before Start, Start later overwrites mStartPos with the current position.
		// The object itself isn't moved to newPos.
		mStartPos = newPos;
		mEndPos = mStartPos + new Vector3(0, -10, 0);
		mStartAnimnation = true;
	}
}
