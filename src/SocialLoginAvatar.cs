/*
 * Shows the player's avatar for one social network on this object's mesh, keeping the prefab's
 * texture as a fallback. Each frame, Update polls the network, applies the avatar texture once per
 * user ID when its state settles, and shows the renderer only while the player is logged in with a
 * recorded ID.
 */
using UnityEngine;

[AddComponentMenu ("Scripts/UI/Social/SocialLoginAvatar")]
[RequireComponent (typeof (MeshRenderer))]

public class SocialLoginAvatar : MonoBehaviour
{   		
	public SocialPlugin.SNS sns = SocialPlugin.SNS.FACEBOOK;
	
	private string mAvatarUID = string.Empty;
	private MeshRenderer mThumbnailRenderer = null;
	/// <summary>
	/// Captured in Awake and restored when the network reports no avatar texture.
	/// </summary>
	private Texture mOriginalTexture = null;
	
	private void Awake()
	{
		mThumbnailRenderer = GetComponent<MeshRenderer>();
		
		if (mThumbnailRenderer != null)
		{
			//Initially hidden, to account for a late login.
			mThumbnailRenderer.enabled = false;
			
			//Grab the title texture that came with the prefab.
			mOriginalTexture = mThumbnailRenderer.material.mainTexture;
		}
	}	
	
	public void Update()
	{
		if (mThumbnailRenderer != null)
		{
			bool isVisible = false;
			
			SocialNetwork global = SocialNetwork.GetNetwork(sns);
			
			if (global != null)
			{
				SocialAvatar avatar = global.avatar;
				
				// Runs once per uid: either settled state records global.uid, so the texture is
				// not applied again until the uid changes, while other states keep polling.
				if (mAvatarUID != global.uid && avatar != null)
				{
					switch (avatar.state)
				    {
				    	case SocialAvatar.State.TextureAvailable:
					    {
					    	if (avatar.texture != null)
					        {
					    		mThumbnailRenderer.material.mainTexture = avatar.texture;
							}
							
							mAvatarUID = global.uid;
							
							break;
						}
						
						case SocialAvatar.State.TextureUnavailable:
					    {
					    	//Revert back to the original avatar.
							if (mThumbnailRenderer.material.mainTexture != mOriginalTexture)
							{
					    		mThumbnailRenderer.material.mainTexture = mOriginalTexture;
							}
							
							mAvatarUID = global.uid;
							
							break;
						}
					    		
					    default:
						{
							break;
						}
					}
				}

				// An empty mAvatarUID keeps the renderer hidden until some avatar state has
				// settled.
				isVisible = global.IsLoggedIn() && !string.IsNullOrEmpty(mAvatarUID);
			}
			
			mThumbnailRenderer.enabled = isVisible;
		}
		else 
		{
			Debug.LogError("mThumbnailRenderer is NULL.  Check: " + Tools.GetHierarchy(gameObject));
		}		
	}	
}
