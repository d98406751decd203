using UnityEngine;

/*
//----- TutorialController -----
/// DESCRIPTION
/// This is the central point for the tutorial, 
/// it tells the dependent scripts (TutorialStoreController, TutorialStreetViewController, ...)
/// which sub-tutorial is in play by enabling it and disabling the others.
*/

[AddComponentMenu("Scripts/Tutorial/Controller")]
public class TutorialController : MonoBehaviour {
	
	public enum Mode{
		Customize, Street, Store, Closet, Battle
	}	
	// Prefabs to use (must be preloaded to avoid glitches)
	public GameObject battleViewPrefab;
	public GameObject arrowPrefab;
	
	// status of the tutorial (currently not much in use)
	public static int tutorialStatus = 0;
	/// <summary>
	/// Stays -1 unless Start reads a value from the profile. It is written back on every profile
	/// save.
	/// </summary>
	int mTutorialClothingItemID = -1;
	
	int mJobQuestID = 5;
	
	// These are all the different sub-tutorials that exist
	private TutorialStreetViewController streetView;
	private TutorialStoreController storeView;
	private TutorialBattleController battleView;
	private TutorialClosetController closetView;
	private TutorialCustomizationController customizeView;
	
	// Class variable to keep track of whether a given tutorial has been created.
	private bool isStreetViewLoaded;
	private bool isStoreViewLoaded;
	private bool isBattleViewLoaded;
	private bool isClosetViewLoaded;
	private bool isCustomizeLoaded;
	
	private bool loadTutorial = false; // to flip on and off
	private Mode m_mode = Mode.Street; // start in the street
	
	private static TutorialController mInstance = null;
	public static TutorialController Instance
	{
		get
		{
			return mInstance;
		}
	}
	/// <summary>
	/// Subscribes to the static profile-save event. OnDestroy unsubscribes so the event stops
	/// calling a destroyed controller.
	/// </summary>
	void  Start (){
		if(mInstance == null) mInstance = this;
		
		Profile.onAboutToSave += Save;
		
		// Get the clothing item ID from the profile
		Profile profile = Profile.Instance;
		if ( profile != null )
		{
			mTutorialClothingItemID = profile.GetInt( "TutorialClothingItemID" );
		}
	}
	
	void OnDestroy()
	{
		Profile.onAboutToSave -= Save;
	}
	
	/// <summary>
	/// Disables the sub-tutorials before a level load. customizeView is not among them.
	/// </summary>
	protected void OnAboutToLoadLevel()
	{
		if(storeView)
		{
			storeView.enabled=false;
		}
		if(streetView)
		{
			streetView.enabled=false;
		}
		if(battleView)
		{
			battleView.enabled=false;
		}
		if(closetView)
		{
			closetView.enabled=false;
		}
	}

	public int tutorialClothingItemID
	{
		get
		{
			return mTutorialClothingItemID;
		}
		set
		{
			mTutorialClothingItemID = value;
		}
	}
	
	public int jobQuestID
	{
		get
		{
			return mJobQuestID;
		}
	}

	/// <summary>
	/// Does nothing until UpdateTutorial sets loadTutorial. The current mode's controller is then
	/// looked up among the children and enabled.
	/// </summary>
	void Update(){
		
		if(loadTutorial){
		
			switch (m_mode){
		
			case Mode.Customize:
				// The lookup, and the disabling of the other sub-tutorials, happen only the first
				// time a mode loads.
				if (!isCustomizeLoaded){
					customizeView = gameObject.GetComponentInChildren<TutorialCustomizationController>();
					isCustomizeLoaded = true;
					customizeView.enabled = true;
					
					if ( storeView ) storeView.enabled = false;
					if ( streetView ) streetView.enabled = false;
					if ( battleView ) battleView.enabled = false;
					if ( closetView ) closetView.enabled = false;
				
					loadTutorial = false;
				}
				break;
			case Mode.Street:
				if (!isStreetViewLoaded){
					streetView = gameObject.GetComponentInChildren<TutorialStreetViewController>();
					isStreetViewLoaded = true;
				}
				
				// Unlike the other modes, Street is enabled on every request and disables no other
				// sub-tutorial. While streetView is null, loadTutorial stays set.
				if (isStreetViewLoaded && streetView != null){
					streetView.enabled = true;
					loadTutorial = false;
				}
				break;
			case Mode.Store:
				if (!isStoreViewLoaded){
					storeView = gameObject.GetComponentInChildren<TutorialStoreController>();
					isStoreViewLoaded = true;
					storeView.enabled = true;

					if ( streetView ) streetView.enabled = false;
					if ( battleView ) battleView.enabled = false;
					if ( closetView ) closetView.enabled = false;
					
					loadTutorial = false;
				}
				break;
			case Mode.Battle:
				if (!isBattleViewLoaded){
					battleView = gameObject.GetComponentInChildren<TutorialBattleController>();
					isBattleViewLoaded = true;
					battleView.enabled = true;

					if ( streetView ) streetView.enabled = false;
					if ( storeView ) storeView.enabled = false;
					if ( closetView ) closetView.enabled = false;
					
					loadTutorial = false;
				}
				break;
			case Mode.Closet:
				if (!isClosetViewLoaded){
					closetView = gameObject.GetComponentInChildren<TutorialClosetController>();
					isClosetViewLoaded = true;
					closetView.enabled = true;
					
					if ( streetView ) streetView.enabled = false;
					if ( storeView ) storeView.enabled = false;
					if ( battleView ) battleView.enabled = false;
					
					loadTutorial = false;
				}
				break;
			
			default:
				loadTutorial = false;
				break;
			}
		}
	}
	
	// call this to turn the tutorial loading state on and off
	public void UpdateTutorial(){
		loadTutorial = true;
	}
	
	// Set the tutorial mode i.e. Customize, Street, Store
	public void SetMode(Mode mode){
		Debug.Log("Mode set to: " + mode);
		// Only records the mode. Nothing switches until UpdateTutorial is called.
		m_mode = mode;
	}
	
	/// <summary>
	/// Writes under the same key Start reads from.
	/// </summary>
	void Save(Profile pro)
	{
		if(pro != null)
		{
			pro.Set( "TutorialClothingItemID", mTutorialClothingItemID );
		}
	}
}
