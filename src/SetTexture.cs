using UnityEngine;

/// <summary>
/// Attaches this script to an object to have it automatically set its
/// texture to the specified file
/// </summary>
/// <remarks>It reduces the amount of threading conflicts between loading images and Unity
/// loading textures</remarks>
[AddComponentMenu("Common/Set Texture")]
public class SetTexture : MonoBehaviour
{
	private const string DEFAULT_FIELD = "_MainTex";

	public Material material;
	
	public string field = DEFAULT_FIELD;
	
	public string path = string.Empty;

	/// <summary>
	/// True is it will set the texture even if one was specified in the material
	/// otherwise, it won't
	/// </summary>
	public bool replaceIfExists = false;

	private TextureResource mRes;

	private bool mFinished = false;

	private void Awake()
	{
		// Registers with the loading tracker. The tracker keeps polling OnFinishedLoading until
		// the first Update has run.
		LoadingResourceTracker.AddResource(this, OnFinishedLoading);
	}

	private void OnDestroy()
	{
		if ( mRes != null )
		{
        	TextureManager.ReleaseItemTexture(mRes);
		}
	}

	/// <summary>
	/// Runs once only, then disables itself. A material that is still missing at this point is
	/// never retried.
	/// </summary>
	private void Update()
	{
		if (!mFinished)
		{
			if ( material == null )
			{
				Renderer r = GetComponent<Renderer>();
			
				if ( r != null )
				{
					// Reading renderer.material makes an instance copy of the material for this
					// renderer.
					material = r.material;
				}
			}
			
			if ( material != null )
			{
				if ( replaceIfExists || material.mainTexture == null )
				{
					// The resource is kept so OnDestroy can release it, even when its texture is
					// null.
					mRes = TextureManager.LoadItemTexture(path);
				
					if ( mRes.texture != null )
                    {
						material.SetTexture(field, mRes.texture);
                    }
				}
			}

			mFinished = true;
		}

		enabled = false;
	}

	private bool OnFinishedLoading()
	{
		return mFinished;
	}
}
