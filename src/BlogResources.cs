/*
 * Holds one colour set for each blog theme in a scene-wide instance. It answers colour lookups by
 * theme index and colour role, and falls back to white when a lookup cannot be served.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Blog/BlogResources")]
public class BlogResources : MonoBehaviour 
{
    private static BlogResources sInstance = null;

    // Static singleton property
    public static BlogResources Instance
    {      
        // Finds the instance with FindObjectOfType on first use and caches it. Returns null if
        // none is in the scene, and searches again on each access until one is found.
        get
        { 
			if (sInstance == null )
			{ 
				sInstance = FindObjectOfType( typeof( BlogResources ) ) as BlogResources;  
			}   
			return sInstance; 
       }
    }

    private const int numThemes = 3;
    /// <summary>
    /// Has a default length of 3; the inspector can change the array length, and GetColor checks
    /// indices against the actual length.
    /// </summary>
    public Theme[] themes = new Theme[numThemes];

    [System.Serializable]
    public class Theme
    {
        public enum ThemeColor
        {
            EntryBackground,
            EntryTitleBackground,
            EntryTitleText,
            Background,
            BackgroundFrame,
            ButtonNormal,
            ButtonPressed,
            ButtonFrame,
        };

        public Color entryBackground;
        public Color entryTitleBackground;
        public Color entryTitleText;
        public Color background;
        public Color backgroundFrame;
        public Color buttonNormal;
        public Color buttonPressed;
        public Color buttonFrame;

        /// <summary>
        /// ButtonFrame shares the default branch, so an out-of-range enum value also returns
        /// buttonFrame.
        /// </summary>
        public Color GetColor(ThemeColor themeColor)
        {
            switch (themeColor)
            {
                case ThemeColor.EntryBackground:
                    return entryBackground;
                case ThemeColor.EntryTitleBackground:
                    return entryTitleBackground;
                case ThemeColor.EntryTitleText:
                    return entryTitleText;
                case ThemeColor.Background:
                    return background;
                case ThemeColor.BackgroundFrame:
                    return backgroundFrame;
                case ThemeColor.ButtonNormal:
                    return buttonNormal;
                case ThemeColor.ButtonPressed:
                    return buttonPressed;
                case ThemeColor.ButtonFrame:
                default:
                    return buttonFrame;
            }
        }
    }

    /// <summary>
    /// Returns white and logs when themes is null or themeID is outside 0 to Length-1. Example:
    /// with three themes, ID 3 logs and gives white.
    /// </summary>
    public Color GetColor(int themeID, Theme.ThemeColor themeColor)
    {
        Color color = Color.white;
        if (themes != null)
        {
            if (themeID >= 0 && themeID < themes.Length)
            {
                color = themes[themeID].GetColor(themeColor);
            }
            else
            {
                Debug.LogError("Invalid theme ID: " + themeID + ".  Check: " + Tools.GetHierarchy(gameObject));
            }
        }
        else
        {
            Debug.LogError("NULL themes.  Check: " + Tools.GetHierarchy(gameObject));
        }

        return color;
    }
}
