// EZ GUI stand-in: a text label that keeps its string, colour, font and visibility and measures itself, drawing nothing (replaces SpriteText).
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	/// <summary>
	/// Set by the game while an Asian language is active.
	/// </summary>
	public static bool asianLanguage;

	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public TextAsset font;

	protected bool m_hidden;

	public virtual string Text
	{
		get { return text; }
		set { text = value; }
	}

	/// <summary>
	/// Hiding turns the object's renderer off, showing turns it back on.
	/// </summary>
	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		Renderer r = renderer;
		if (r != null)
			r.enabled = !tf;
	}

	public virtual bool IsHidden()
	{
		return m_hidden;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void SetFont(TextAsset fontDef)
	{
		font = fontDef;
	}

	public virtual void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	// Corners of the text block in local space, placed by the anchor. No clipping is done, so
	// the unclipped corners are the same.
	public Vector3 TopLeft
	{
		get { return Corner(false); }
	}

	public Vector3 BottomRight
	{
		get { return Corner(true); }
	}

	public Vector3 UnclippedTopLeft
	{
		get { return Corner(false); }
	}

	public Vector3 UnclippedBottomRight
	{
		get { return Corner(true); }
	}

	/// <summary>
	/// Width of the widest line and height of all lines, in local units. With a font loaded a
	/// character is its advance scaled so a line is characterSize high; without one it is half
	/// of characterSize wide.
	/// </summary>
	Vector2 Measure()
	{
		string s = text ?? "";
		string[] lines = s.Split('\n');
		SpriteFont sf = FontStore.GetFont(font);
		float widest = 0f;
		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char c in line)
			{
				if (sf != null && sf.lineHeight > 0f)
					w += sf.GetSpriteChar(c).xAdvance * characterSize / sf.lineHeight;
				else
					w += characterSize * 0.5f;
			}
			widest = Mathf.Max(widest, w);
		}
		float h = characterSize + (lines.Length - 1) * characterSize * lineSpacing;
		return new Vector2(widest, h);
	}

	Vector3 Corner(bool bottomRight)
	{
		Vector2 size = Measure();
		float left;
		float top;
		switch (anchor)
		{
			case Anchor_Pos.Upper_Center:
			case Anchor_Pos.Middle_Center:
			case Anchor_Pos.Lower_Center:
				left = -size.x * 0.5f;
				break;
			case Anchor_Pos.Upper_Right:
			case Anchor_Pos.Middle_Right:
			case Anchor_Pos.Lower_Right:
				left = -size.x;
				break;
			default:
				left = 0f;
				break;
		}
		switch (anchor)
		{
			case Anchor_Pos.Middle_Left:
			case Anchor_Pos.Middle_Center:
			case Anchor_Pos.Middle_Right:
				top = size.y * 0.5f;
				break;
			case Anchor_Pos.Lower_Left:
			case Anchor_Pos.Lower_Center:
			case Anchor_Pos.Lower_Right:
				top = size.y;
				break;
			default:
				top = 0f;
				break;
		}
		return bottomRight ? new Vector3(left + size.x, top - size.y, 0f) : new Vector3(left, top, 0f);
	}
}
