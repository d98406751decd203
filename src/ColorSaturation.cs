/*
 * Full-screen post effect that feeds nine colour factors into its material's shader on every
 * rendered frame and blits the camera image through it. At Start the first instance becomes the
 * static Instance. The device model name fetched from a native library then picks a fixed set of
 * brightness, saturation and per-channel values; names not listed keep the field values.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

[AddComponentMenu("Image Effects/Color Blindness")]

public class ColorSaturation : ImageEffectBase
{
	[DllImport ("androidcore", EntryPoint="UnityOS_GetDeviceName")]
	static extern IntPtr UnityOS_GetDeviceName();
	
	static ColorSaturation mInstance = null;
	public static ColorSaturation Instance { get { return mInstance; } }
	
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
		// Later instances don't replace the first, so Instance keeps pointing at it.
		if (mInstance == null) { mInstance = this; }
		
		// The native call returns a pointer to an ANSI C string, converted here. The tests below
		// are exact matches, apart from one substring test.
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

	// Postprocess the image
	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		// Set every frame, so field changes made at runtime, including through Instance, apply on
		// the next rendered frame.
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
}
