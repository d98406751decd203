/*
 * Keeps a dummy character that can be dressed and shown in a GUI slot. Update registers the first
 * instance with setSingleton as Instance and prepares the dummy's Clothing once, after which Ready
 * returns true. NPCMover stores whether the dummy should be on screen, and its Update retries
 * MoveToScreen or MoveFromScreen on every call until the actual state matches. Showing the dummy
 * has to wait for Ready and for resource loading to finish.
 */
using UnityEngine;
using System.Collections.Generic;

public class DummyNPC : MonoBehaviour
{
	public GameObject npcPrefab = null;
	public GameObject dummyNPC = null;
	public bool setSingleton = true;

	/// <summary>
	/// Set only once, in Update. Until then NPCMover cannot show the dummy.
	/// </summary>
	private bool mDummyNPCSetup = false;
	private static DummyNPC mInstance = null;

	static public DummyNPC Instance 
	{
		get { return mInstance; }
	}
	public bool Ready()
	{
		return mDummyNPCSetup;
	}
	public class NPCMover
	{
		public NPCMover( DummyNPC dummyNPC )
		{
			mDummyNPC = dummyNPC;
		}
		public void Update()
		{
			if( mWantNPCMovedToScreen != mNPCMovedToScreen )
			{
				if( mWantNPCMovedToScreen )
				{
					MoveToScreen( mPosition, mClothingDescription,false );
				}
				else
				{
					MoveFromScreen();
				}
			}
		}

		public void MoveToScreen( Transform position, Clothing.ClothingDescription clothingDescription )
		{
			MoveToScreen( position, clothingDescription, true );
		}
		/// <summary>
		/// The public overload passes true, so a new description is applied. Retries from Update
		/// pass false, so clothes that are already on are not applied again.
		/// </summary>
		private void MoveToScreen( Transform position, Clothing.ClothingDescription clothingDescription , bool resetClothingApplied )
		{
			mPosition = position;
			mClothingDescription = clothingDescription;

			if( resetClothingApplied )
			{
				mClothingApplied = false;
			}

			mWantNPCMovedToScreen = true;
			if( !mNPCMovedToScreen )
			{
				if( mDummyNPC != null && mDummyNPC.Ready() && position != null && clothingDescription != null )
				{
					GameObject dummy = mDummyNPC.dummyNPC;
					if( dummy )
					{
						if( !mClothingApplied )
						{
							Clothing clothes = dummy.GetComponentInChildren<Clothing>();
							if( clothes != null )
							{
								clothes.Unequip();
								clothes.ApplyDescription( clothingDescription );
								mClothingApplied = true;
							}
						}
						// Clothing is applied even while loading, but CharacterToGUI is added, and
						// the moved flag set, only once loading has finished.
						if( !LoadingResourceTracker.isLoading )
						{
							CharacterToGUI ctg = dummy.AddComponent<CharacterToGUI>();
							if( ctg )
							{
								ctg.SendToGUI( position );
								mNPCMovedToScreen = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the wish first, so Update stops retrying a show. If no CharacterToGUI is found,
		/// mNPCMovedToScreen stays true and Update calls this again.
		/// </summary>
		public void MoveFromScreen()
		{
			mWantNPCMovedToScreen = false;
			if( mDummyNPC )
			{
				GameObject dummy = mDummyNPC.dummyNPC;
				if( dummy )
				{
					CharacterToGUI ctg = dummy.GetComponent<CharacterToGUI>();
					if( ctg )
					{
						Object.DestroyImmediate( ctg );
						mNPCMovedToScreen = false;
					}
				}
			}
		}
		private DummyNPC		mDummyNPC;
		private bool			mNPCMovedToScreen = false;
		private bool			mWantNPCMovedToScreen = false;
		private bool			mClothingApplied = false;
		private Transform		mPosition;
		private Clothing.ClothingDescription	mClothingDescription;
	}

	void Update()
	{
		if( mInstance == null && setSingleton )
		{
			mInstance = this;
		}

		if( !mDummyNPCSetup && dummyNPC )
		{
			Clothing clothes = dummyNPC.GetComponentInChildren<Clothing>();
			if( clothes != null )
			{
				clothes.allowMerging = false;
				clothes.underwear.Add(18000);
				clothes.underwear.Add(2000);
				mDummyNPCSetup = true;
			}
		}
	}

	public void DressDummy( List< int > clothes, int skinTone, int hairColor, int lipColor, Color eyeColor)
	{
		if( dummyNPC != null )
		{
			Clothing dummyClothes = dummyNPC.GetComponentInChildren<Clothing>();
			
			if( clothes != null && dummyClothes != null )
			{
				List<int> equippedItems = new List<int>();
				// Equipped IDs are collected into a separate list first, so unequipping does not
				// change the list being looped over.
				dummyClothes.GetEquippedItems( equippedItems );
				foreach(int item in equippedItems)
				{
					dummyClothes.Unequip(item);
				}
				
				for( int i = 0; i < clothes.Count; ++i )
				{
					dummyClothes.Equip(clothes[i]);
				}
				
				dummyClothes.skinToneID = skinTone;
				dummyClothes.hairColorID = hairColor;
				dummyClothes.lipColorID = lipColor;
				dummyClothes.eyeColor = eyeColor;
			}
		}
	}

	public void DressDummy( List< int > clothes )
	{
		// Uses 1 for skin tone, hair and lip colour, and the default eye colour.
		DressDummy( clothes, 1, 1, 1, WearClothes.defaultEyeColor );
	}

	public void DressDummy( Clothing.ClothingDescription clothingDescription )
	{
		if( clothingDescription != null )
		{
			// This overload dresses the Clothing under this component's own GameObject, not
			// dummyNPC.
			Clothing clothes = gameObject.GetComponentInChildren<Clothing>();
			if( clothes != null )
			{
				clothes.Unequip();
				clothes.ApplyDescription( clothingDescription );
			}
		}
	}
}
