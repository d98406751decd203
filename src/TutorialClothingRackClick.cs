using UnityEngine;

// Emulates having been clicked on by search finger
[AddComponentMenu("Scripts/Tutorial/Clothing Rack")]
public class TutorialClothingRackClick : ClothingRackClick {

	/// <summary>
	/// Set on the first accepted tap, so later taps are ignored even before the walk finishes.
	/// </summary>
	bool alreadyClicked = false;
	
	void EmulatedOnMouseTap(Vector2 screenPos)
	{
		if( tutHasBeenSearched||alreadyClicked)
		{
			return; // The tutorial script tells when this should be clickable.
		}
		
		Movement mMove = Player.Instance.gameObject.GetComponent<Movement>();
		Vector3 playerPos = Player.Instance.gameObject.transform.position;
		if (!mMove.enabled)
		{
			mMove.enabled = true;
		}

		// Walks the player to a fixed spot at their current depth. ReadyToSearch runs as the
		// movement callback.
		mMove.MoveTo(new Vector3(-0.3f, -1f, playerPos.z), new Movement.FinishedMovingDelegate(ReadyToSearch));
		if( ShopGUIController.Instance != null )
			ShopGUIController.Instance.Close();
		if(PlayerStats.Instance!= null && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Shopping) // go to AddingToCart state
		{
			TutorialStoreController.Instance.MoveAwayArrow();
			TutorialStoreController.Instance.ShowTutorial(false);
		}
		
		alreadyClicked=true;
		
	}
	
	/// <summary>
	/// finishedMoving is not checked, so the search runs whatever the callback reports.
	/// </summary>
	void ReadyToSearch(bool finishedMoving)
	{
		if(Player.Instance != null && ShopGUIController.Instance != null)
		{
			bool firstSearch = false;
			// A rack picks its random item only on the first search. Later searches show the
			// stored mCurrentItem.
			if( !hasBeenSearched )
			{
				mCurrentItem = Store.Instance.GetRandomItem( gameObject );
				firstSearch = true;
				
				// Tell the store that this person has been searched
				Store.Instance.UpdateRackSearched(true);
			}
			
			// Play Search animation
			CharacterAnimation skeletonPlaying = Player.Instance.GetComponentInChildren<CharacterAnimation>();
			if(skeletonPlaying != null)
			{
				skeletonPlaying.Play(CharacterAnimation.Girl.SearchFront);
			}
			
			// Show the product that this clothing rack has
			ShopGUIController.Instance.Search( mCurrentItem, gameObject, firstSearch );
			
			PlaySearchSound();			
		}
	}
}
