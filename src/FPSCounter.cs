/*
 * Counts frames to publish a frames-per-second value every quarter second, and tracks the fastest
 * and slowest frame times in static fields. It draws these figures through a GUIManager callback
 * that stays registered while the component is enabled.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Managers/FPS")]
public class FPSCounter : MonoBehaviour
{
	public GUIStyle style;

	int mFrames = 0;

	public static int framesPerSecond = 0;
	public static int msPerFrameLow = 1000;
	public static int msPerFrameHigh = 0;

	float mLastUpdate = 0f;
	float mNextUpdate = 0f;

	public bool show = true;

	void OnEnable ()
	{
		mLastUpdate = Time.time;
		mNextUpdate = mLastUpdate + 0.25f;
		GUIManager.AddGUI(gameObject, new GUIManager.GUICallback(CustomGUI), false);
	}

	void OnDisable()
	{
		GUIManager.RemoveGUI(new GUIManager.GUICallback(CustomGUI));
	}

	void Reset()
	{
		// Low starts high and high starts at zero, so the first measured frame sets both.
		msPerFrameLow = 1000;
		msPerFrameHigh = 0;
	}

	// Update is called once per frame
	void Update()
	{
		mFrames++;
		float time = Time.time;
		// Frame time is stored in tenths of a millisecond: a 0.0167 s frame gives 167, which is
		// later shown as 16.7.
		int msFrame = Mathf.RoundToInt(Time.deltaTime * 10000);
		if (msFrame < msPerFrameLow) msPerFrameLow = msFrame;
		if (msFrame > msPerFrameHigh) msPerFrameHigh = msFrame;

		if (mNextUpdate < time)
		{
			framesPerSecond = Mathf.RoundToInt(mFrames / (time - mLastUpdate));
			mLastUpdate = time;
			mNextUpdate = time + 0.25f;
			mFrames = 0;
		}
	}

	void CustomGUI ()
	{
		if (show)
		{
			// Splits the tenths value into whole milliseconds and the tenth digit for display.
			int msLow = msPerFrameLow/10; int usLow = msPerFrameLow%10;
			int msHigh = msPerFrameHigh/10; int usHigh = msPerFrameHigh%10;
			string visFPS = framesPerSecond + "\n" + msLow + "." + usLow + "\n" + msHigh + "." + usHigh;
			GUI.color = Color.white;
			UI.DrawLabel(new Rect(0, 0, Screen.width, Screen.height), visFPS, style, 1f);
		}
	}
}
