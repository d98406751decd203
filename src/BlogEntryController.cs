/*
 * Per-entry UI component that forwards share clicks, along with its entry index, to the owning
 * BlogUIController, and hides the share button when the current blog is not the player's.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Blog/BlogEntryController")]
public class BlogEntryController : MonoBehaviour
{
    private BlogUIController mBlogUIController = null;
    private int mEntryIndex = -1;

    public GameObject shareButtonRoot;

    private void OnEnable()
    {
        Blog blog = BlogUIController.FindCurrentBlog();
        if(blog != null && shareButtonRoot != null && blog != PlayerBlog.Instance)
        {
            shareButtonRoot.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Must run before a share click; until it does, the controller is null and clicks do nothing.
    /// </summary>
    public void InitBlogEntry(BlogUIController blogUIController, int entryIndex)
    {
        mBlogUIController = blogUIController;
        mEntryIndex = entryIndex;
    }

    private void OnClickShare()
    {
        if (mBlogUIController)
        {
            mBlogUIController.OnClickShare(mEntryIndex);
        }
    }
}
