/*
 * Holds a texture and its path; Load tries Resources first, then, only while playing, the DLC
 * lookup by extensionless file name, flagging that for TextureManager's delayed destroy.
 */
using UnityEngine;
using System.IO;

public class TextureResource {

	string mPath;
	Texture2D mTex;
	public bool WasLoadedFromAssetBundle;
	
	public TextureResource () { }
	
	public TextureResource (Texture2D tex)
	{
		if (tex != null) mPath = tex.name;
		mTex = tex;
	}

	public string path { get { return mPath; } set { mPath = value; } }
	/// <summary>
	/// Setting a non-null texture also replaces path with that texture's name.
	/// </summary>
	public Texture2D texture { get { return mTex; } set { mTex = value; if (value != null) mPath = value.name; } }
	

	public void Load (string path)
	{
		mPath = path;
		mTex = Resources.Load(path) as Texture2D;
		if (mTex == null && Application.isPlaying)
		{
			mTex = DLCDownloader.GetFromDLCTexure(Path.GetFileNameWithoutExtension(path),false);
			WasLoadedFromAssetBundle = true;
		}
	}
}
