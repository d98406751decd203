using UnityEngine;

/// <summary>
/// Holds a social user's avatar texture and a three-state load status. Update polls the social
/// plugin and loads at most once while logged in; logging out or Reset clears it.
/// </summary>
public class SocialAvatar
{
	public enum State
	{
		None,
		TextureAvailable,
		TextureUnavailable
	}

	private State mState;

	private Texture2D mTexture;

	public State state
	{
		get
		{
			return mState;
		}
	}

	public Texture texture
	{
		get
		{
			return mTexture;
		}
	}

	public void Reset()
	{
		mTexture = null;
		mState = State.None;
	}

	public void Update(bool isLoggedIn, SocialPlugin.SNS sns, string uid, bool isLarge = false)
	{
		if (isLoggedIn)
		{
			// Once loaded, or marked unavailable, no further plugin calls are made until the state
			// goes back to None.
			if (mState != State.None)
			{
				return;
			}
			uint bufferSize = 0u;
			bool hasUnsupportedAvatar = false;
			bool hasAvatar = false;
			// isLarge selects which plugin query and fetch pair is used. Only the user-data query
			// can report an unsupported avatar.
			if (isLarge)
			{
				hasAvatar = SocialPlugin.SNS_HasAvatar(sns, uid, ref bufferSize, isLarge);
			}
			else
			{
				hasAvatar = SocialPlugin.SNS_HasUserDataAvatar(sns, uid, ref bufferSize, ref hasUnsupportedAvatar);
			}
			if (hasAvatar)
			{
				byte[] imageAbytes = null;
				// Only the starting size: LoadImage replaces it with the decoded image's own size.
				int width = 50;
				int height = 50;
				if (isLarge)
				{
					SocialPlugin.SNS_GetAvatar(sns, ref imageAbytes, uid, bufferSize, isLarge);
				}
				else
				{
					SocialPlugin.SNS_GetUserDataAvatar(sns, uid, ref imageAbytes, bufferSize);
				}
				// An avatar that was reported but came back empty is marked unavailable, so it is
				// not fetched again.
				if (imageAbytes != null && imageAbytes.Length > 0)
				{
					mTexture = new Texture2D(width, height);
					mTexture.LoadImage(imageAbytes);
					mState = State.TextureAvailable;
				}
				else
				{
					mTexture = null;
					mState = State.TextureUnavailable;
				}
			}
			else if (hasUnsupportedAvatar)
			{
				mTexture = null;
				mState = State.TextureUnavailable;
			}
		}
		else
		{
			mState = State.None;
			mTexture = null;
		}
	}
}
