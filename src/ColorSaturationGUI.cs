/*
 * Applies the same device-based colour factors as ColorSaturation, with its own static Instance,
 * for one camera. Before each render it clears only depth, so colour already in the target stays
 * visible under what this camera draws. After rendering it switches back to a solid clear with a
 * fully transparent colour. In between, OnRenderImage sets the nine shader factors and blits the
 * image through the material.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[AddComponentMenu("Image Effects/Color Blindness")]

public class ColorSaturationGUI : ImageEffectBase
{
	[DllImport("androidcore", EntryPoint="UnityOS_GetDeviceName")]
	static extern IntPtr UnityOS_GetDeviceName();
	
	static ColorSaturationGUI mInstance = null;
	public static ColorSaturationGUI Instance { get { return mInstance; } }
	
	// Apply different parameters to the eye-look
	public float brightness = 1.0f;
	public float saturation = 1.0f;
	public float rColor = 1.0f;
	public float gColor = 1.0f;
	public float bColor = 1.0f;
	public float alpha = 1.0f;
	public float combine_RG = 1.0f;
	public float combine_RB = 1.0f;
	public float combine_GB = 1.0f;
	
	void Start ()
	{
		// Separate from ColorSaturation.Instance, so this effect's values can be changed
		// independently of that one.
		if (mInstance == null) { mInstance = this; }
		
		IntPtr ptr_name = UnityOS_GetDeviceName();
		string name = Marshal.PtrToStringAnsi(ptr_name);
		Debug.Log("GALVIZA device name="+name);
		
		if (name == "LG-P999") 
		{
			saturation = 0.0f;
			rColor = 0.9f;
			gColor = 0.9f;
			bColor = 0.8f;
		}
		else if(name == "GT-I9000")
		{
			saturation = 0.8f;
			rColor = 0.8f;
			gColor = 0.7f;
			bColor = 0.8f;
		}
		else if(name == "GT-I9100" || name == "GT-I9100M")
		{
			saturation = 0.8f;
			rColor = 0.8f;
			gColor = 0.7f;
			bColor = 0.8f;
		}
		else if(name == "ADR6400L")
		{
			brightness = 1.8f;
			rColor = 0.50f;
			gColor = 0.50f;
			bColor = 0.50f;
		}
		else if(name == "LT15i")
		{
			brightness = 2.0f;
			rColor = 0.50f;
			gColor = 0.50f;
			bColor = 0.50f;
		}
		else if(name == "XT910")
		{
			brightness = 1.2f;
			saturation = 0.6f;
			rColor = 0.70f;
			gColor = 0.7f;
			bColor = 0.8f;
		}
		else if(name == "R800a")
		{
			brightness = 2.0f;
			rColor = 0.5f;
			gColor = 0.5f;
			bColor = 0.5f;
		}
		else if(name == "PC36100")
		{
			brightness = 1.8f;
			rColor = 0.5f;
			gColor = 0.5f;
			bColor = 0.5f;
		}
		else if(name.Contains("Kindle"))
		{
			saturation = 0.8f;
			rColor = 0.8f;
			gColor = 0.7f;
			bColor = 0.8f;
		}
		else 
		{
			Debug.Log("GALVIZA NO comparado="+name);
		}
	}
		
    void OnPreRender() {
        if(!gameObject) return;
        
        // If the component is disabled or the object is inactive, the camera's clear settings stay
        // as they are.
        if (!this.enabled || !gameObject.active)
            return;
        
        // Clear every frame using the specified camera background mode.
        GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
    }
	
	// Postprocess the image
	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		// Pushed every frame, so values changed at runtime take effect on the next render.
		material.SetFloat("_BrightnessFactor", brightness);
		material.SetFloat("_SaturationFactor", saturation);
		material.SetFloat("_RColorFactor", rColor);
		material.SetFloat("_GColorFactor", gColor);
		material.SetFloat("_BColorFactor", bColor);
		material.SetFloat("_alphaFactor", alpha);
		material.SetFloat("_combineRGFactor", combine_RG);
		material.SetFloat("_combineRBFactor", combine_RB);
		material.SetFloat("_combineGBFactor", combine_GB);
		
		ImageEffects.BlitWithMaterial (material, source, destination);
	}
	
    /// <summary>
    /// Runs after this camera renders. It restores a solid clear so the camera doesn't stay in
    /// depth-only mode between renders.
    /// </summary>
    void OnPostRender() {
        if(!gameObject) return;
        
        if (!this.enabled || !gameObject.active)
            return;
            
        // Clear every frame using the specified camera background mode. 
        GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
        // Transparent black. It stays in place until the next OnPreRender switches back to
        // depth-only.
        GetComponent<Camera>().backgroundColor = Color.clear;
    }
}
