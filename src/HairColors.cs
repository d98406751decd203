using UnityEngine;

/// <summary>
/// Holds the hair color data. The first active instance is made available through HairColors.instance.
/// </summary>

[AddComponentMenu("Game/Hair Colors")]
public class HairColors : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string name;
		public Color main;
		public Color highlight;
		public Color shadow;
	}

	/// <summary>
	/// Full list of hair colors used in the game
	/// </summary>

	public Entry[] list;
	static HairColors mInstance = null;

	public static HairColors instance { get { return mInstance; } }
	
	void Awake ()
	{
		// The first instance to wake wins, and later ones never replace it.
		if (mInstance == null) mInstance = this;
	}

	void OnDestroy()
	{
		// Only the owner clears it, so destroying a duplicate keeps the instance.
		if (mInstance == this) mInstance = null;
	}
}
