/*
 * Stores a local position, scale and UIBorderedSprite size for each of iPad, iPhone and Kindle
 * Fire, and applies the matching set when the object wakes. In the editor, ticking a copyTo box
 * makes Update capture the current transform into that slot and clear the box; ResetLayoutData
 * wipes everything. On a Kindle device with Kindle settings those win; otherwise the shared
 * iPhone/iPad flag chooses between those two slots.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIIPhoneIPadLayoutData : MonoBehaviour 
{
	/// <summary>
	/// Detected device flags, refreshed on every Awake.
	/// </summary>
	[HideInInspector]
	public bool iPhoneMode = false;
	[HideInInspector]
	public bool kindleMode = false;
	/// <summary>
	/// Set by both CopyToIPhone and CopyToIPad, so one flag covers both slots.
	/// </summary>
	[HideInInspector]
	public bool hasIphoneSettings = false;
	[HideInInspector]
	public bool hasKindleSettings = false; //whether I have kindle setings
	
	/// <summary>
	/// Checkboxes used as buttons: Update runs the copy and clears the box, and ExecuteInEditMode
	/// lets this work in the editor.
	/// </summary>
	public bool copyToIPad = false;
	public bool copyToIPhone = false;
	public bool copyToKindle = false;
	
	[HideInInspector]
	public Vector3 iphonePosition = Vector3.zero;
	[HideInInspector]
	public Vector3 iphoneScale = Vector3.zero;
	[HideInInspector]
	public Vector3 ipadPosition = Vector3.zero;
	[HideInInspector]
	public Vector3 ipadScale = Vector3.zero;
	
	[HideInInspector]
	public Vector3 kindlePosition = Vector3.zero;
	[HideInInspector]
	public Vector3 kindleScale = Vector3.zero;
	
	
	public Vector2 ipadBorderedSpriteSize = Vector2.zero;
	public Vector2 iphoneBorderedSpriteSize = Vector2.zero;
	public Vector2 kindleBorderedSpriteSize = Vector2.zero;	

	[ContextMenu ("Reset Layout Data")]
	public void ResetLayoutData ()
	{
		iphonePosition = Vector3.zero;
		iphoneScale = Vector3.zero;
		ipadPosition = Vector3.zero;
		ipadScale = Vector3.zero;
		kindlePosition = Vector3.zero;
		kindleScale = Vector3.zero;
		iPhoneMode = false;
		kindleMode = false;
		hasIphoneSettings = false;
		hasKindleSettings = false;
	}
	
	void Awake()
	{	
		iPhoneMode = Tools.IsIPhoneDevice();
		kindleMode = Tools.IsKindleFireDevice();
		
		// Kindle data applies only on a Kindle device. A Kindle without its own settings falls
		// through to the iPhone/iPad branch.
		if (hasKindleSettings && kindleMode)
		{
			gameObject.transform.localPosition = kindlePosition;
			gameObject.transform.localScale = kindleScale;
			
			UIBorderedSprite sprite = gameObject.GetComponent<UIBorderedSprite>();
			if (sprite)
			{
				sprite.size = kindleBorderedSpriteSize;
			}			
		}
		else if (hasIphoneSettings)
		{
			if (iPhoneMode)
			{
				gameObject.transform.localPosition = iphonePosition;
				gameObject.transform.localScale = iphoneScale;
				
				UIBorderedSprite sprite = gameObject.GetComponent<UIBorderedSprite>();
				if (sprite)
				{
					sprite.size = iphoneBorderedSpriteSize;
				}
				
			}
			else
			{
				gameObject.transform.localPosition = ipadPosition;
				gameObject.transform.localScale = ipadScale;
				
				UIBorderedSprite sprite = gameObject.GetComponent<UIBorderedSprite>();
				if (sprite)
				{
					sprite.size = ipadBorderedSpriteSize;
				}				
			}
		}
		else
		{
			// With nothing saved, every slot is seeded with the current transform so a later Load
			// doesn't apply the zero default scale. A captured Kindle slot is kept.
			iphonePosition = gameObject.transform.localPosition;
			iphoneScale = gameObject.transform.localScale;
			ipadPosition = gameObject.transform.localPosition;
			ipadScale = gameObject.transform.localScale;
			if (!hasKindleSettings)
			{
				kindlePosition = gameObject.transform.localPosition;
				kindleScale = gameObject.transform.localScale;
			}
		}
	}
	
	
	void Update()
	{
		if (copyToIPad)
		{
			copyToIPad = false;
			CopyToIPad();
		}
		
		if (copyToIPhone)
		{
			copyToIPhone = false;
			CopyToIPhone();
		}
		
		if (copyToKindle)
		{
			copyToKindle = false;
			CopyToKindle();
		}		
	}
	
	public virtual void CopyToIPhone()
	{
		hasIphoneSettings = true;
		iphonePosition = gameObject.transform.localPosition;
		iphoneScale = gameObject.transform.localScale;
	}
	
	public virtual void CopyToIPad()
	{
		hasIphoneSettings = true;
		ipadPosition = gameObject.transform.localPosition;
		ipadScale = gameObject.transform.localScale;
	}
	
	public virtual void CopyToKindle()
	{
		hasKindleSettings = true;
		kindlePosition = gameObject.transform.localPosition;
		kindleScale = gameObject.transform.localScale;
	}
	
	/// <summary>
	/// Load methods move and scale only; unlike Awake they leave the UIBorderedSprite size
	/// unchanged.
	/// </summary>
	public virtual void LoadIPhone()
	{
		gameObject.transform.localPosition = iphonePosition;
		gameObject.transform.localScale = iphoneScale;		
	}
	
	public virtual void LoadIPad()
	{
		gameObject.transform.localPosition = ipadPosition;
		gameObject.transform.localScale = ipadScale;				
	}
	
	public virtual void LoadKindle()
	{
		gameObject.transform.localPosition = kindlePosition;
		gameObject.transform.localScale = kindleScale;				
	}	
}
