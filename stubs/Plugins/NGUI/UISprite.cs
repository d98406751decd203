// NGUI stand-in: a widget showing a rectangle of its material's texture (replaces UISprite).
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
	/// <summary>
	/// The part of the texture shown, in pixels.
	/// </summary>
	public Rect textureRect;

	public bool flipX { get; set; }

	/// <summary>
	/// Shows what the other sprite shows: its material, texture rectangle and flip.
	/// </summary>
	public void CopySprite(UISprite sprite)
	{
		if (sprite == null)
			return;
		material = sprite.material;
		textureRect = sprite.textureRect;
		flipX = sprite.flipX;
	}

	/// <summary>
	/// One unit quad with the texture rectangle's coordinates, mirrored by flipX. Nothing without
	/// a texture.
	/// </summary>
	public override void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
	{
		Texture tex = material != null ? material.mainTexture : null;
		if (tex == null)
			return;
		float u0 = textureRect.xMin / tex.width;
		float u1 = textureRect.xMax / tex.width;
		if (flipX)
		{
			float t = u0;
			u0 = u1;
			u1 = t;
		}
		float v0 = 1f - textureRect.yMin / tex.height;
		float v1 = 1f - textureRect.yMax / tex.height;

		verts.Add(new Vector3(1f, 0f));
		verts.Add(new Vector3(1f, -1f));
		verts.Add(new Vector3(0f, -1f));
		verts.Add(new Vector3(0f, 0f));

		uvs.Add(new Vector2(u1, v0));
		uvs.Add(new Vector2(u1, v1));
		uvs.Add(new Vector2(u0, v1));
		uvs.Add(new Vector2(u0, v0));

		for (int i = 0; i < 4; i++)
			cols.Add(color);
	}
}
