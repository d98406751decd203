/*
 * Adds nothing to Friend; the constructor only passes its arguments to the Friend constructor.
 */
using UnityEngine;


public class Follower : Friend
{
	public Follower (string uid_, SocialPlugin.SNS sns_, SocialNetwork socialNetwork) : base (uid_, sns_, socialNetwork)
	{
	}
}
