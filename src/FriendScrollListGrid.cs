/*
 * Supplies the friend list grid with rows built from four prefabs: a friend row, a follower row, a
 * first follower row that carries an invite-friends button, and a footer. The footer is created
 * directly through the scroll list, not through the grid's item or row helpers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/FriendScrollListGrid")]
public class FriendScrollListGrid : ScrollListGrid
{
	public GameObject friendRowPrefab;

	public GameObject followerFirstRowPrefab;

	public GameObject followerRowPrefab;

	public GameObject footerPrefab;

	public void CreateFollowerRowWithInviteFriendsButton()
	{
		CreateRow(followerFirstRowPrefab);
	}

	public GameObject CreateFollower()
	{
		return CreateItem(followerRowPrefab);
	}

	public GameObject CreateFriend()
	{
		return CreateItem(friendRowPrefab);
	}

	public GameObject CreateFooter()
	{
		GameObject result = null;
		// Returns null when the scroll list creates nothing; otherwise it returns the created
		// container's game object.
		UIListItemContainer footer = (UIListItemContainer)mScrollList.CreateItem(footerPrefab);
		if (footer != null)
		{
			result = footer.gameObject;
		}
		return result;
	}
}
