/*
 * A single popup reports store rack searching: either progress along with the reward still to
 * come, or all racks searched with the restock timer. Both Display methods push it on the
 * PopUpManager and set its texts, the okay button's x position and the states of its
 * UITogglePosition children. Show and Hide switch root and the per-frame timer refresh. The first
 * instance to run Update registers itself and hides, and exiting can complete the all-racks quest
 * once.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/PopUps/Racks Searched PopUp UI")]
public class RacksSearchedPopUpUI : PopUp 
{	
	public GameObject root = null;		
	public SpriteText txtTitle = null;	
	public SpriteText txtMessage = null;	
	public SpriteText txtRewardPhrase = null;	
	public SpriteText txtXpReward = null;
	public SpriteText storeTimer = null;
	public UISprite hangerIcon = null;
	public GameObject rewardPhraseRoot = null;
	public GameObject restockNowButton = null;
	public GameObject okayButton = null;
#region instace

	private static RacksSearchedPopUpUI mInstance = null;
	public static RacksSearchedPopUpUI Instance {
		get { return mInstance;}
	}

	/// <summary>
	/// The static reference is cleared only if this object owns it, so destroying a second copy
	/// leaves the registered one in place.
	/// </summary>
	void OnDestroy ()
	{
		if(this == mInstance)
		{
			mInstance = null;		
		}
	}

#endregion

	private Color mOriginalRewardTextColor = Color.black;
	private bool mActive = false;

	/// <summary>
	/// The reward text's starting colour is saved so each display can pass it to the XP reward
	/// helper.
	/// </summary>
	void Start()
	{
		if(txtXpReward)
		{
			mOriginalRewardTextColor = txtXpReward.color;
		}	
	}
	
	void Update()
	{		
		// Registration happens on the first Update, and the popup hides itself at that point, so
		// it starts hidden.
		if(mInstance == null) 
		{
			mInstance = this;
			Hide ();
		}
		
		// The restock countdown is rewritten every frame while mActive is set.
		if(mActive && storeTimer && Store.Instance)
		{
			storeTimer.Text = LocalizationText.GetText("SHOPPING_RESTOCK_DESCRIPTION") + " " 
				+ Store.Instance.GetRestockTimerText();
		}
	}
				
	public void DisplayAllRacksSearched(int experienceReward, bool showReward)
	{		
		PopUpManager manager = PopUpManager.Instance;
		if (manager)
		{
			manager.Push (this);
		}

		ShowObject(rewardPhraseRoot, showReward);
		
		if(txtXpReward)
		{
			UIBonusHelper.PrepXPRewardForDisplay(txtXpReward, experienceReward, 
				mOriginalRewardTextColor);
		}		
		
		// Turns on timer display that shows when the store restocks
		if(storeTimer)
		{
			storeTimer.Hide(false);
		}

		// Sets display description
		if(txtMessage)
		{
			txtMessage.Text = LocalizationText.GetText("SHOPPING_SEARCHEDRACKS_DESCRIPTION");
		}
		
		if(txtRewardPhrase)
		{
			txtRewardPhrase.Text = LocalizationText.GetText("EXTRA_TEXT_081");
		}
		
		// Display hanger
		if(hangerIcon)
		{
			hangerIcon.enabled = true;
		}
		
		// Set title
		if(txtTitle)
		{
			txtTitle.Text = LocalizationText.GetText("SHOPPING_SEARCHEDRACKS_TITLE");
		}

		// make sure we're still visible
		okayButton.transform.position = new Vector3(72.0f,okayButton.transform.position.y,okayButton.transform.position.z);

		// Set descriptions visibility
		UITogglePosition [] selectors = root.GetComponentsInChildren<UITogglePosition>(true);
		// With the reward shown, every toggle goes to state 0; without it, each toggle goes to its
		// own active state.
		foreach (UITogglePosition selector in selectors)
		{
			if(showReward)
			{
				selector.currentState = 0;
			}
			else
			{
				selector.currentState = selector.activeState;
			}
		}		
	}

	public void DisplayRacksSearching(int experienceReward, int racksSearched, int totalRacks)
	{		
		PopUpManager manager = PopUpManager.Instance;
		if (manager)
		{
			manager.Push (this);
		}

		ShowObject(rewardPhraseRoot, true);

		// Setup xp reward text
		if(txtXpReward)
		{
			UIBonusHelper.PrepXPRewardForDisplay(txtXpReward, experienceReward, 
				mOriginalRewardTextColor);
		}		
		
		// Turns off timer display that shows when the store restocks
		if(storeTimer)
		{
			storeTimer.Hide(true);
		}
		
		// Sets display description
		if(txtMessage)
		{
			txtMessage.Text = string.Format(LocalizationText.GetText("SHOPPING_SEARCHINGRACKS_DESCRIPTION"), racksSearched, totalRacks);
		}
		
		if(txtRewardPhrase)
		{
			txtRewardPhrase.Text = LocalizationText.GetText("SHOPPING_SEARCHINGRACKS_YOUWILLGET");
		}
		
		// Display hanger
		if(hangerIcon)
		{
			hangerIcon.enabled = false;
		}		
		
		// Set title
		if(txtTitle)
		{
			txtTitle.Text = LocalizationText.GetText("SHOPPING_SEARCHINGRACKS_TITLE");
		}	
		
		// Hide the restock button
		restockNowButton.SetActiveRecursively(false);
		
		// make sure we're still visible
		okayButton.transform.position = new Vector3(15.0f,okayButton.transform.position.y,okayButton.transform.position.z);
		// Set descriptions visibility
		UITogglePosition [] selectors = root.GetComponentsInChildren<UITogglePosition>(true);
		foreach (UITogglePosition selector in selectors)
		{
			selector.currentState = selector.activeState;
		}		
	}

	public override void Show ()
	{	
		mActive = true;
		if(root)
		{
			root.SetActiveRecursively(true);
		}
	}

	public override void Hide ()
	{
		mActive = false;
		if(root)
		{
			root.SetActiveRecursively(false);
		}
	}
		
	/// <summary>
	/// The popup closes first. If the diamonds cannot be spent the store is not restocked;
	/// otherwise it is restocked with the price passed along.
	/// </summary>
	public void OnClickRestock()
	{
		OnClickExit();
		
		PlayerStats playerStats = PlayerStats.Instance;
		Store store = Store.Instance;
		if(playerStats != null && store != null)
		{
			if(playerStats.SpendDiamonds(store.restockPrice) == false)
			{
				return;
			}
			store.RestockStore(true, store.restockPrice);			
		}		
	}
			
	public void OnClickExit()
	{
		PopUpManager manager = PopUpManager.Instance;
		if (manager)
		{
			manager.Remove (this);
		}			
		
		// Update quest progress
		if(PlayerQuests.Instance && Store.Instance && 
			Store.Instance.AllRacksSearched == false && 
			Store.Instance.NumberOfRacksSearched == Store.Instance.NumberOfRacks)
		{
			// The quest is only updated when every rack has been searched and the flag is still
			// false; setting the flag stops repeat updates on later exits.
			PlayerQuests.Instance.UpdateAllRacksSearched(Store.Instance.storeName);	
			Store.Instance.AllRacksSearched = true;
		}
	}

	
	//////////////////////////////////////////
	void ShowObject(GameObject root, bool show)
	{
		// A null root does nothing; inactive children are included in both searches.
		if(root != null)
		{
			// Turn sprites off because UISprite does not have and Enabled flag
			UISprite [] sprites = root.GetComponentsInChildren<UISprite>(true);
			if(sprites != null)
			{
				foreach(UISprite sprite in sprites)
				{
					sprite.enabled = show;
				}
			}
	
			// Turn off SpriteTexts
			SpriteText [] texts = root.GetComponentsInChildren<SpriteText>(true);
			if(texts != null)
			{
				foreach(SpriteText text in texts)
				{
					Renderer textRender = text.gameObject.GetComponent<Renderer>();
					if(textRender != null)
					{
						textRender.enabled = show;
					}
				}
			}
		}
	}		
}
