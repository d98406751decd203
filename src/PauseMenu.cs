/*
 * Holds the global paused flag, which drives Time.timeScale, and reacts when the application
 * resumes. On resume it closes the shop once the tutorial has reached shopping. If nothing is
 * loading, no blocking tutorial is active and the HUD is on the street or in the store, it closes
 * the NPC popup, resets the store click queue and shows the purse menu. It then calls the banner
 * plugin and the native tracker check on every resume. The component registers itself as mInstance
 * on its first Update.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class PauseMenu : MonoBehaviour
{
    public string clickSoundString;
    public static bool isProcessingIAP = false;
    /// <summary>
    /// Public backing field; writing it directly skips the timeScale change made by the paused
    /// setter.
    /// </summary>
    public static bool mPaused = false;

    #region Static
    /// <summary>
    /// Bound to the native androidcore library through P/Invoke.
    /// </summary>
    [DllImport("androidcore")]
    private static extern void UnityOS_CheckPNTrackers();
    #endregion

    public static bool paused
    {
        get
        {
            return mPaused;
        }
        set
        {
            // Only a change of value touches Time.timeScale: true sets 0, freezing time-scaled
            // updates, and false restores 1; setting the same value twice does nothing.
            if (mPaused != value)
            {
                mPaused = value;
                if (mPaused)
                {
                    Time.timeScale = 0.0f;
                }
                else
                {
                    Time.timeScale = 1.0f;
                }
            }
        }
    }

    void Update()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it resumes; all work
    /// here runs only on resume.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            // The shop is closed on every resume past the shopping stage, whatever the checks
            // below decide.
            if (ShopGUIController.Instance && PlayerStats.Instance.tutorialStage >= PlayerStats.TutorialStage.Shopping)
            {
                ShopGUIController.Instance.Close();
            }
            // The purse is considered only when nothing is loading and the tutorial is past
            // ChatMouse.
            if (LoadingScreen.Instance.GetLoadingStage() == 0 && PlayerStats.Instance.tutorialStage > PlayerStats.TutorialStage.ChatMouse) //we are not loading and tutorial has progressed
            {
                // Each check below lets through any active tutorial except one, and lets that one
                // through too once the quest id beside it is in questsCompleted.
                if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.Gambling || PlayerQuests.Instance.questsCompleted.Contains(70)) //not gambling tutorial
                {
                    if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.MergingItems || PlayerQuests.Instance.questsCompleted.Contains(72)) //not merging tutorial
                    {
                        if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeek || PlayerQuests.Instance.questsCompleted.Contains(73)) //not fashion week tutorial
                        {
                            if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FashionWeekRunaway || PlayerQuests.Instance.questsCompleted.Contains(74)) //not run away tutorial
                            {
                                if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.SocialNPC || PlayerQuests.Instance.questsCompleted.Contains(75)) //not social NPC tutorial
                                {
			                        if (TutorialManager.Instance.ActiveTutorial != TutorialManager.FeatureTutorialType.FriendsLeaderboard || PlayerQuests.Instance.questsCompleted.Contains(76)) //not friends leaderboard tutorial
			                        {
                                        // A job tutorial hint, a HUD mode other than Street or
                                        // Store, or an open judge screen also keeps the purse
                                        // hidden.
                                        if (!JobListingsController.Instance.isJobTutorialHint())
                                        {
                                            if (HUDController.Instance.GetMode() == HUDController.Mode.Street || HUDController.Instance.GetMode() == HUDController.Mode.Store)
                                            {
                                                if (!HUDController.Instance.isInJudgeScreen())//if judge screen select isn't active
                                                {
                                                    if (NPCPopUp.Instance.IsActive())
                                                    {
                                                        NPCPopUp.Instance.Close();
                                                    }
                                                    
                                                    if (Store.Instance != null)
                                                        Store.Instance.ResetClickQueue();

                                                    if (PurseMenuController.Instance)
                                                    {
                                                        bool showPurse = true;
                                                        // An active language menu suppresses the purse.
                                                        if (UISetLanguage.Instance != null && UISetLanguage.Instance.IsActive())//if set language menu is active
                                                        {
                                                            showPurse = false;
                                                        }
                                                        if (showPurse)
                                                        {
                                                            PurseMenuController.Instance.Show();
                                                        }
                                                    }
                                                }
                                            }
                                        }
			                        }
                                }
                            }
                        }
                    }
                }
            }
			// These two calls run on every resume, outside all the checks above.
			Plugin_addServer.showLanvoNoWelcomeBanner();
			UnityOS_CheckPNTrackers();
        }
    }

    /// <summary>
    /// Unpauses through the setter, so timeScale returns to 1, then plays the click sound if the
    /// audio listener exists.
    /// </summary>
    void OnClickOK()
    {
        paused = false;

        if (GlobalAudioListener.instance != null)
            GlobalAudioListener.instance.Play(this.clickSoundString, 1.0f, false);
    }

	#region Singleton
	private static PauseMenu mInstance;
	#endregion
}
