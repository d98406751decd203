/*
 * Lazily created singleton Blog on its own GameObject; destroying it clears the static, so the
 * next Instance access builds a new one.
 */
using UnityEngine;

public class ExternalBlog : Blog
{
	private static ExternalBlog sInstance = null;
	
	public static ExternalBlog Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject holderObj = new GameObject("_ExternalBlog");
				sInstance = holderObj.AddComponent<ExternalBlog>();
			}
			return sInstance;
		}
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}
}
