// EZ GUI stand-in: bitmap fonts read from their text definition (replaces FontStore, SpriteFont, SpriteChar).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One character of a font. A character the font lacks comes back with id 0.
/// </summary>
public class SpriteChar
{
	public int id;
	public float xAdvance;
}

/// <summary>
/// A font read from a BMFont text definition: the "common" line gives lineHeight, each "char"
/// line gives id and xadvance.
/// </summary>
public class SpriteFont
{
	public float lineHeight;

	Dictionary<int, SpriteChar> mChars = new Dictionary<int, SpriteChar>();

	public SpriteFont(TextAsset fontDef)
	{
		foreach (string rawLine in fontDef.text.Split('\n'))
		{
			string line = rawLine.Trim();
			if (line.StartsWith("common "))
			{
				lineHeight = Number(line, "lineHeight");
			}
			else if (line.StartsWith("char "))
			{
				SpriteChar c = new SpriteChar();
				c.id = (int)Number(line, "id");
				c.xAdvance = Number(line, "xadvance");
				mChars[c.id] = c;
			}
		}
	}

	public SpriteChar GetSpriteChar(char ch)
	{
		SpriteChar c;
		return mChars.TryGetValue(ch, out c) ? c : new SpriteChar();
	}

	/// <summary>
	/// The value of key=value on the line, or 0 when the key is missing.
	/// </summary>
	static float Number(string line, string key)
	{
		foreach (string part in line.Split(' '))
		{
			if (part.StartsWith(key + "="))
			{
				float v;
				if (float.TryParse(part.Substring(key.Length + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					return v;
			}
		}
		return 0f;
	}
}

/// <summary>
/// Reads each font definition once and hands out the same SpriteFont afterwards.
/// </summary>
public class FontStore
{
	static Dictionary<TextAsset, SpriteFont> sFonts = new Dictionary<TextAsset, SpriteFont>();

	/// <summary>
	/// The font for the definition, or null when there is no definition.
	/// </summary>
	public static SpriteFont GetFont(TextAsset fontDef)
	{
		if (fontDef == null)
			return null;
		SpriteFont font;
		if (!sFonts.TryGetValue(fontDef, out font))
		{
			font = new SpriteFont(fontDef);
			sFonts[fontDef] = font;
		}
		return font;
	}
}
