/*
 * Keeps the local player's blog as a lazily created singleton that loads itself from the profile's
 * "PlayerBlog" string in Awake and writes itself back whenever the profile is about to save.
 * Username and clothing come live from PlayerStats and PlayerClothes, and GetUploadString takes a
 * snapshot of both before serializing.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Text;

[AddComponentMenu("Scripts/UI/Blog/PlayerBlog")]
public class PlayerBlog : Blog
{
	private static PlayerBlog sInstance = null;
		
	public static PlayerBlog Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject holderObj = new GameObject("_PlayerBlog");
				// AddComponent runs Awake at once, so the saved blog is already loaded when
				// Instance returns.
				sInstance = holderObj.AddComponent<PlayerBlog>();
			}
			return sInstance;
		}
	}

	public override string username
	{
		get
		{
			if (PlayerStats.Instance)
			{
				return PlayerStats.Instance.name;
			}
			else
			{
				Debug.LogError("NULL PlayerStats.Instance.  GameObject: " + Tools.GetHierarchy(gameObject));
				return string.Empty;
			}
		}
		set
		{
			//do nothing
		}
	}
	
	public override Clothing.ClothingDescription clothingDescription
	{
		get
		{
			if (PlayerClothes.Instance != null && PlayerClothes.Instance.clothing != null)
			{
				return PlayerClothes.Instance.clothing.GetDescription();
			}
			return null;
		}
	}

	public bool GetUploadString(ref string uploadString)
	{
		mClothingDescription = clothingDescription;
		mUsername = username;

		// Each failed check returns false and leaves uploadString untouched.
		if (mClothingDescription == null || string.IsNullOrEmpty(mUsername))
		{
			return false;
		}
		if (PlayerClothes.Instance == null)
		{
			return false;
		}
		if (!PlayerClothes.Instance.isValidForSaving)
		{
			return false;
		}

		SerializeToString(ref uploadString);
		return true;
	}

	private void Awake()
	{
		Profile.onAboutToSave += Save;

		string saveString = Profile.Instance.GetString("PlayerBlog");
		SerializeFromString(ref saveString);


	}

	private void Save(Profile pro)
	{

		// Nothing is saved during the Battle tutorial stage, so the profile keeps its earlier blog
		// string.
		if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Battle)
		{
			return;
		}
		
		string saveString = string.Empty;
		SerializeToString (ref saveString);
		
		pro.Set("PlayerBlog", saveString);
	}
	
	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
			Profile.onAboutToSave -= Save;
		}
	}
}
