/*
 * Exposes the first AllClothes instance that starts; Instance stays null until then.
 */
using UnityEngine;

public class AllClothes : MonoBehaviour
{
	static AllClothes mInstance = null; 
	public static AllClothes Instance { 
		get { 
			return mInstance;
		} 
	}
	
	void Start ()
	{
		// Later instances leave the stored one unchanged.
		if (mInstance == null) mInstance = this;
	}
}
