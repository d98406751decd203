using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite can be used to texture widgets with sprites from the specified atlas.
/// </summary>

[AddComponentMenu("UI/Sprite (Tiled)")]
[ExecuteInEditMode]
public class UITiledSprite : UIWidget
{
	public Rect textureRect;
	/// <summary>
	/// Size of the texture.
	/// </summary>

	public Vector2 size = new Vector2(100f, 100f);

	Vector2 mSize;
	Rect    mRect;

	/// <summary>
	/// Detect changes in order to transform sub-divide the sprite properly.
	/// </summary>

	public override bool OnUpdate ()
	{
		// If the sprite's size has changed, we need to sub-divide it again
		if (mSize != size || mRect != textureRect)
		{
			// OnFill reads these cached copies, so the fill always uses the size and rect that
			// triggered the rebuild.
			mSize = size;
			mRect = textureRect;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Virtual function called to actually fill the buffers.
	/// </summary>

	public override void OnFill (List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
	{
		// With no main texture, nothing is emitted.
		Texture tex = material.mainTexture;

		if (tex != null)
		{
			// Sprite's size into relative coordinates
			float xMax = Mathf.Abs(mRect.width / mSize.x);
			// Each tile spans rect/size of the unit quad. A 25-wide rect on a 100-wide size gives
			// 0.25, so four tiles per row.
			float yMax = Mathf.Abs(mRect.height / mSize.y);
			if (xMax == 0f || yMax == 0f) return;
			Vector2 uvMin = new Vector2(mRect.xMin/tex.width,  mRect.yMin/tex.height);
			Vector2 uvMax = new Vector2(mRect.xMax/tex.width,  mRect.yMax/tex.height);
			
			Vector2 uv = uvMax;

			for (float y0 = 0; y0 < 1f; )
			{
				float y1 = y0 + yMax;
				uv.x = uvMax.x;
	
				// The last row is cut at 1 and its UV is shortened by the same fraction, so the
				// texture is cropped, not squashed. Example: y0 0.8 with tile 0.25 keeps 80% of
				// the UV height.
				if (y1 > 1f)
				{
					uv.y = uvMin.y + (uvMax.y - uvMin.y) * (1f - y0) / (y1 - y0);
					y1 = 1f;
				}
				for (float x0 = 0; x0 < 1f; )
				{
					float x1 = x0 + xMax;
					// Columns are clipped the same way at the right edge.
					if (x1 > 1f)
					{
						uv.x = uvMin.x + (uvMax.x - uvMin.x) * (1f - x0) / (x1 - x0);
						x1 = 1f;
					}

					// Vertices run downward as negative y, and v is flipped as 1 minus the UV.
					verts.Add(new Vector3(x1, -y0));
					verts.Add(new Vector3(x1, -y1));
					verts.Add(new Vector3(x0, -y1));
					verts.Add(new Vector3(x0, -y0));

					uvs.Add( new Vector2(uv.x, 1f-uvMin.y));
					uvs.Add( new Vector2(uv.x, 1f-uv.y));
					uvs.Add( new Vector2(uvMin.x, 1f-uv.y));
					uvs.Add( new Vector2(uvMin.x, 1f-uvMin.y));
					
					cols.Add(color);
					cols.Add(color);
					cols.Add(color);
					cols.Add(color);

					x0 += xMax;
				}
				y0 += yMax;
			}
		}
	}
}
