// RageSpline stand-in: a vector shape that keeps its fill and outline colours and style and draws nothing (replaces RageSpline and RageStyle).
using UnityEngine;

/// <summary>
/// A saved look that a spline can take on; null gives the spline its own settings back.
/// </summary>
public class RageStyle
{
}

public class RageSpline : MonoBehaviour
{
	public Color fillColor1 = Color.white;
	public Color fillColor2 = Color.white;
	public Color outlineColor1 = Color.black;
	public Color outlineColor2 = Color.black;
	public RageStyle style;

	public void SetFillColor1(Color value)
	{
		fillColor1 = value;
	}

	public void SetFillColor2(Color value)
	{
		fillColor2 = value;
	}

	public void SetOutlineColor1(Color value)
	{
		outlineColor1 = value;
	}

	public void SetOutlineColor2(Color value)
	{
		outlineColor2 = value;
	}

	public Color GetFillColor1()
	{
		return fillColor1;
	}

	public Color GetFillColor2()
	{
		return fillColor2;
	}

	public Color GetOutlineColor1()
	{
		return outlineColor1;
	}

	public Color GetOutlineColor2()
	{
		return outlineColor2;
	}

	public void SetStyle(RageStyle value)
	{
		style = value;
	}

	/// <summary>
	/// Would rebuild the mesh from the curve and colours; the stand-in has no mesh to build.
	/// </summary>
	public void RefreshMesh()
	{
	}
}
