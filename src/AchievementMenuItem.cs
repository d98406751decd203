/*
 * Fills one achievement row from an Achievement: it sets the title, puts the next requirement into
 * the description text, toggles five ribbon and outline sprite groups, and sets a child progress
 * bar. SetData works on each call without keeping state, apart from the progress bar cached in
 * Awake, so a row can be refilled with any achievement.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/AchievementItem")]
public class AchievementMenuItem : MonoBehaviour
{
	public SpriteText achievementTitle;
	public SpriteText achievementDescription;
	public GameObject ribbon1;
	public GameObject ribbon2;
	public GameObject ribbon3;
	public GameObject ribbon4;
	public GameObject ribbon5;
	public GameObject ribbon1Outline;
	public GameObject ribbon2Outline;
	public GameObject ribbon3Outline;
	public GameObject ribbon4Outline;
	public GameObject ribbon5Outline;
    /// <summary>
    /// Found once in Awake among the children; if none exists, SetData skips the progress update.
    /// </summary>
    UISpriteProgressBar mProgressBar;

	
	void Awake()
	{
        mProgressBar = GetComponentInChildren<UISpriteProgressBar>();
	}
	
	
	public void SetData(Achievement achievement)
	{
		if (achievementTitle != null)
		{
			achievementTitle.Text = achievement.shortName;
		}

		if (achievementDescription != null)
		{
			// The description is used as a format string, so its {0} receives this localized
			// number.
			string theTotalToAchieveThisAchievement = LocalizationText.GetFormattedNumber(achievement.NextRequirement(), false, false);

			achievementDescription.Text = string.Format(achievement.description, theTotalToAchieveThisAchievement);
		}
			
		// Ribbon n shows filled when earnedRibbons >= n and outlined when totalRibbons >= n; for
		// example, earned 2 of total 4 fills ribbons 1 and 2, outlines 1 to 4, and leaves slot 5
		// blank.
		ShowRibbons(ribbon1, ribbon1Outline, achievement.earnedRibbons >= 1, achievement.totalRibbons >= 1);
		ShowRibbons(ribbon2, ribbon2Outline, achievement.earnedRibbons >= 2, achievement.totalRibbons >= 2);
		ShowRibbons(ribbon3, ribbon3Outline, achievement.earnedRibbons >= 3, achievement.totalRibbons >= 3);
		ShowRibbons(ribbon4, ribbon4Outline, achievement.earnedRibbons >= 4, achievement.totalRibbons >= 4);
		ShowRibbons(ribbon5, ribbon5Outline, achievement.earnedRibbons >= 5, achievement.totalRibbons >= 5);
			
		if (mProgressBar)
		{
            mProgressBar.SetValue(achievement.percentToNextRibbon);
		}
	}


    void ShowRibbons(GameObject ribbon, GameObject ribbonOutline, bool showRibbon, bool showRibbonOutline)
	{
        DisplaySprite(ribbon, showRibbon);
        DisplaySprite(ribbonOutline, showRibbonOutline);
	}
	
	
	void DisplaySprite(GameObject go, bool show)
	{
		if (go != null)
		{			
			// The true argument also includes sprites under inactive children; only the sprite's
			// enabled flag changes, not the GameObject's active state.
			UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
						
			if (sprites != null)
			{
				foreach(UISprite sprite in sprites)
				{
					sprite.enabled = show;
				}
			}
		}
	}
}
