/*
 * Polls every frame until the current blog has a clothing description, applies it to the Clothing
 * component found by GetClothing, then destroys itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Clothing/Wear Blog Clothes")]
public class WearBlogClothes : WearClothes
{
	bool mStarted = false;

	void Start()
	{
	}

	void CopyClothing()
	{
		Blog blog = BlogUIController.FindCurrentBlog();
		if(blog != null)
		{
			Clothing.ClothingDescription desc = blog.clothingDescription;
			if(desc != null)
			{
				Clothing cloth = GetClothing();
				if(cloth != null)
				{	
					cloth.ApplyDescription(desc);
					DestroyImmediate(this);
					mStarted = true;
				}
			}
		}
	}

	void Update()
	{
		if(!mStarted)
		{
			CopyClothing();
		}
	}
}
