using UnityEngine;

[AddComponentMenu("UI/Load Previous Scene")]
public class UILoadPreviousScene : MonoBehaviour
{
    // Due to special in-wardrobe behaviours, we need to know if this button
    // exists in the wardrobe scene
    public bool inWardrobe;

    /// <summary>
    /// Disabled components still receive clicks, so this check is what makes disabling the button
    /// work.
    /// </summary>
    void OnClick()
    {
        if (enabled)
        {
            // At the AddBattleEvent stage the button stays inert until item 6003 is equipped.
            if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent &&
                !PlayerClothes.Instance.clothing.IsEquipped(6003))
                return;

            if (TutorialManager.Instance != null && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.FashionWeekRunaway)
            {
                int itemId = Profile.Instance.GetInt("FashionWeekTutorialItem");
                // Id 0 means no tutorial item was recorded, so leaving is allowed; otherwise the
                // click is ignored until that item is worn.
                if (PlayerClothes.Instance.clothing.IsEquipped(itemId) || itemId == 0)
                {
                    LoadingScreen.Load(LoadingScreen.previousLevel,
                        new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
                    EventListingsController.Instance.Show();
                }

                // This tutorial always stops here, skipping the ads, event and wardrobe handling
                // below.
                return;
            }

            if (SocialPlugin.adsStarted)
            {
                SocialPlugin.SNS_StopAds();
            }

            string previousLevel = LoadingScreen.previousLevel;
            if (inWardrobe && (string.Equals(previousLevel, "Fitting Room") || string.Equals(previousLevel, "CharacterCustomize")))
            {
                // Any active event is ended before the wardrobe is left for LatinQuarter.
                if (EventsManager.Instance && EventsManager.Instance.mActiveEvent != null)
                {
                    EventsManager.Instance.EndEvent(false);
                }

                // If we've never left the Fitting Room or Character Customizer, load Latin Quarter
                LoadingScreen.Load("LatinQuarter");
            }
            else
            {
                LoadingScreen.LoadPrevious();
            }

            if (PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.AddBattleEvent)
            {
                // This seems to happen if you go in to the closet clear all the way to level 3.  Still don't know how or why
                if (!TutorialClosetController.Instance)
                {
                    GameObject tutorialClosetController = GameObject.Find("ClosetViewController");
                    if (tutorialClosetController != null)
                    {
                        TutorialClosetController tutorialController = tutorialClosetController.GetComponent<TutorialClosetController>();
                        if (tutorialController != null)
                        {
                            tutorialController.Start();
                        }
                    }
                }

                TutorialClosetController.Instance.closetEntered();
            }

            // This is for when you leave the closet
            if (MenuController.ShowLastMenu())
            {
                MenuController.lastMenu.Show();
            }

            // Only the wardrobe button reports appearance changes to quests.
            if (inWardrobe && PlayerQuests.Instance && PlayerClothes.Instance && PlayerClothes.Instance.HasAppearanceChanged())
            {
                PlayerQuests.Instance.UpdateAppearanceChanged();
            }

            SparkleManager.Instance.RemoveSparkleFromObject(gameObject);
        }
    }
}
