// NGUI stand-in: the base widget; keeps colour, material, depth and group and fills its geometry when it changes, drawing nothing (replaces UIWidget).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	[SerializeField] Material mMat;
	[SerializeField] int mDepth;
	int mGroup;
	bool mChanged = true;

	// The geometry of the last fill, which NGUI's draw calls would render.
	protected List<Vector3> mVerts = new List<Vector3>();
	protected List<Vector2> mUvs = new List<Vector2>();
	protected List<Color> mCols = new List<Color>();

	public Material material
	{
		get { return mMat; }
		set { mMat = value; mChanged = true; }
	}

	/// <summary>
	/// Draw order: a higher depth is drawn over a lower one.
	/// </summary>
	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; mChanged = true; }
	}

	/// <summary>
	/// Widgets of the same group and material are batched together.
	/// </summary>
	public int group
	{
		get { return mGroup; }
		set { mGroup = value; mChanged = true; }
	}

	/// <summary>
	/// Called every frame; returns true when the widget's geometry must be filled again.
	/// </summary>
	public virtual bool OnUpdate()
	{
		return false;
	}

	/// <summary>
	/// Adds the widget's vertices, texture coordinates and colours to the buffers.
	/// </summary>
	public abstract void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols);

	/// <summary>
	/// Refills the geometry when OnUpdate asks for it or a property changed.
	/// </summary>
	protected virtual void Update()
	{
		if (OnUpdate() || mChanged)
		{
			mChanged = false;
			mVerts.Clear();
			mUvs.Clear();
			mCols.Clear();
			OnFill(mVerts, mUvs, mCols);
		}
	}
}
