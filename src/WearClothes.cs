using UnityEngine;

[AddComponentMenu("Scripts/Clothing/Wear Clothes")]
public class WearClothes : MonoBehaviour
{
		#region properties
	// The default eye color used by most NPCs
	public static Color defaultEyeColor = new Color(0f, 166f/255f, 147f/255f, 1f);

	// The eye color of the character
	public Color eyeColor = defaultEyeColor;
	// These are zero-base indices into the colors specified inside of the Clothing
	public int skinToneID;	
	public int hairColorID;	
	public int lipColorID;	

	// The 'id' field for ClothingDatabase values.
	// This is a simple array list.  Often times, multiple IDs come from the same ID-range
	// so this structure is a simple, albeit not the most efficient, way to handle the common case.
	public int[] clothesIDs;
	#endregion
	
	#region privates	
	bool mEmulateStart = false;
	Clothing mCloth;
	#endregion

	// Given this character heirarchy, find an appropriate Clothing component to use
	protected Clothing GetClothing()
	{	
		// search for Clothing component.  
		Clothing cloth = GetComponentInChildren<Clothing>();
		if(cloth == null)
		{
			// if we can't find it in the immediate child, then search the parents
			for(Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
			{
				cloth = parent.GetComponent<Clothing>();
				if(cloth != null)	// if we find it, stop searching
				{
					break;
				}
			}
		}

		if(cloth == null)	// if we still haven't found it, create it in our game object space
		{
			cloth = gameObject.AddComponent<Clothing>();
		}

		return cloth;
	}

	// Emulate start on the next update
	// WARNING: Start() will get called by Unity first since this script is being instantiated
	protected void Start()
	{
		// Equip is deferred to the first Update so that fields set by a spawning script after
		// instantiation are applied.
		mEmulateStart = true;
	}

	// Emulate start
	void Update()
	{
		if(mEmulateStart)
		{
			Equip();
			mEmulateStart = false;
		}
	}

	/// <summary>
	/// Equip the character with the given clothes and color settings
	/// </summary>
	public void Equip()
	{
		// lookup clothes component if we haven't found it yet
		if(mCloth == null)
			mCloth = GetClothing();

		// if we have it, equip the character
		if(mCloth != null)
		{
			mCloth.skinToneID = skinToneID;
			mCloth.hairColorID = hairColorID;
			mCloth.lipColorID = lipColorID;
			mCloth.eyeColor = eyeColor;

			/* Populate with static items */
			ClothingCollection collection = this.GetComponent<ClothingCollection>();

			/* prefabs */
			if (collection != null)
			{
				foreach (Item item in collection.items)
				{
					Database.Instance.AddItem(item);
					mCloth.Equip(item);
				}
			}


			/* dynamic ids */
			if (clothesIDs != null)
			{
				foreach(int id in clothesIDs)
				{
					// Negative IDs are skipped; ChooseRandom uses -1 for an empty choice.
					if (id >= 0)
					{
						mCloth.Equip(id);
					}
				}
			}
		}
	}
}
