/*
 * Creates and loads a TextureResource per path; release ignores null and destroys, two seconds
 * later, only textures flagged WasLoadedFromAssetBundle.
 */
using UnityEngine;

public class TextureManager {

	public static TextureResource LoadItemTexture (string path){
		
		TextureResource tr = new TextureResource();
		tr.Load(path);
	
		return tr;
	}
	
	public static void ReleaseItemTexture (TextureResource res){
		if(res!=null){
			if(res.WasLoadedFromAssetBundle){
			  	GameObject.Destroy(res.texture, 2);	
			}
		}
	}
	
}
