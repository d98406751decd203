using UnityEngine;

/// <summary>
/// Instantiate the specified prefab.
/// </summary>

[AddComponentMenu("Common/Instantiate Character")]
public class InstantiateCharacter : InstantiatePrefab
{
	public delegate void OnFinished();
	
	public Material skin;		// Character skin
	public string texture;		// Texture to apply to the skin
	public OnFinished onFinished;
	
	/// <summary>
	/// Starts true and is never cleared in this class.
	/// </summary>
	bool mFinished = true;

	bool Finished() { return mFinished; }
	
	TextureResource mTex;
	GameObject mChild = null;	
		
	/// <summary>
	/// In the awake just check we validate before creating the object
	/// </summary>
	void Awake ()
	{
		if (unique)
		{
			Transform t = GetUniqueTransform();

			if (t != null)
			{
				Movement mov = t.GetComponent<Movement>();
				
				if (mov != null) 
					mov.StopMovement();
				
				CopyTo(t);
				// A live instance for this prefab already exists; it takes this object's transform
				// and this placeholder is removed at once.
				DestroyImmediate(gameObject);
				return; // The prefab has already been created, no need to continue
			}
		}
		if (Validate())
		{
			if (persistent)
			{
				DontDestroyOnLoad(this.gameObject);
				Debug.LogWarning("Creating a persistent object: " + Tools.GetHierarchy(this.gameObject));
			}
			
			mChild = CreateChild ();
			
			// Disable renderers that don't have a material
			Renderer[] rends = mChild.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer ren in rends)
			{
				if (ren.sharedMaterial == null || ren.sharedMaterial.mainTexture == null)
					ren.enabled = false;
			}
			
			Animation anim = mChild.GetComponentInChildren<Animation>();
			if(anim != null)
			{
				anim.cullingType = AnimationCullingType.BasedOnClipBounds;
			}
			
			// If a texture is specified, set it on the material
			if (skin != null)
			{
				// LoadingResourceTracker is a unity Continue and delegate for a function that it will call when no resources are left to load
				LoadingResourceTracker.AddOnFinished(this, OnFinishedLoading);
			}			
		}
	}
	
	/// <summary>
	/// Called when there are not resources left to load.
	/// Super hacky, might not work well on complicated skins, only custom skins applied the a generic texture
	/// (Used to be well encapusalted, but due to time contrained code has to be pretty ugly)
	/// </summary>
	void OnFinishedLoading ()
	{
		
		// A texture is loaded only when the skin material has none yet and a name is given.
		if (skin.mainTexture == null && !string.IsNullOrEmpty(texture))
		{
			mTex = TextureManager.LoadItemTexture(texture);
			skin.mainTexture = mTex.texture;
		}
		
		Renderer[] rends = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer ren in rends)
		{
			if (ren.gameObject.name.StartsWith("MESH_body", System.StringComparison.OrdinalIgnoreCase))
			{
				// ren.material creates a per-renderer copy; the tint is read first and restored on
				// the skin.
				Color col = ren.material.color;
				// The name is suffixed, so a second pass no longer matches StartsWith, but the
				// name keeps its prefix.
				ren.gameObject.name = ren.gameObject.name + " [Active]";
				ren.material = skin;
				ren.material.color = col;
				ren.enabled = true;
			}
			else
			{
				ren.enabled = (ren.material.mainTexture != null);
			}
		}
	}
	
	/// <summary>
	/// Release the texture reference and remove this instance from the list of created prefabs
	/// </summary>
	void OnDestroy ()
	{
		if (mTex != null)
		{
			mTex = null;
		}

		// Only the first match from the end is removed, which is this object's own registration.
		for (int i = mList.Count; i > 0; )
		{
			Entry ent = mList[--i];

			if (ent.instance == this)
			{
				mList.RemoveAt(i);
				break;
			}
		}
	}
}
