/*
 * Each frame, recolours a radio button's widgets and RageSpline shapes, and can show or hide them,
 * to match its selected flag; clicks are passed to its group, which sets that flag.
 */
using System;
using UnityEngine;

/// <summary>
/// NGUI button extended to support having multiple widgets that change colours and are associated with a RadioGroup.
/// </summary>
[AddComponentMenu("UI/UIRadioButton")]
public class UIRadioButton : MonoBehaviour
{
	
	[SerializeField]
	public RageSplineEntry[] rageSplines = null;
	
	[Serializable]
	public class RageSplineEntry
	{
		public RageSpline rageSpline;
		public UIRageColor defaultColor;
		public UIRageColor selectedColor;
	}
	
	/// <summary>
	/// Set by UIRadioButtonGroup. Update reads it each frame, so a change shows on the next frame.
	/// </summary>
	public bool 		 selected = false;
	
	public bool 		 disableWidgets = false;
	
	public UIRadioButtonGroup radioGroup;
	
	public Color		 defaultColor = Color.white;
	public Color		 selectedColor = Color.white;
	
	public Color		 defaultPressedColor = Color.white;
	public Color		 selectedPressedColor = Color.white;
	
	public UIWidget[]    sprites = null;
	public UIWidget[]	 pressedSprites = null;

	
	/// <summary>
	/// Turns off recolouring of both widgets and rage splines, leaving only the show or hide
	/// behaviour.
	/// </summary>
	public bool 		 changeWidgetColors = true;
	
	public bool 		 changeWidgetAlpha = true;
	
	
	void Update() 
	{
		// When sprites is null nothing is updated, and that includes the rage splines as well as
		// the pressed sprites.
		if(sprites != null)
		{
			if(selected)
			{
				UpdateWidgets( sprites, selectedColor, true );
				// Pressed sprites get their own colours but the same active state as the normal
				// sprites.
				UpdateWidgets( pressedSprites, selectedPressedColor, true );
			}
			else
			{
				UpdateWidgets( sprites, defaultColor, false );
				UpdateWidgets( pressedSprites, defaultPressedColor, false );
			}
			
			
			UpdateRageSplines( rageSplines, selected );
		}
	}

	
	void UpdateWidgets( UIWidget[] sprites, Color newColour, bool isActive )
	{
		if(sprites != null)
		{
			foreach(UIWidget widget in sprites)
			{
				if(widget != null)
				{
					if(changeWidgetColors)
					{
						widget.color = widget.color.GetColorWithAlpha(newColour, changeWidgetAlpha);
					}
					
					// With disableWidgets, every listed widget is active only while the button is
					// selected and inactive otherwise.
					if(disableWidgets)
					{
						widget.gameObject.active = isActive;
					}
				}
			}
		}
	}
	
	void UpdateRageSplines( RageSplineEntry[] rageSplines, bool isSelected )
	{
		if(rageSplines != null)
		{
			foreach(RageSplineEntry rageEntry in rageSplines)
			{
				if(rageEntry != null && rageEntry.rageSpline != null)
				{
					if(changeWidgetColors)
					{
						// Only the colour entry for the current state is applied; if it is null,
						// the spline keeps its colours.
						if(isSelected && rageEntry.selectedColor != null)
						{
							// Passing false for the refresh flag means the spline's mesh is
							// rebuilt only when a colour actually changes.
							rageEntry.selectedColor.UpdateRageSpline(rageEntry.rageSpline, changeWidgetAlpha, false);
						}
						else if(isSelected == false && rageEntry.defaultColor != null)
						{
							rageEntry.defaultColor.UpdateRageSpline(rageEntry.rageSpline, changeWidgetAlpha, false);
						}
					}
					
					if(disableWidgets)
					{
						rageEntry.rageSpline.gameObject.active = isSelected;
					}
				}
			}
		}
	}

	/// <summary>
	/// Without a radioGroup, clicking does nothing.
	/// </summary>
	void OnClick()
	{
		if(radioGroup != null)
		{
			radioGroup.OnClickRadioButton(this);
		}
	}

}
