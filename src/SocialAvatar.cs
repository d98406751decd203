using UnityEngine;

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
			if (mState != 0)
			{
				return;
			}
			uint iAvatarKey = 0u;
			bool flag = false;
			bool flag2 = false;
			if (isLarge)
			{
				flag2 = SocialPlugin.SNS_HasAvatar(sns, uid, ref iAvatarKey, isLarge);
			}
			else
			{
				flag2 = SocialPlugin.SNS_HasUserDataAvatar(sns, uid, ref iAvatarKey, ref flag);
			}
			if (flag2)
			{
				byte[] imageAbytes = null;
				int num = 50;
				int num2 = 50;
				if (isLarge)
				{
					SocialPlugin.SNS_GetAvatar(sns, ref imageAbytes, uid, iAvatarKey, isLarge);
				}
				else
				{
					SocialPlugin.SNS_GetUserDataAvatar(sns, uid, ref imageAbytes, iAvatarKey);
				}
				if (imageAbytes != null && imageAbytes.Length > 0)
				{
					mTexture = new Texture2D(num, num2);
					mTexture.LoadImage(imageAbytes);
					mState = State.TextureAvailable;
				}
				else
				{
					mTexture = null;
					mState = State.TextureUnavailable;
				}
			}
			else if (flag)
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
