using UnityEngine;

/// <summary>
/// Immediate-mode GUI helpers for the cheat menu and the debug read-outs.
/// </summary>
public static class UI
{
	static Texture2D sBlankTexture = null;

	/// <summary>
	/// A 1x1 white texture; drawn with GUI.color it fills a rectangle with that colour.
	/// </summary>
	public static Texture blankTexture
	{
		get
		{
			if (sBlankTexture == null)
			{
				sBlankTexture = new Texture2D(1, 1);
				sBlankTexture.SetPixels(new Color[] { Color.white });
				sBlankTexture.Apply();
			}
			return sBlankTexture;
		}
	}

	/// <summary>
	/// A label in the current GUILayout flow.
	/// </summary>
	public static void DrawLabel(string text)
	{
		GUILayout.Label(text);
	}

	/// <summary>
	/// A label in rect with a black shadow shadowOffset pixels down and right, so it reads on any
	/// background; the text itself takes the current GUI.color.
	/// </summary>
	public static void DrawLabel(Rect rect, string text, GUIStyle style, float shadowOffset)
	{
		Color color = GUI.color;
		if (shadowOffset != 0f)
		{
			GUI.color = new Color(0f, 0f, 0f, color.a);
			GUI.Label(new Rect(rect.x + shadowOffset, rect.y + shadowOffset, rect.width, rect.height), text, style);
			GUI.color = color;
		}
		GUI.Label(rect, text, style);
	}

	/// <summary>
	/// True on the frame the mouse button goes down, unless the pointer is over an EZ GUI control.
	/// </summary>
	public static bool GetNonUIMouseButtonDown(int button)
	{
		if (!Input.GetMouseButtonDown(button))
			return false;

		UIManager uiManager = UIManager.instance;
		return uiManager == null || !uiManager.DidPointerHitUI(0);
	}
}
