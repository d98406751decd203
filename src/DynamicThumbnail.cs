using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// DynamicThumbnail script creates a RenderTexture based on the ID of the item
/// it is supposed to represent. This script is usually attached to the UI and
/// could be directly attached to any UI element that takes a material. Valid UI
/// elements are sprites and labels.
/// 
/// Use of this script:
/// 1) On start, a Material that uses the render texture will be created if requested.
/// 2) If the script component is attached to a UI element (UISlicedSprite being one of the many elements) the 
///    component will replace the original material on the UI element.
/// 3) In the Update function, item that the script needs to create a thumbnail for will be added to a special queue.
/// 4) Once loading has finished, the item will be placed on the Mannequin (GIANT NAKED MAN) instance in the scene,
///    a thumbnail of it will be taken, placed into the material, and the material placed (or replaced) on the UI element.
/// </summary>
[AddComponentMenu("Game/Dynamic Thumbnail")]
public class DynamicThumbnail : MonoBehaviour
{
	/// <summary>
	/// The item ID.
	/// </summary>
	public int itemID		= -1;
	/// <summary>
	/// The size of the render texture.
	/// </summary>
	public int size			= 128;		//Possible sizes: 32/64/128/256/512
	/// <summary>
	/// Creates a new material and sets it on the component it is attached to.
	/// </summary>
	public bool createNewMaterial = false;
	/// <summary>
	/// The material if the script is supposed to work without creating one first.
	/// </summary>
	public Material material = null;
	
	RenderTexture	mTex = null;
	Material		mMat = null;	

	/// <summary>
	/// The last item ID handled; -1 forces Update to process itemID again.
	/// </summary>
	int mItem = -1;

	/// <summary>
	/// Thumbnails waiting to render; finishedRendering is true once it is empty.
	/// </summary>
	static List<DynamicThumbnail> mList = new List<DynamicThumbnail>();
    
    #region Public functions

    
	public static bool finishedRendering
	{
		get { return mList.Count == 0; }
	}
	
    /// <summary>
    /// Replaces the texture with the thumbnail version of specified item.
    /// </summary>
    /// <param name="ren"> Target renderer. </param>
    /// <param name="itemID"> The item's ID. </param>
    static public DynamicThumbnail Replace (Renderer ren, int itemID)
    {
        DynamicThumbnail dt = ren.gameObject.GetComponent<DynamicThumbnail>();
		if(dt == null){
        	dt = ren.gameObject.AddComponent<DynamicThumbnail>();
		}
        dt.itemID = itemID;
        return dt;
    }

    /// <summary>
    /// Instructs the dynamic thumbnail generator to update next time around.
    /// </summary>
    public void Refresh()
    {
		//Forcefully change the item, the actual "Update" is in the Update function
        mItem = -1;
    }
	#endregion

    
	void Start ()
	{
		//If material isn't supposed to be overriden, check the attached component.
		if( material == null ){
			Renderer r = renderer;
	
			if( r != null ){
				if( createNewMaterial ){
					//Create the material from scratch
                    mMat = new Material(Shader.Find("Unlit/Transparent Tint"));
                    // mTex is still null here; OnFinishedLoading sets the texture later.
                    mMat.mainTexture = mTex;
					material = mMat;
					r.material = mMat;
					// Hidden until the first render, so an empty material never shows.
					r.enabled = false;
				}else {
					//Get the material from the component
					material = r.material;
				}
			}else{
				Debug.LogError( "DynamicThumbnail script won't work without a material to work with" );
				DestroyImmediate(this);
			}
		}
	}
	
	void Update ()
	{
		if( mItem != itemID )
		{
			mItem = itemID;
			// ID -1 clears the thumbnail instead of queueing a render.
			if( mItem != -1 )	
            {
				LoadingResourceTracker.AddOnFinished(this, OnFinishedLoading);
				if(!mList.Contains(this))
					mList.Add(this);
			}
			else if( mTex != null )	
            {
				mTex.DiscardContents();
			}
		}
		else if( material != null && mTex != null ){
			Color c = material.color;
				
			// Fades in from the alpha of 0 set after rendering; at 60 fps each frame covers about
			// 1/6 of the gap, and it snaps to 1 above 0.99.
			if( c.a < 1f && mTex.IsCreated() ){
				c.a = Mathf.Lerp(c.a, 1f, Mathf.Clamp01(Time.deltaTime * 10f));
				if(c.a > 0.99f) c.a = 1f;
				material.color = c;
			}
		}
	}
	
	void OnFinishedLoading ()
	{
		if( mTex == null )
        {
			// The texture is made once at the size set when first rendered; later changes to size
			// have no effect.
			mTex = new RenderTexture(size, size, 16, RenderTextureFormat.RGB565);
			material.mainTexture = mTex;
		}
        mTex.name = "[DT] " + name + " (" + itemID + ")";
        Mannequin.instance.RenderToTexture(mTex, itemID);
		
		// Alpha goes to zero so the new image fades in through Update.
		Color c = material.color;
		c.a = 0f;
		material.color = c;
		
		Renderer r = renderer;
		if(r != null)
			r.enabled = true;
		
		mList.Remove(this);
	}

    void OnDestroy()
    {
        mList.Remove(this);
        if (mMat != null)
        {
            DestroyImmediate(mMat);
			mMat = null;
        }

        if (mTex != null)
        {
            DestroyImmediate(mTex);
			mTex = null;
        }
    }

    void OnApplicationPause(bool paused)
    {
        // Render texture contents can be lost while the app is paused, so the thumbnail is drawn
        // again on resume.
        if (!paused)
            OnFinishedLoading();
    }
}
