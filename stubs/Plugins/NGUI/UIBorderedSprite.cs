// NGUI stand-in: a sprite drawn from an outer and inner rectangle of its texture so the border keeps its size (replaces UIBorderedSprite).
using System.Collections.Generic;
using UnityEngine;

public class UIBorderedSprite : UIWidget
{
	/// <summary>
	/// The whole sprite in the texture, in pixels.
	/// </summary>
	public Rect outerRect;
	/// <summary>
	/// The stretched middle, inside the border, in pixels.
	/// </summary>
	public Rect innerRect;
	/// <summary>
	/// The size the sprite is drawn at.
	/// </summary>
	public Vector2 size = new Vector2(100f, 100f);

	Rect mOuter;
	Rect mInner;
	Vector2 mSize;

	public override bool OnUpdate()
	{
		if (mOuter != outerRect || mInner != innerRect || mSize != size)
		{
			mOuter = outerRect;
			mInner = innerRect;
			mSize = size;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Nine quads: the corners keep their pixel size relative to size, the edges and middle
	/// stretch. Nothing without a texture or size.
	/// </summary>
	public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
	{
		Texture tex = material != null ? material.mainTexture : null;
		if (tex == null || mSize.x == 0f || mSize.y == 0f)
			return;

		float[] x = { 0f, (mInner.xMin - mOuter.xMin) / mSize.x, 1f - (mOuter.xMax - mInner.xMax) / mSize.x, 1f };
		float[] y = { 0f, (mInner.yMin - mOuter.yMin) / mSize.y, 1f - (mOuter.yMax - mInner.yMax) / mSize.y, 1f };
		float[] u = { mOuter.xMin / tex.width, mInner.xMin / tex.width, mInner.xMax / tex.width, mOuter.xMax / tex.width };
		float[] v = { 1f - mOuter.yMin / tex.height, 1f - mInner.yMin / tex.height, 1f - mInner.yMax / tex.height, 1f - mOuter.yMax / tex.height };

		for (int row = 0; row < 3; row++)
		{
			for (int col = 0; col < 3; col++)
			{
				verts.Add(new Vector3(x[col + 1], -y[row]));
				verts.Add(new Vector3(x[col + 1], -y[row + 1]));
				verts.Add(new Vector3(x[col], -y[row + 1]));
				verts.Add(new Vector3(x[col], -y[row]));

				uvs.Add(new Vector2(u[col + 1], v[row]));
				uvs.Add(new Vector2(u[col + 1], v[row + 1]));
				uvs.Add(new Vector2(u[col], v[row + 1]));
				uvs.Add(new Vector2(u[col], v[row]));

				for (int i = 0; i < 4; i++)
					cols.Add(color);
			}
		}
	}
}
