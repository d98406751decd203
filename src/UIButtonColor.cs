/*
 * Recolours a two-state button from a fixed palette by writing colours into optional widgets and
 * spline shapes.
 */
using UnityEngine;


[AddComponentMenu("UI/Button Color")]
public class UIButtonColor : MonoBehaviour
{
	public enum ColorType
	{
		Red,
		Blue,
		Green,
		Grey,
		Purple,
	}

	public UIWidget    	pressed;
	public UIWidget   	normal;

	public RageSpline normalGradient;
	public RageSpline normalShadow;

	public RageSpline pressedGradient;
	public RageSpline pressedShadow;

	/// <summary>
	/// Each case writes only to the references it handles. An unassigned reference is skipped
	/// through Unity's object truth test. Red and Blue set only the two widget colours, Purple sets
	/// only the spline fills, and Grey and Green set both. Anything a case does not touch keeps its
	/// earlier colour.
	/// </summary>
	public void SetColor(ColorType color)
	{
		switch (color) {
			
		case ColorType.Red:
			if (normal) {
				normal.color = new Color(1F, 0.25F, 0.25F, 1f);
			}
			
			if (pressed) {
				pressed.color = new Color(0.63F, 0.15F, 0.15F, 1f);
			}
			break;
			
		case ColorType.Blue:
			if (normal) {
				normal.color = new Color(0.235F, 0.745F, 0.77F, 1f);
			}
			
			if (pressed) {
				pressed.color = new Color(0.153F, 0.5F, 0.51F, 1f);
			}
			break;
			
		case ColorType.Grey:
			if (normal) {
				normal.color = new Color(0.68F, 0.68F, 0.68F, 1f);
			}
			
			if (pressed) {
				pressed.color = new Color(0.52F, 0.52F, 0.52F, 1f);
			}

			if(normalGradient) {
				normalGradient.fillColor1 = new Color(0.76f, 0.76f, 0.76f, 1f);
				normalGradient.fillColor2 = new Color(0.40f, 0.40f, 0.40f, 1f);
			}

			// Only fillColor1 is set on the shadows; any second fill colour stays as it was.
			if(normalShadow) {
				normalShadow.fillColor1 = new Color(0.36f, 0.36f, 0.36f, 1f);
			}


			if(pressedGradient) {
				pressedGradient.fillColor1 = new Color(0.44f, 0.44f, 0.44f, 1f);
				pressedGradient.fillColor2 = new Color(0.22f, 0.22f, 0.22f, 1f);
			}
			
			if(pressedShadow) {
				pressedShadow.fillColor1 = new Color(0.00f, 0.00f, 0.00f, 1f);
			}
			break;
		case ColorType.Green:
			if (normal) {
				normal.color = new Color(0.00f, 1.00f, 0.24f, 1f);
			}
			
			if (pressed) {
				pressed.color = new Color(0.235F, 0.545F, 0.31F, 1f);
			}

			
			if(normalGradient) {
				normalGradient.fillColor1 = new Color(0.54f, 0.75f, 0.26f, 1f);
				normalGradient.fillColor2 = new Color(0.47f, 0.75f, 0.13f, 1f);
			}

			if(normalShadow) {
				normalShadow.fillColor1 = new Color(0.26f, 0.46f, 0.08f, 1f);
			}


			if(pressedGradient) {
				pressedGradient.fillColor1 = new Color(0.95f, 0.97f, 0.10f, 1f);
				pressedGradient.fillColor2 = new Color(0.94f, 1.00f, 0.30f, 1f);
			}
			
			if(pressedShadow) {
				pressedShadow.fillColor1 = new Color(0.50f, 0.90f, 0.15f, 1f);
			}
			break;
		case ColorType.Purple:
			
			if(normalGradient) {
				normalGradient.fillColor1 = new Color(0.74f, 0.24f, 0.75f, 1f);
				normalGradient.fillColor2 = new Color(0.6f, 0.18f, 0.6f, 1f);
			}
			
			if(normalShadow) {
				normalShadow.fillColor1 = new Color(0.32f, 0.06f, 0.30f, 1f);
			}
			
			
			if(pressedGradient) {
				pressedGradient.fillColor1 = new Color(0.96f, 0.00f, 1.00f, 1f);
				pressedGradient.fillColor2 = new Color(1.00f, 0.00f, 0.85f, 1f);
			}
			
			if(pressedShadow) {
				pressedShadow.fillColor1 = new Color(0.83f, 0.03f, 0.81f, 1f);
			}
			break;
		}	
		
		// The meshes are rebuilt only when all four splines are assigned. With one or more
		// missing, the new fill colours on the others are stored but their meshes are not rebuilt
		// here.
		if(normalGradient && normalShadow && pressedGradient && pressedShadow) {
			normalGradient.RefreshMesh();
			normalShadow.RefreshMesh();
			pressedGradient.RefreshMesh();
			pressedShadow.RefreshMesh();
		}
	}
}
