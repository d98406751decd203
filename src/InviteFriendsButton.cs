using UnityEngine;

public class InviteFriendsButton : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Opens the friends panel when the social UI exists, and does nothing otherwise.
	/// </summary>
	public void OnClickInviteFriends()
	{
		if(SocialUI.Instance != null)
		{
			SocialUI.Instance.ShowFriendsPanel();
		}
	}
}
