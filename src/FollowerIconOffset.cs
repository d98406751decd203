/*
 * Keeps a follower icon placed over its parent NPC in GUI space each frame, flipping its scale to
 * match the parent's facing and whether the avatar is showing. The static SetIconType chooses
 * which child to show on an icon: the avatar texture, the Facebook or Glive badge, or the
 * template. OnClickAvatar forwards a tap to the parent's NPCClick.
 */
using UnityEngine;
using System;


public class FollowerIconOffset : MonoBehaviour 
{	
	Vector3 npcPosition;
	Vector3 newPosition;
	
	public Vector3 offset;
	public Vector3 scale;
	public Vector3 oppositeXScale;
	public Vector3 oppositeZScale;
	public Vector3 oppositeXZScale;
	
	public GameObject avatar;
	
	public MeshRenderer border;
	
	
	public bool borderEnabled;

	/// <summary>
	/// Builds the flipped scales from scale, replacing any inspector values. For example, scale
	/// (1,1,1) gives oppositeX (-1,1,1), oppositeZ (1,1,-1) and oppositeXZ (-1,1,-1).
	/// </summary>
	void Start()
	{
		oppositeXScale = scale;
		oppositeXScale.x *= -1;
		oppositeZScale = scale;
		oppositeZScale.z *= -1;
		oppositeXZScale = scale;
		oppositeXZScale.x *= -1;
		oppositeXZScale.z *= -1;
		
		// Records whether the border was on at start; SetPosition turns it on whenever the avatar
		// is active.
		borderEnabled = border.enabled;
	}
	
	void Update()
	{	
		SetPosition();
	}

	
	void SetPosition()
	{	
		// The parent's world position is converted to GUI coordinates and offset every frame.
		npcPosition = gameObject.transform.parent.position;
		newPosition = NPCPopUp.TranslateWorldToGUI(npcPosition);
		
		gameObject.transform.position = newPosition + offset;
		
		if(avatar.active)
		{
			if(!border.enabled)
			{
				border.enabled = true;
			}	
			
			// With the avatar active, a positive rotation.y quaternion component selects the
			// Z-flipped scales, and the parent's x scale sign chooses whether x is flipped as
			// well.
			if(gameObject.transform.parent.rotation.y > 0)
			{
				if(gameObject.transform.parent.localScale.x > 0)
				{
					gameObject.transform.localScale = oppositeXZScale;
				}	
				else
				{
					gameObject.transform.localScale = oppositeZScale;
				}
			}	
			else
			{
				if(gameObject.transform.parent.localScale.x > 0)
				{
					gameObject.transform.localScale = scale;
				}	
				else
				{
					gameObject.transform.localScale = oppositeXScale;
				}
			}			
		}	
		else
		{	
			// Without the avatar, x is flipped when the parent has negative x scale and zero
			// rotation.y, or positive x scale and positive rotation.y. In all other cases the base
			// scale is used.
			if(((gameObject.transform.parent.localScale.x < 0) && (gameObject.transform.parent.rotation.y == 0)) || (gameObject.transform.parent.localScale.x > 0) && (gameObject.transform.parent.rotation.y > 0))
			{	
				gameObject.transform.localScale = oppositeXScale;
			}
			else
			{
				gameObject.transform.localScale = scale;
			}	
		}	
	}
	
	public static void SetIconType(GameObject newFollowerIcon, SocialPlugin.SNS mSns, string uId)
	{	
		// The template stays visible unless the avatar texture is available or the network is
		// Facebook or LANVONO.
		bool facebookVisible = false;
		bool gliveVisible	 = false;
		bool avatarVisible = false;
		bool iconTemplateVisible = true;
		
		SocialAvatar mSocialAvatar = new SocialAvatar();
		mSocialAvatar.Update(true, mSns,uId,false);	
		if(mSocialAvatar.state == SocialAvatar.State.TextureAvailable)
		{	
			//show avatar
			facebookVisible = false;
			gliveVisible = false;
			avatarVisible = true;
			iconTemplateVisible = false;
		}	
		else
		{	
			switch(mSns)
			{
			case SocialPlugin.SNS.FACEBOOK:
				//show facebook icon
				facebookVisible = true;
				iconTemplateVisible = false;
				break;
			case SocialPlugin.SNS.LANVONO:
				//show Glive icon
				gliveVisible = true;
				iconTemplateVisible = false;
				break;
			}
				
		}	
		
		// Children are matched by substrings of their names. The avatar texture is assigned even
		// when the avatar child is hidden.
		foreach(Transform child in newFollowerIcon.transform)
		{
			//Hide/Show Facebook Icon
			if(child.name.Contains("Facebook"))
			{	
				child.gameObject.SetActiveRecursively(facebookVisible);	
			}	
			//Hide Icon Template
			if(child.name.Contains("FollowerIcon"))
			{	
				child.gameObject.SetActiveRecursively(iconTemplateVisible);	
			}
			//Hide/Show Glive Icon
			if (child.name.Contains("Glive"))
			{	
				child.gameObject.SetActiveRecursively(gliveVisible);	
			}	
			//Hide/show Avatar
			if (child.name.Contains("Avatar"))
			{	
				child.gameObject.SetActiveRecursively(avatarVisible);
				if(child.gameObject.renderer)
				{
					child.gameObject.renderer.material.mainTexture = mSocialAvatar.texture;
				}
			}	
		}
	}
	public void OnClickAvatar()
	{
		GameObject avatarGO = gameObject.transform.parent.gameObject;
		if(avatarGO != null)
		{
			NPCClick click = avatarGO.GetComponent<NPCClick>();
			if(click != null)
			{
				// An Invoke delay of 0 calls EmulatedOnMouseTap on the parent's NPCClick as if the
				// NPC had been tapped.
				click.Invoke("EmulatedOnMouseTap",0);
			}
		}
	}
}
