/*
 * Colors a widget, SpriteText or RageSpline on the same object with colors from a blog theme,
 * taken either from the blog now viewed or from a fixed theme ID. Until both BlogResources and
 * BlogUIController exist, Update keeps calling OnEnable. After that, OnEnable caches components
 * and forces a color update, and Update re-applies colors only when they differ from the last
 * applied ones. FindColor gives null when a color should not be applied or cannot be resolved, and
 * null leaves the current color as it is.
 */
using UnityEngine;

[AddComponentMenu("UI/Blog/UIBlogColor")]
public class UIBlogColor : MonoBehaviour
{
	public enum Mode
	{
 		/// <summary>
 		/// Reads the themeID of BlogUIController.Instance.currentBlog.
 		/// </summary>
 		UseCurrentTheme, // Theme of blog currently being viewed
		UseSpecifiedTheme,
	}
	
	[System.Serializable]
	public class BlogColor
	{
		public Mode mode;
		public int specifiedThemeID;
		/// <summary>
		/// Only when set is this rage color resolved; otherwise it stays null and the matching
		/// spline color is left unchanged.
		/// </summary>
		public bool apply;
		public BlogResources.Theme.ThemeColor themeColor = BlogResources.Theme.ThemeColor.Background;
	}
	
	public Mode mode;
	public int specifiedThemeID;
	public BlogResources.Theme.ThemeColor themeColor = BlogResources.Theme.ThemeColor.Background;

	public BlogColor rageFillColor1;
	public BlogColor rageFillColor2;
	public BlogColor rageOutlineColor1;
	public BlogColor rageOutlineColor2;

	UIWidget mWidgetToColor;
	SpriteText mSpriteText;
	RageSpline mRageSpline;
	bool mStarted;
	Color mLastAppliedColor = Color.white;
	/// <summary>
	/// Nullable values, so the null returned for unapplied channels can be recorded and compared on
	/// the next frame.
	/// </summary>
	Color? mLastRageFillColor1 = Color.white;
	Color? mLastRageFillColor2 = Color.white;
	Color? mLastRageOutlineColor1 = Color.white;
	Color? mLastRageOutlineColor2 = Color.white;

	void Update()
	{
		// Keeps retrying OnEnable each frame until the blog singletons exist and mStarted is set.
		if (!mStarted)
		{
			OnEnable();
		}
		else
		{
			UpdateColor(false);
		}
	}
	
	void OnEnable()
	{
		// Assets might not be ready if blog starts inside a battle and Style Battle results go directly to the Blog.
		if (BlogResources.Instance != null && BlogUIController.Instance != null)
		{
			mStarted = true;
			
			if (mWidgetToColor == null)
			{
				mWidgetToColor = GetComponent<UIWidget>();
			}
			
			if (mSpriteText == null)
			{
				mSpriteText = GetComponent<SpriteText>();
			}
			
			if (mRageSpline == null)
			{
				mRageSpline = GetComponent<RageSpline>();
			}
			
			if (mWidgetToColor == null && mSpriteText == null && mRageSpline == null)
			{
				Debug.LogError("NULL mWidgetToColor/mSpriteText/mRageSpline.  Check: " + Tools.GetHierarchy(gameObject));
			}

			UpdateColor(true);
		}
	}

	void UpdateColor(bool forceUpdate)
	{
		// Update normal color
		Color? normalColor = GetColor();
		// The main color always passes apply = true, so it is null only when the theme or blog
		// cannot be resolved.
		if (normalColor != null)
		{
			ApplyColor(normalColor.Value, forceUpdate);
		}

		// Update rage color
		Color? rageFillColor1 = GetColor(this.rageFillColor1);
		Color? rageFillColor2 = GetColor(this.rageFillColor2);
		Color? rageOutlineColor1 = GetColor(this.rageOutlineColor1);
		Color? rageOutlineColor2 = GetColor(this.rageOutlineColor2);
		// Runs only if at least one of the four rage colors resolved.
		if (rageFillColor1 != null || rageFillColor2 != null || rageOutlineColor1 != null || rageOutlineColor2 != null)
		{
			ApplyRageColor(rageFillColor1, rageFillColor2, rageOutlineColor1, rageOutlineColor2, forceUpdate);
		}
	}

	Color? GetColor()
	{
		return FindColor(mode, themeColor, specifiedThemeID, true, gameObject);
	}

	Color? GetColor(BlogColor blogColor)
	{
		if (blogColor != null)
		{
			return FindColor(blogColor.mode, blogColor.themeColor, blogColor.specifiedThemeID, blogColor.apply, gameObject);
		}
		else
			return null;
	}
	
	static Color? FindColor(Mode mode, BlogResources.Theme.ThemeColor themeColor, int specifiedThemeID, bool apply, GameObject gameObject)
	{
		Color? color = null;
		
		// Returns null, with no log, when apply is false or the object is null.
		if (apply && gameObject != null)
		{
			if (BlogResources.Instance != null && BlogUIController.Instance != null)
			{
				if (mode == Mode.UseSpecifiedTheme)
				{
					color = BlogResources.Instance.GetColor(specifiedThemeID, themeColor);
				}
				else
				{
					if (BlogUIController.Instance.currentBlog != null)
					{
						color = BlogResources.Instance.GetColor(BlogUIController.Instance.currentBlog.themeID, themeColor);
					}
					else
						Debug.LogError("NULL BlogUIController.Instance.currentBlog.  Check: " + Tools.GetHierarchy(gameObject));
				}
			}
			else
				Debug.LogError("NULL BlogResources/BlogUIController.  Check: " + Tools.GetHierarchy(gameObject));
		}
		
		return color;
	}

	void ApplyColor(Color color, bool forceUpdate)
	{
		// Checks the last applied color, so Update does not set an unchanged color again each
		// frame; forceUpdate from OnEnable skips this check.
		if (forceUpdate || color != mLastAppliedColor)
		{
			if (mSpriteText)
			{
				mSpriteText.SetColor(color);
			}
			if (mWidgetToColor)
			{
				mWidgetToColor.color = color;
			}
			
			mLastAppliedColor = color;
		}
	}

	void ApplyRageColor(Color? fillColor1, Color? fillColor2, Color? outlineColor1, Color? outlineColor2, bool forceUpdate)
	{
		// Null compared with null counts as equal, so channels that stay unapplied do not cause a
		// refresh.
		if (forceUpdate || mLastRageFillColor1 != fillColor1 || mLastRageFillColor2 != fillColor2 || mLastRageOutlineColor1 != outlineColor1 || mLastRageOutlineColor2 != outlineColor2)
		{
			if (mRageSpline != null)
			{
				if (fillColor1 != null)
				{
					mRageSpline.SetFillColor1(fillColor1.Value);
				}
				if (fillColor2 != null)
				{
					mRageSpline.SetFillColor2(fillColor2.Value);
				}
				if (outlineColor1 != null)
				{
					mRageSpline.SetOutlineColor1(outlineColor1.Value);
				}
				if (outlineColor2 != null)
				{
					mRageSpline.SetOutlineColor2(outlineColor2.Value);
				}
				// Rebuilds the mesh once after all four channels are set.
				mRageSpline.RefreshMesh();
			}
			
			// The cache is updated even without a RageSpline.
			mLastRageFillColor1 = fillColor1;
			mLastRageFillColor2 = fillColor2;
			mLastRageOutlineColor1 = outlineColor1;
			mLastRageOutlineColor2 = outlineColor2;
		}
	}
}
