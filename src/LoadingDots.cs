/*
 * Animates three dots as a loading indicator. Every quarter second the stage advances through one,
 * two and three dots shown, then none, and it restarts at stage 0 whenever the component is
 * re-enabled.
 */
using UnityEngine;


public class LoadingDots : MonoBehaviour
{
	public UISprite dot;
	public UISprite dot1;
	public UISprite dot2;

	float mTime = 0;
	int mStage = 0;
	float mDelayInSeconds = .25f;

	void OnEnable()
	{
		mTime = 0;
		mStage = 0;
	}

	void Update()
	{
		if(dot && dot1 && dot2)
		{
			mTime += Time.deltaTime;
			if(mTime > mDelayInSeconds)
			{
				// The timer resets to 0 rather than subtracting, so excess time is dropped and a
				// full four-stage cycle takes at least one second.
				mTime = 0;
				mStage++;
				if(mStage == 4)
				{
					mStage = 0;
				}
			}

			switch(mStage)
			{
				case 0:
					showDot(dot);
					hideDot(dot1);
					hideDot(dot2);
					break;
				case 1:
					showDot(dot);
					showDot(dot1);
					hideDot(dot2);
					break;
				case 2:
					
					showDot(dot);
					showDot(dot1);
					showDot(dot2);
					break;
				case 3:
					hideDot(dot);
					hideDot(dot1);
					hideDot(dot2);
					break;
				default:
					break;
			}
		}
	}

	void hideDot(UISprite sprite)
	{
		sprite.enabled = false;
	}

	void showDot(UISprite sprite)
	{
		sprite.enabled = true;
	}
}
