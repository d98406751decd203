using UnityEngine;

/// <summary>
/// This class handles the selection of lip colors from the database.
/// </summary>

[AddComponentMenu("Game/Lip Colors")]
public class LipColors : MonoBehaviour
{
	/// <summary>
	/// Main, highlight and shadow match the three tint colours the mask shader takes.
	/// </summary>
	[System.Serializable]
	public class Entry
	{
		public string name;
		public Color main, highlight, shadow;
	}

	private static LipColors mInstance = null;
	public static LipColors instance { get { return mInstance; } }

	void Awake ()
	{
		// The first instance to wake stays as the shared one; later ones are not registered.
		if (mInstance == null) mInstance = this;
	}

	void OnDestroy ()
	{
		if (mInstance == this) mInstance = null;
	}

	public Entry[] list;
}
