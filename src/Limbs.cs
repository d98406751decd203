using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Parts that can have a shader on them, such as the socks, pants, or a bag.
/// </summary>
[AddComponentMenu("Scripts/Clothing/Limbs")]
public class Limbs : MonoBehaviour
{
	/// <summary>
	/// Selective body parts.
	/// </summary>

	public enum Slot
	{
		/// <summary>
		/// Values are stored by position; insert new slots only at the end.
		/// </summary>
		_Unused0,
		Boots_Short,
		Boots_Long,
		Socks,
		Tights,
		Shorts,
		Pants,
		Skirt_Short,
		Skirt_Mid,
		Skirt_Long,
		Skirt_WideMid,
		Skirt_WideLong,
		Shirt,
		Jacket,
		Dress_Short,
		Dress_WideMid,
		Dress_Long,
		Dress_WideLong,
		Glasses,
		Earring,
		Necklace,
		Bracelet,
		Scarf,
		Clutch,
		Bag,
		LongHair,
		ShortHair,
		Eyes,
		Mouth,
	}

	/// <summary>
	/// Used to determine what parts of the texture differentiate from one another.
	/// </summary>
	
	class Limb
	{
		public string name;
		public string prefix;
		public Slot slot;
		public int mask;
		public List<Renderer> renderers = new List<Renderer>();
	}
	
	/// <summary>
	/// Class used to contain and operate on show / hide operations.
	/// </summary>

	class ShowEntry
	{
		public Slot slot;
		public Texture2D tex;
		public bool useShader;
		public Color c0;
		public Color c1;
		public Color c2;
	}

	// List of limbs
	List<Limb> mLimbs = new List<Limb>();
	
	// Entries that need to be swapped in
	List<ShowEntry> mShow = new List<ShowEntry>();
	
	/// <summary>
	/// Retrieves a slot mask, used to determine if a specific low-level slot conflicts with a higher-level one.
	/// For example a glove would have a different mask than a shirt. This is used for body coloring, for examle,
	/// to determine whether to change the color of the body when a shirt covers it up but gloves don't.
	/// </summary>

	static public int GetSlotMask (Slot slot)
	{
		switch (slot)
		{
		case Slot.Boots_Short:
		case Slot.Boots_Long:
			return (1 << 0);

		case Slot.Socks:
		case Slot.Tights:
			return (1 << 1);

		 case Slot.Shorts:
		 case Slot.Pants:

		 case Slot.Skirt_Short:
		 case Slot.Skirt_Mid:
		 case Slot.Skirt_Long:
		 case Slot.Skirt_WideMid:
		 case Slot.Skirt_WideLong:
			return (1 << 2);

		 case Slot.Shirt:
			return (1 << 3);

		case Slot.Dress_Short:
		case Slot.Dress_WideMid:
		case Slot.Dress_Long:
		case Slot.Dress_WideLong:
			return (1 << 2) | (1 << 3) | (1 << 4);

		 case Slot.Jacket:
			return (1 << 4);

		 case Slot.Glasses:
			return (1 << 5);

		 case Slot.Earring:
			return (1 << 6);

		 case Slot.Necklace:
		 case Slot.Scarf:
			return (1 << 7);

		 case Slot.LongHair:
		 case Slot.ShortHair:
			return (1 << 8);

		 case Slot.Bracelet:
			return (1 << 9);

		 case Slot.Clutch:
		 case Slot.Bag:
			return (1 << 10);
		 
		 case Slot.Eyes:
			return (1 << 11);
		 case Slot.Mouth:
			return (1 << 12);
		}
		return 0;
	}
	
	/// <summary>
	/// Unlisted slots fall back to 0, the same value as Bag.
	/// </summary>
	public static int GetSlotCategory(Slot slot)
    {
        switch (slot)
        {
        case Slot.Bag:
            return 0;
        
        case Slot.Bracelet:
            return 1;
        
        case Slot.Dress_Short:
        case Slot.Dress_WideMid:
        case Slot.Dress_Long:
        case Slot.Dress_WideLong:
            return 2;
        
        case Slot.Jacket:
            return 3;
        
        case Slot.Tights:
            return 4;
        
        case Slot.Necklace:
            return 5;
        
        case Slot.Pants:
            return 6;
        
        case Slot.Scarf:
            return 7;
        
        case Slot.Shirt:
            return 8;
        
        case Slot.Boots_Short:
        case Slot.Boots_Long:
            return 9;
        
        case Slot.Shorts:
            return 10;
        
        case Slot.Skirt_Short:
        case Slot.Skirt_Mid:
        case Slot.Skirt_Long:
        case Slot.Skirt_WideMid:
        case Slot.Skirt_WideLong:
            return 11;
        
        case Slot.Glasses:
            return 12;
        
        case Slot.Earring:
            return 16;
        
        case Slot.LongHair:
        case Slot.ShortHair:
            return 18;
        
		case Slot.Mouth:
			return 19;
        
		case Slot.Eyes:
			return 20;
        
        default:
            return 0;
        }
    }

	/// <summary>
	/// Add a limb.
	/// </summary>

	void AddLimb(string text, Slot slot)
	{
		Limb limb	= new Limb();
		limb.name	= text;
		limb.prefix	= "MESH_" + text;
		limb.slot	= slot;
		limb.mask	= GetSlotMask(slot);
		mLimbs.Add(limb);
	}

	/// <summary>
	/// Sorts out all the bodyparts.
	/// </summary>

	void InitBodyparts()
	{
		AddLimb("bag",				Slot.Bag);
		AddLimb("boots_short",		Slot.Boots_Short);
		AddLimb("boots_long",		Slot.Boots_Long);
		AddLimb("clutch",			Slot.Clutch);
		AddLimb("dress_long",		Slot.Dress_Long);
		AddLimb("dress_short",		Slot.Dress_Short);
		AddLimb("dress_wideLong",	Slot.Dress_WideLong);
		AddLimb("dress_wideMid",	Slot.Dress_WideMid);
		AddLimb("earring_big",		Slot.Earring);
		AddLimb("jacket",			Slot.Jacket);
		AddLimb("pants",			Slot.Pants);
		AddLimb("necklace_long",	Slot.Necklace);
		AddLimb("scarf",			Slot.Scarf);
		AddLimb("shirt",			Slot.Shirt);
		AddLimb("shorts",			Slot.Shorts);
		AddLimb("skirt_short",		Slot.Skirt_Short);
		AddLimb("skirt_mid",		Slot.Skirt_Mid);
		AddLimb("skirt_long",		Slot.Skirt_Long);
		AddLimb("skirt_wideMid",	Slot.Skirt_WideMid);
		AddLimb("skirt_wideLong",	Slot.Skirt_WideLong);
		AddLimb("socks",			Slot.Socks);
		AddLimb("sunglasses",		Slot.Glasses);
		AddLimb("hair_long",		Slot.LongHair);
		AddLimb("hair_short",		Slot.ShortHair);
		AddLimb("bracelet",			Slot.Bracelet);
		AddLimb("tights",			Slot.Tights);
		AddLimb("eyes",				Slot.Eyes);
		AddLimb("mouth",			Slot.Mouth);
	}
	
	/// <summary>
	/// Get list of renderers for the specified limb.
	/// </summary>
	
	public List<Renderer> GetRenderers (Slot slot)
	{
		foreach (Limb limb in mLimbs)
			if (limb.slot == slot) return limb.renderers;
		return null;
	}

	/// <summary>
	/// Show the specified limb, using the specified texture.
	/// </summary>

	protected void Show (Slot slot, Texture2D tex)
	{
		ShowEntry ent	= new ShowEntry();
		ent.slot		= slot;
		ent.tex			= tex;
		ent.useShader	= false;
		ent.c0			= Color.white;
		mShow.Add(ent);
	}

	/// <summary>
	/// Show the specified limb, using the specified texture.
	/// </summary>

	protected void Show (Slot slot, Texture2D tex, Color c0, Color c1, Color c2)
	{
		ShowEntry ent	= new ShowEntry();
		ent.slot		= slot;
		ent.tex			= tex;
		ent.useShader	= true;
		ent.c0			= c0;
		ent.c1			= c1;
		ent.c2			= c2;
		mShow.Add(ent);
	}
	
	/// <summary>
	/// Hide the specified limb.
	/// </summary>

	protected void Hide (Slot slot)
	{
		ShowEntry ent = new ShowEntry();
		ent.slot = slot;
		ent.tex = null;
		mShow.Add(ent);
	}

	/// <summary>
	/// Hide all limbs that conflict with the specified one.
	/// </summary>

	void HideConflicts (Limb limb)
	{
		foreach (Limb lb in mLimbs)
		{
			if (lb != limb && 0 != (lb.mask & limb.mask))
			{
				Hide(lb.renderers);
			}
		}
	}

	/// <summary>
	/// Deactivate the specified renderer, using a merging system if possible.
	/// </summary>

	void Hide (List<Renderer> rens)
	{
		MergeSkinnedMesh merger = gameObject.GetComponent<MergeSkinnedMesh>();

		if (merger != null)
		{
			foreach (Renderer ren in rens)
			{
				if (ren != null)
				{
					merger.Deactivate(ren);
					// Each renderer's material instance is destroyed on hide and a fresh one is
					// made when it is shown again.
					Destroy(ren.material);
					ren.material = null;
				}
			}
		}
		else
		{
			foreach (Renderer ren in rens)
			{
				if (ren != null)
				{
					ren.enabled = false;
					Destroy(ren.material);
					ren.material = null;
				}
			}
		}
	}

	/// <summary>
	/// Sort out all requests.
	/// </summary>

	public void Update ()
	{
		// Nothing is set up or applied while resources load; queued requests wait.
		if (LoadingResourceTracker.isLoading)
			return;

		// Built once, on the first Update after loading, from all child renderers including
		// inactive ones.
		if (mLimbs.Count == 0)
		{
			InitBodyparts();

			Renderer[] ren = GetComponentsInChildren<Renderer>(true);

			foreach (Renderer r in ren)
			{
				if (!(r is SkinnedMeshRenderer) && r.name.StartsWith("MESH_"))
				{
					Debug.LogWarning(r.name + " doesn't have a skinned renderer!");
					r.enabled = false;
				}
				else
				{
					// Renderers without a texture are turned off even when they match no limb.
					if (r.material == null || r.material.mainTexture == null)
					{
						r.enabled = false;
					}

					foreach (Limb limb in mLimbs)
					{
						if (r.name.StartsWith(limb.prefix, System.StringComparison.OrdinalIgnoreCase))
						{
							limb.renderers.Add(r);
							r.enabled = false;
							break;
						}
					}
				}
			}
		}

		// Show / hide requests
		if (mShow.Count > 0)
		{
			Shader mask = Shader.Find("Unlit/Mask");
			Shader limb = Shader.Find("Unlit/Transparent Tint");
			MergeSkinnedMesh merger = gameObject.GetComponent<MergeSkinnedMesh>();

			if (merger != null)
			{
				// A disabled or inactive merger is ignored and renderers are enabled directly
				// instead.
				if (!merger.enabled || !merger.gameObject.active)
				{
					merger = null;
				}
			}

			foreach (ShowEntry ent in mShow)
			{
				foreach (Limb lb in mLimbs)
				{
					if (lb.slot == ent.slot)
					{
						if (ent.tex == null)
						{
							Hide(lb.renderers);
						}
						else
						{
							// Conflicts are hidden before this limb is shown, so when one batch
							// holds two conflicting entries the later one wins.
							HideConflicts(lb);
							
							foreach (Renderer ren in lb.renderers)
							{
								if (ren != null)
								{
									Material mat = ren.material;

									if (mat == null)
									{
										mat = new Material(ent.useShader ? mask : limb);
										ren.material = mat;
									}
									// Tinted entries use the mask shader with three colours; plain
									// entries use the transparent tint with white.
									mat.shader = ent.useShader ? mask : limb;
									mat.mainTexture = ent.tex;
									mat.color = ent.c0;

									if (ent.useShader)
									{
										mat.SetColor("_Color1", ent.c1);
										mat.SetColor("_Color2", ent.c2);
									}

									if (merger != null)
									{
										merger.Activate(ren);
									}
									else ren.enabled = true;
								}
								else if (UnityEngine.Application.isEditor)
								{
									Debug.LogError(Tools.GetHierarchy(gameObject) + " is missing renderers on " + lb.name);
								}
							}
						}
						break;
					}
				}
			}
			// All entries are consumed in one pass; an entry for a slot with no limb is dropped.
			mShow.Clear();
		}
	}
}
