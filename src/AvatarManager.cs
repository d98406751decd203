using System.Collections.Generic;
using UnityEngine;

// Avatar Problem :
//
// - There is no efficient way to get the avatar photos (because URLs need to be requested again and again in which case we are bound to hit the bandwidth and performance issues).
// - ScrollView that displays up to 50 avatars each row at a time. We did not want to request the bandwidth for all the 50 avatars but only the ones that are displayed on the screen.
//
// Avatar Solution :
//
// - AvatarManager was created to maintain the pool of avatars that can be requested or gotten from cache depending upon the availability. It maintains the cache in the pool for quick access.
// - Save the requests and dont place request for the same avatar again and again if its already available in the memory.
// - Also show the avatar with each scroll as avatars can get downloaded one after the another and not all at once.
// - Just change the texture of the sprite and dont reposition/recreate the sprite (for performance improvements)
public class AvatarManager : MonoBehaviour
{
    /// <summary>
    /// The pool holds at most this many avatars, and the same value is used as the texture width
    /// and height when an avatar image is decoded.
    /// </summary>
    private const int PoolSize = 50;

    public class Avatar
    {
        public enum State
        {
            TextureNotRequested,
            TextureRequested,
            TextureReady,
            TextureNotAvailable
        }

    	private State mState = State.TextureNotRequested;
    	private SocialPlugin.SNS mSNS = SocialPlugin.SNS.NONE;
    	private string mUID;
        private Texture2D mTexture = null;

	    public Avatar(SocialPlugin.SNS sns, string uid)
	    {
            mSNS = sns;
	    	mUID = uid;
	    }

        public State state
        {
            get { return mState; }
        }

        public SocialPlugin.SNS sns
        {
            get { return mSNS; }
        }

        public string uid
        {
            get { return mUID; }
        }

        public Texture2D texture
        {
            get { return mTexture; }
        }

        /// <summary>
        /// Called once per frame while this avatar is at the head of the request queue; it checks
        /// the plugin cache first and only sends a request when no data is cached yet.
        /// </summary>
        public void Update()
        {
            // While a request is outstanding nothing is done, so the same avatar is never
            // requested twice at once.
            if (!IsTerminalState() && mState != State.TextureRequested)
            {
                CheckTexture();

                if (!IsTerminalState())
                {
                    // Request Avatar.
                    mState = State.TextureRequested;
                    SocialPlugin.SNS_RequestAvatar(mSNS, mUID, new SocialPlugin.OnRequestResult(OnRequestResult));
                }
            }
        }

        public void OnRequestResult(SocialPlugin.RequestResult result)
        {
            if (result.succeeded)
            {
                // On success the state goes back to not-requested before the check, so that
                // CheckTexture can move it to ready or not-available; if the data is still not
                // cached, the next Update requests it again.
                mState = State.TextureNotRequested;
                CheckTexture();
            }
            else
            {
				mState = State.TextureNotAvailable;
            }
        }

        /// <summary>
        /// Ready and not-available are final: once in either state, the avatar is dropped from the
        /// request queue and is never checked or requested again.
        /// </summary>
        public bool IsTerminalState()
        {
            return (mState == State.TextureReady || mState == State.TextureNotAvailable);
        }

        public void CheckTexture()
        {
            if (!IsTerminalState())
            {
                // date and irrevocable are filled in by the plugin; date is passed back so that
                // the data fetched matches what was reported.
                uint date = 0;
                bool irrevocable = false;
                bool hasNewAvatar = SocialPlugin.SNS_HasUserDataAvatar(this.sns, this.uid, ref date, ref irrevocable);

                if (hasNewAvatar)
                {
                    byte[] avatarData = null;
                    SocialPlugin.SNS_GetUserDataAvatar(this.sns, this.uid, ref avatarData, date);

                    if (avatarData != null && avatarData.Length > 0)
                    {
                        const int AvatarWidth = PoolSize;
                        const int AvatarHeight = AvatarWidth;

                        // The size given here is only a starting size, since LoadImage resizes the
                        // texture to fit the decoded image.
                        mTexture = new Texture2D( AvatarWidth, AvatarHeight);
                        mTexture.LoadImage(avatarData);
                        mState = State.TextureReady;
                    }
                    else
                    {
                        mTexture = null;
                        mState = State.TextureNotAvailable;
                    }
                }
                else if (irrevocable)
                {
                    mTexture = null;
                    mState = State.TextureNotAvailable;
                }
                else
                {
                    mTexture = null;
                    mState = State.TextureNotRequested;
                }
            }
        }
    }
    
    private static AvatarManager sInstance = null;
    /// <summary>
    /// Created lazily on a new GameObject the first time it is accessed.
    /// </summary>
    public static AvatarManager Instance
    {
        get {
            if (sInstance == null)
            {
                GameObject avatarManager = new GameObject("_AvatarManager");
                sInstance = avatarManager.AddComponent<AvatarManager>();
            }
            
            return sInstance;
        }
    }

    private List<Avatar> mAvatarPool = new List<Avatar>();
    private List<Avatar> mAvatarsToRequest = new List<Avatar>();
    /// <summary>
    /// Rebuilds the pool so that the visible friends come first, then refills it up to PoolSize
    /// with previously cached avatars. The request queue is replaced, so any pending requests for
    /// rows no longer visible are dropped. More than PoolSize friends is logged as an error and
    /// none are added.
    /// </summary>
    public void SetVisibleAvatars(List<Friend> friends)
    {
        // Reset the avatar list with a new array.
        mAvatarsToRequest = new List<Avatar>();

        // Create a new pool of Avatars, which will eventually replace the current pool.
        List<Avatar> newAvatarPool = new List<Avatar>();
        if (friends != null)
        {
            if (friends.Count <= PoolSize)
            {
                // Iterate through all friends and see if they're in my mAvatarPool.
                foreach (var friend in friends)
                {
                    if (friend != null)
                    {
                        // Reusing an existing Avatar keeps its texture and state, so nothing is
                        // downloaded twice.
                        Avatar avatar = FindAvatar(friend.sns, friend.uid);
                        if (avatar != null)
                        {
                            // Remove from previous pool.
                            mAvatarPool.Remove(avatar);
                        }
                        else
                        {
                            // Create new avatar.
                            avatar = new Avatar(friend.sns, friend.uid);
                        }

                        if (avatar != null)
                        {
                            // Add to new list of Avatars.
                            newAvatarPool.Add(avatar);

                            // Only avatars that are not yet final are queued; cached or failed
                            // ones are never requested again.
                            if (!avatar.IsTerminalState())
                            {
                                // Add to new list of avatar photos to request.
                                mAvatarsToRequest.Add(avatar);
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("Number of friends: " + friends.Count + " exceeds pool size: " + PoolSize);
            }
        }

        // Fill remainder of Avatar pool w/remainder of avatars.
        while (newAvatarPool.Count < PoolSize && mAvatarPool.Count > 0)
        {
            int i = mAvatarPool.Count - 1;
            newAvatarPool.Add(mAvatarPool[i]);
            mAvatarPool.RemoveAt(i);
        }

        // Use the new pool.
        mAvatarPool = newAvatarPool;
    }
    
	/// Finds avatar in mAvatarPool. Returns null if not present.
	public Avatar FindAvatar(SocialPlugin.SNS sns, string uid)
    {
		Avatar avatar = null;
        foreach (var record in mAvatarPool)
        {
			if (record != null && record.sns == sns && record.uid == uid)
        	{
				avatar = record;
				break;
            }
        }

        return avatar;
    }
    
    public bool IsBusy()
    {
        bool isBusy = false;
        if (mAvatarsToRequest != null && mAvatarsToRequest.Count > 0)
        {
            isBusy = true;
        }

        return isBusy;
    }
    
    /// <summary>
    /// Only the head of the queue is processed, so avatars load one after another instead of all at
    /// once. The head stays in the queue while its request is pending.
    /// </summary>
    public void Update()
    {
        if (mAvatarsToRequest.Count > 0)
        {
            mAvatarsToRequest[0].Update();
            if (mAvatarsToRequest[0].IsTerminalState())
            {
                mAvatarsToRequest.RemoveAt(0);
            }
        }
    }
}
