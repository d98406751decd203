/*
 * Drives one row of a friend list. Initialize binds a social network and a friend, then sets the
 * icon and name. Each frame, Update polls the avatar pool for that friend's avatar until the
 * avatar is either applied to the thumbnail material or known to be unavailable. It also keeps the
 * name text in step with the friend's name and asks for the name while it is empty. A row is
 * reused for another friend by calling Initialize again.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Social/BaseFriendListItemController")]
public class BaseFriendListItemController : ScrollListRow.RowItem
{
    // Scene construction.
    public UIStateToggle networkIcon; // OPTIONAL.
    public MeshRenderer thumbnailRenderer;
    public SpriteText userName;

    protected Friend mFriend;
    protected SocialNetwork mSocialNetwork = null;
    /// <summary>
    /// Becomes true once the avatar is applied or known to be unavailable, which stops further pool
    /// lookups for this friend.
    /// </summary>
    private bool mAvatarUpdated = false;

    protected void Awake()
    {
        if (thumbnailRenderer != null)
        {
			int renderQueue = thumbnailRenderer.material.renderQueue;
        }
    }

    protected virtual void OnEnable()
    {
        UpdateNetworkIcon();
    }
    
    protected void Update()
    {
        base.Update();

        // Attempt to render downloaded avatars. Do this in Update and not OnEnable because the texture may come in later.
        if (mFriend == null)
            return;

        // Any other outcome leaves the flag false, so the lookup repeats next frame. That includes
        // a friend missing from the pool, a state still pending, and a ready state with a null
        // texture.
        if (!mAvatarUpdated && thumbnailRenderer != null && AvatarManager.Instance != null)
        {
            var avatar = AvatarManager.Instance.FindAvatar(mFriend.sns, mFriend.uid);
            if (avatar != null)
            {
                switch (avatar.state)
                {
                    case AvatarManager.Avatar.State.TextureReady:
                        // Check for texture.
                        if (avatar.texture != null)
                        {
                            thumbnailRenderer.material.mainTexture = avatar.texture;
                            mAvatarUpdated = true;
                        }
                        break;

                    case AvatarManager.Avatar.State.TextureNotAvailable:
                        // Block unnecessary repetitive requests.
                        mAvatarUpdated = true;
                        break;
                }
            }
        }

        // Queried again on every frame for as long as the name stays empty.
        if (string.IsNullOrEmpty(mFriend.name) == true)
        {
            mFriend.QueryName();
        }

        // Compares before assigning, so the text is only written when the name differs.
        if (userName != null && userName.Text != mFriend.name)
        {
            userName.Text = mFriend.name;
        }
    }
    
	/// <summary>
	/// Resets mAvatarUpdated so a reused row loads the avatar of the new friend.
	/// </summary>
	public void Initialize(SocialNetwork socialNetwork, Friend friend)
    {
		mSocialNetwork = socialNetwork;
		mFriend = friend;
		mAvatarUpdated = false;

        InitAppearance();
    }
	
	private void InitAppearance()
	{
        UpdateNetworkIcon();
        UpdateUsername();
	}

    private void UpdateUsername()
    {
        if (mFriend != null && userName != null)
        {
            userName.Text = mFriend.name;
        }
    }

    private void UpdateNetworkIcon()
    {
        if (mSocialNetwork != null && networkIcon != null)
        {
            networkIcon.SetState(mSocialNetwork.iconName);
        }
    }
}
