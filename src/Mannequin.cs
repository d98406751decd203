/*
 * Renders clothing thumbnails by dressing a mannequin and capturing it with a private orthographic
 * camera. Start keeps the first instance as the shared one and destroys any later duplicate.
 * RenderToTexture queues a target texture with an item id and an optional owner. Update takes one
 * queued entry only while none is in progress: it copies the player's outfit, adds the item, and
 * waits on LoadingResourceTracker. OnFinishedLoading then frames and renders into the texture,
 * notifies the owner and clears mCurrent, so the next queued entry can start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For use in generating thumbnail images of clothes.
/// </summary>

[RequireComponent(typeof(Clothing))]
[AddComponentMenu("Game/Mannequin")]
public class Mannequin : MonoBehaviour
{
	static public Mannequin mInstance = null;

	/// <summary>
	/// Per-slot framing; the first entry whose slot matches is used, and slots without one fall
	/// back to renderer bounds.
	/// </summary>
	public PositionEntry[] cameraOrientation;

	static public Mannequin instance { get { return mInstance; } }
	
	class RenderEntry
	{
		public RenderTexture tex;
		public int itemID;
		public ItemThumbnail owner;
	}

	[System.Serializable]
	public class PositionEntry
	{
		public float horizontal;
		public float vertical;
		public Limbs.Slot slot				= Limbs.Slot.Dress_Long;
		public float size					= 1f;
	}

	Clothing mCloth;
	List<RenderEntry> mList = new List<RenderEntry>();
	Camera mCam;
	RenderEntry mCurrent;
	
	void Start ()
	{
		if (mInstance == null)
		{
			mInstance = this;
			mCloth = GetComponent<Clothing>();
			
			// Sometimes the mannequin has animations for UI, font, or other various purposes. Freeze them.
			Animation ani = GetComponentInChildren<Animation>();

			if (ani != null)
			{
				ani.Sample();
				DestroyImmediate(ani);
			}
		}
		else DestroyImmediate(gameObject);
	}
	
	void OnDestroy()
	{
		if (mCam != null)
		{
			DestroyImmediate(mCam.gameObject);
			mCam = null;
		}
		if (mInstance == this) mInstance = null;
	}
	
	public void RenderToTexture (RenderTexture tex, int itemID, ItemThumbnail owner)
	{
		if (PlayerClothes.Instance == null)
		{
			Debug.LogError("Mannequin needs a player to be present in the scene");
			return;
		}
		
		foreach (RenderEntry re in mList)
		{
			// A texture that is still waiting keeps a single entry that takes the newest item and
			// owner; a texture already in mCurrent is not in mList, so it is queued again.
			if (re.tex == tex)
			{
				re.itemID = itemID;
				re.owner = owner;
				return;
			}
		}

		RenderEntry ent = new RenderEntry();
		ent.tex = tex;
		ent.itemID = itemID;
		ent.owner = owner;
		mList.Add(ent);
	}
	
	public void RenderToTexture (RenderTexture tex, int itemID)
	{
		if (PlayerClothes.Instance == null)
		{
			Debug.LogError("Mannequin needs a player to be present in the scene");
			return;
		}
		
		foreach (RenderEntry re in mList)
		{
			if (re.tex == tex)
			{
				re.itemID = itemID;
				re.owner = null;
				return;
			}
		}

		RenderEntry ent = new RenderEntry();
		ent.tex = tex;
		ent.itemID = itemID;
		ent.owner = null;
		mList.Add(ent);
	}

	void Update ()
	{
		if (mCurrent == null && mList.Count > 0)
		{
			mCurrent = mList[0];
			mList.RemoveAt(0);

			// Mannequins are full of animators and scripts
			mCloth.Unequip();
			
			// Copy player clothes
			mCloth.CopyClothing(PlayerClothes.Instance.clothing);
						
			// Add the new clothing item
			if		  (mCurrent.itemID >= 0) mCloth.EquipForThumbnail(mCurrent.itemID, false);
			else if (mCurrent.itemID <= -10) mCloth.skinToneID = -10 - mCurrent.itemID;

			// Load all the required resources
			LoadingResourceTracker.AddOnFinished(this, OnFinishedLoading);
		}
	}
	
	void OnFinishedLoading ()
	{
		if (mCam == null)
		{
			// Created once and kept disabled, so it draws only on the explicit Render call below
			// and sees only the mannequin's layer.
			GameObject go = new GameObject("_Mannequin Camera");
			mCam = go.AddComponent<Camera>();
			Transform trans = mCam.transform;
			trans.parent = transform;
			// Turned 180 degrees about Y relative to the mannequin.
			trans.localRotation = Quaternion.Euler(0f, 180f, 0f);
			mCam.orthographic = true;
			mCam.aspect = 1f;
			mCam.cullingMask = 1 << gameObject.layer;
			// The negative near plane lets the orthographic camera include geometry behind its own
			// position.
			mCam.nearClipPlane = -500f;
			mCam.farClipPlane = 500f;
			mCam.enabled = false;
			mCam.backgroundColor = Color.white;
		}
		
		// Make sure that the Clothing script has actually updated the limbs
		mCloth.Update();
	

		if (mCurrent.itemID >= 0)
		{
			Item iitem = Database.Instance.GetItem(mCurrent.itemID);

			if (iitem != null)
			{
				PositionCamera(iitem.slot);
			}
		}
		else // body part. zoom in on face
		{
			mCam.transform.localPosition = new Vector3(-0.025f,0.9f,0);
			mCam.orthographicSize = 0.15f;
		}
		
		// Render into the target texture
		mCam.targetTexture = mCurrent.tex;
		mCam.Render();
		// Cleared at once so the camera holds no reference to the texture between thumbnails.
		mCam.targetTexture = null;

		// If we have an owner, we need to update it after having rendered
		if (mCurrent.owner != null) mCurrent.owner.RenderCompleteCallback();
		// Clearing this lets Update begin the next queued entry.
		mCurrent = null;
		
		// Clear the clothing again
		mCloth.UnequipAndRelease();
	}

	void PositionCamera (Limbs.Slot slot)
	{
		if (cameraOrientation != null)
		{
			 foreach (PositionEntry ent in cameraOrientation)
			 {
				if (ent.slot == slot)
				{
					mCam.transform.localPosition = new Vector3(ent.horizontal, ent.vertical, 0f);
					mCam.orthographicSize = ent.size;
					return;
				}
			}
		}
		Debug.LogWarning(slot.ToString() + " has no position/size set on the Mannequin");

		List<Renderer> rens = mCloth.GetRenderers(slot);
		// With no renderers the bounds stay zero-sized at the origin, giving a size of zero;
		// extents.y is half the height, which fits the bounds vertically.
		Bounds b = (rens != null && rens.Count > 0 ? rens[0].bounds : new Bounds());
		if (rens != null) for (int i = 1; i < rens.Count; ++i) b.Encapsulate(rens[i].bounds);
		mCam.transform.localPosition = b.center;
		mCam.orthographicSize = b.extents.y;
	}
}
