// EZ GUI stand-in: a progress bar whose value stays between 0 and 1 (replaces UIProgressBar).
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	protected float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}
