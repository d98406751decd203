/*
 * Once HUDController and TutorialController both exist, applies the inspector-set tutorial mode
 * and puts the HUD in Tutorial mode. At the Shopping stage it publishes shopQuest through the
 * static shopQuestId, which TutorialStoreController reads.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutorial/Loading")]
public class TutorialLoadingController : MonoBehaviour
{
	public TutorialController.Mode	mode;
	
	public int shopQuest;
	public static int shopQuestId;
	
	private bool mHudInitialized = false;
    private bool mQuestSet = false;
	

    public enum TutorialStatus
    {
        Started,
        Completed
    }

	// Update is called once per frame
	void Update ()
	{
        // once the shopping stage is reached, get the shop quest id
        if (!mQuestSet && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping)
        {
            shopQuestId = shopQuest;
            mQuestSet = true;
        }

		// Polled every frame because either singleton may not exist yet; the flag makes it run
		// once.
		if (!mHudInitialized && HUDController.Instance && TutorialController.Instance)
		{
            HUDController.Instance.SetMode(HUDController.Mode.Tutorial, this.gameObject);
			TutorialController.Instance.SetMode(mode);
			mHudInitialized = true;
		}
		
	}
}
