/*
 * A SocialNetwork that makes no network calls: login and friend invites report success at once,
 * Share does nothing, and the identity properties return fixed values. CreateInstance builds one
 * instance on its own GameObject, and later calls reuse it.
 */
using UnityEngine;

public class TestSocialNetwork : SocialNetwork
{
    private static TestSocialNetwork sInstance = null;
    public static void CreateInstance()
    {
        // Instance stays null until this runs, and repeated calls add no second object.
        if (sInstance == null)
        {
            GameObject go = new GameObject("_TestSocialNetwork");
            sInstance = go.AddComponent<TestSocialNetwork>();
        }
    }
    
    public static TestSocialNetwork Instance { get { return sInstance; } }

    override public SocialPlugin.SNS sns { get { return SocialPlugin.SNS.TEST; } }
    override public string postLink { get { return string.Empty; } }
    override public string networkName { get { return "TestSocialNetwork"; } }
    override public string iconName { get { return "Facebook"; } }
    override public string giftPNActionLocKey { get { return string.Empty; } }

	override protected string profileKey { get { return "TestSocialNetwork"; } }	

    public TestSocialNetwork()
	{		
	}

	public override void LogIn(OnLoginResultDelegate onLoginResultDelegate)
	{
		if (onLoginResultDelegate != null)
		{
			// Reports success with 0 as the second argument, synchronously within the call.
			onLoginResultDelegate(true, 0);
		}
	}

	public override bool IsInitialized()
	{
		return true;
	}
    protected override void InviteFriend(string uid, string msg, string link, string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate)
	{
		if (resultDelegate != null)
		{
			// A new RequestResult with only succeeded set; its other fields keep their defaults.
			SocialPlugin.RequestResult result = new SocialPlugin.RequestResult();
			result.succeeded = true;
			resultDelegate(result);
		}
	}	
    override protected void Share(string msg, string link,  string title, string pictureUrl, string description, SocialPlugin.OnRequestResult resultDelegate) { }
};
