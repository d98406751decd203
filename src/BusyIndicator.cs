using UnityEngine;

/// <summary>
/// Busy indicator keeps the widget fully visible while busy, then fades it out and disables it.
/// Attach to sprites that show up in places where the user should wait for something to finish loading.
/// </summary>

[AddComponentMenu("UI/BusyIndicator")]
public class BusyIndicator : MonoBehaviour
{
	UIWidget mWidget;
	BoxCollider mBoxCollider;
	bool mIsBusy = true;

	public bool isBusy
	{
		get { return mIsBusy; }
		set { mIsBusy = value; }
	}

	void Awake ()
	{
		mWidget = GetComponent<UIWidget>();
		mBoxCollider = GetComponent<BoxCollider>();
		// Sets the starting state without animating, so a busy indicator shows at full alpha on
		// its first frame.
		Update(false);
	}

	/// <summary>
	/// Finish the animation immediately, disabling the widget.
	/// </summary>

	public void FinishAnimation () { Update(false); }

	void Update () { Update(true); }

	void Update (bool animate)
	{
		if (mWidget != null)
		{
			if (isBusy)
			{
				mWidget.color.a = 1f;
				mWidget.enabled = true;
			}
			else if (animate)
			{
				// Each frame moves alpha a fraction 5×deltaTime toward zero, e.g. at 60 fps 1
				// becomes about 0.917, so the fade slows as it nears zero and the widget is
				// switched off once alpha is at or below 0.01.
				mWidget.color.a = Mathf.Lerp(mWidget.color.a, 0f, Time.deltaTime * 5f);
				mWidget.enabled = mWidget.color.a > 0.01f;
			}
			else
			{
				mWidget.color.a = 0f;
				mWidget.enabled = false;
			}
		}

		if (mBoxCollider != null)
		{
			// The collider blocks clicks behind the widget only while busy, even during the fade.
			mBoxCollider.enabled = isBusy;
		}
	}
}
