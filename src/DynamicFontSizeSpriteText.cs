using UnityEngine;

/// <summary>
/// A SpriteText that fits its font size to its width: each new text is shown at the character
/// size set on the component, shrunk just enough to fit maxWidth (local units), but never below
/// minCharacterSize. A maxWidth of 0 turns the fitting off.
/// </summary>
public class DynamicFontSizeSpriteText : SpriteText
{
	public float maxWidth = 0f;
	public float minCharacterSize = 0f;

	bool mHaveFullSize = false;
	float mFullCharacterSize;

	public override string Text
	{
		get { return base.Text; }
		set
		{
			base.Text = value;
			FitToWidth();
		}
	}

	void FitToWidth()
	{
		if (!mHaveFullSize)
		{
			mFullCharacterSize = characterSize;
			mHaveFullSize = true;
		}

		SetCharacterSize(mFullCharacterSize);
		if (maxWidth <= 0f)
			return;

		// The width grows in step with the character size, so one scaling fits it.
		float width = BottomRight.x - TopLeft.x;
		if (width > maxWidth)
		{
			SetCharacterSize(Mathf.Max(minCharacterSize, mFullCharacterSize * maxWidth / width));
		}
	}
}
