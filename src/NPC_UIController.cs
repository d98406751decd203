/*
 * Shows a message box when a blog entry is posted and sends that entry to ShareUI when share is
 * chosen. OnBlogPosted saves the entry in mBlogEntry and passes this component with the handler
 * names OnClickExitShare and OnClickShare to MessageBox.Show.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/NPC/NPC UI Controller")]
public class NPC_UIController : MonoBehaviour
{
	#region Singleton
	private static NPC_UIController mInstance = null;
	public static NPC_UIController Instance
	{
		get {
			return mInstance;
		}
	}
	#endregion

    public MessageBox messagePopUp;
    private Blog.Entry mBlogEntry;
	
	void Start()
	{
        if (mInstance == null)
        {
			mInstance = this;
		}
	}
	
    void OnDestroy()
    {
        if (mInstance == this)
        {
        	mInstance = null;
        }
    }

    void OnAboutToLoadLevel()
    {
    }

    public void OnBlogPosted(Blog.Entry entry)
    {
        if(messagePopUp)
        {
            string shareText = LocalizationText.GetText("GLOBAL_SHARE");
            // During the Flirting tutorial stage the share label is passed as an empty string.
            if(PlayerStats.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Flirting)
                shareText = string.Empty;

            mBlogEntry = entry;
            messagePopUp.Show(null, LocalizationText.GetText("QUEST_BLOGPOSTED_TITLE"), LocalizationText.GetText("GLOBAL_OK"), 
                shareText, 
                null, MessageBox.IconType.BlogPosted, false, this, "OnClickExitShare", "OnClickShare", null, null);
        }
    }


    void OnClickExitShare()
    {
    }

    /// <summary>
    /// Uses the entry saved by the last OnBlogPosted; it is never cleared, so a later click shares
    /// that same entry again.
    /// </summary>
    void OnClickShare()
    {
        if (mBlogEntry != null)
        {
            ShareUI shareUI = ShareUI.Instance;
            if(shareUI != null)
            {
                shareUI.Share(mBlogEntry.GetText(Blog.Entry.Location.Share), mBlogEntry.type.ToString(), null, ShareUI.ShareLocations.QuestCompleted);
            }
        }
    }
}
