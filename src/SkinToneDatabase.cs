/*
 * Holds named skin tone colours set in the inspector and exposes the first instance to awake as
 * Instance, clearing it only when that same instance is destroyed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Clothing/SkinToneDatabase")]
public class SkinToneDatabase : MonoBehaviour
{
	[System.Serializable]
	public class SkinTone
	{
		public string name = string.Empty;
		public Color colour;
	}
	
	public SkinToneDatabase.SkinTone[] skinTones = new SkinTone[] { };

	static SkinToneDatabase mInstance = null;
	public static SkinToneDatabase Instance
	{
		get { return mInstance; }
	}
	
	void Awake()
	{
		if(mInstance == null)
		{
			mInstance = this;
		}
	}
	
	void OnDestroy()
	{
		if(mInstance == this)
		{
			mInstance = null;
		}
	}
}
