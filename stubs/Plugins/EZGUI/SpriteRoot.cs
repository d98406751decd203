// SpriteManager 2 stand-in: sprites that keep colour, size, visibility and animation state and draw nothing (replaces SpriteRoot, AutoSpriteBase, SimpleSprite, PackedSprite, TextureAnim).
using UnityEngine;

/// <summary>
/// Base of every sprite and sprite-based control.
/// </summary>
public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	public float width;
	public float height;

	protected bool m_hidden;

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

	public bool IsHidden()
	{
		return m_hidden;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Would gather the edges of this sprite and its children for clipping; the stand-in has no
	/// geometry, so there is nothing to gather.
	/// </summary>
	public virtual void FindOuterEdges()
	{
	}
}

/// <summary>
/// A named animation (or control state) of a sprite: frameCount frames played at framerate.
/// </summary>
public class TextureAnim
{
	public string name = "";
	public int frameCount;
	public float framerate = 15f;

	public TextureAnim()
	{
	}
}

/// <summary>
/// A sprite with animations: PlayAnim starts one, and it runs for frameCount / framerate seconds.
/// </summary>
public class AutoSpriteBase : SpriteRoot
{
	public TextureAnim[] animations = new TextureAnim[0];

	protected int curAnimIndex = -1;
	protected bool animating;
	protected float framerate = 15f;
	protected float animTimeLeft;

	public virtual void PlayAnim(int index)
	{
		if (index < 0 || index >= animations.Length)
			return;
		curAnimIndex = index;
		framerate = animations[index].framerate;
		animTimeLeft = animations[index].frameCount;
		animating = true;
	}

	public virtual bool IsAnimating()
	{
		return animating;
	}

	public virtual void SetFramerate(float fps)
	{
		framerate = fps;
	}

	/// <summary>
	/// Shows the animation at the index as the sprite's current look, without playing it.
	/// </summary>
	public virtual void SetState(int index)
	{
		curAnimIndex = index;
	}

	/// <summary>
	/// Counts down the frames left; an animation with no frames ends on the next update.
	/// </summary>
	protected virtual void Update()
	{
		if (!animating)
			return;
		animTimeLeft -= Time.deltaTime * framerate;
		if (animTimeLeft <= 0f)
			animating = false;
	}
}

public class SimpleSprite : SpriteRoot
{
}

public class PackedSprite : AutoSpriteBase
{
}
