/*
 * Holds one social contact's uid, network and display name, and looks the name up through the
 * given network when constructed.
 */
using UnityEngine;


public class Friend
{
	protected SocialNetwork mSocialNetwork = null;
	
	public string			uid			= string.Empty;
	public string			name		= string.Empty;
	public SocialPlugin.SNS sns			= SocialPlugin.SNS.NONE;
	
	public Friend (string uid_, SocialPlugin.SNS sns_, SocialNetwork socialNetwork)
	{
		mSocialNetwork	= socialNetwork;
		uid				= uid_;
		sns				= sns_;
		QueryName();
	}
	
	public virtual void OnClickInvite (SocialNetwork network, SocialPlugin.OnRequestResult resultDelegate)
	{
		if (network != null)
		{
			network.InviteFriend (uid, resultDelegate);
		}
	}
	
	public void QueryName ()
	{
		if (mSocialNetwork != null)
		{
			// The lookup uses the stored network's sns, not the sns field; a null result becomes
			// empty so SortByName can compare it.
			name = SocialPlugin.SNS_GetUserName (mSocialNetwork.sns, uid);
			if (name == null)
			{
				name = string.Empty;
			}
		}
	}	

	public static int SortByName(Friend a, Friend b)
	{
		return a.name.CompareTo(b.name);
	}
}
