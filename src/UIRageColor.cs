/*
 * Holds two fill colours and two outline colours and copies them onto a RageSpline, rebuilding the
 * spline's mesh only when it is forced to or when a colour changes.
 */
using UnityEngine;

/// <summary>
/// Used with RageSpline and RadioButton, to change colours with radio button state changes.
/// </summary>

public class UIRageColor : MonoBehaviour
{

	public Color fillColor1 		= Color.white;
	public Color fillColor2 		= Color.white;
	public Color outlineColor1 		= Color.white;
	public Color outlineColor2 		= Color.white;
	
	public void UpdateRageSpline( RageSpline rageSpline, bool withAlpha, bool forceRefreshMesh )
	{
		if(rageSpline != null)
		{
			// Starts as the caller's flag, so passing true rebuilds the mesh even when all four
			// colours already match.
			bool forceMeshRefresh = forceRefreshMesh;
			
			Color origColor = rageSpline.GetFillColor1();
			// Each target colour is first combined with the current one through GetColorWithAlpha
			// using withAlpha, and only the result is compared.
			Color newColor = origColor.GetColorWithAlpha(fillColor1, withAlpha);
			
			// A setter runs only on a real difference, and that difference also marks the mesh for
			// rebuilding.
			if( origColor != newColor )
			{
				forceMeshRefresh = true;
				rageSpline.SetFillColor1(newColor);
			}
			
			origColor = rageSpline.GetFillColor2();
			newColor = origColor.GetColorWithAlpha(fillColor2, withAlpha);
			
			if( origColor != newColor )
			{
				forceMeshRefresh = true;
				rageSpline.SetFillColor2(newColor);
			}
			
			origColor = rageSpline.GetOutlineColor1();
			newColor = origColor.GetColorWithAlpha(outlineColor1, withAlpha);
			
			if( origColor != newColor )
			{
				forceMeshRefresh = true;
				rageSpline.SetOutlineColor1(newColor);
			}
			
			origColor = rageSpline.GetOutlineColor2();
			newColor = origColor.GetColorWithAlpha(outlineColor2, withAlpha);
			
			if( origColor != newColor )
			{
				forceMeshRefresh = true;
				rageSpline.SetOutlineColor2(newColor);
			}
			
			if( forceMeshRefresh )
			{
				// The mesh is rebuilt once at most, after all four colours are set.
				rageSpline.RefreshMesh();
			}
		}
	}
	
	
}
