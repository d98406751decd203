/*
 * Drives a purse screen made of a main page and sub-panels for consumables, stats, achievements,
 * boyfriends and celebrities, with one Load method for each sub-panel. Each Load method first
 * calls Show, which brings in the root panel and main page and puts the HUD into Showdown mode. It
 * then dismisses every panel, brings in only its own, sets the localized title and refills its
 * scroll lists through an UpdateList overload. Setup waits for Update, where FinishStart retries
 * each frame until it can register the instance. Close and OnClickBack dismiss everything and
 * release the HUD mode, and other menus are reached by object name through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Scripts/UI/PurseController")]
public class PurseController : GenericItemListController
{
	public UIScrollList battleItemsList;					//battle items list
	public UIScrollList confidenceList;				//confidence list
	/// <summary>
	/// Filled by LoadPurse with Energy consumables.
	/// </summary>
	public UIScrollList energyList;
	/// <summary>
	/// Filled by LoadStatistic with Bonus consumables.
	/// </summary>
	public UIScrollList passiveBonusList;

	public UIPanel panel;						//root panel
	public UIPanel consumable;					//consumable items panel
	public UIPanel boyfriend;					//boyfriend panel
	public UIPanel statistic;					//stats panel
	public UIPanel celebrities;					//celebrity panel
	public UIPanel achievements;				//achievements panel
	public UIPanel mainPage;						//main page

	public GameObject boyfriendRow;				//boyfriend row
	public GameObject celebritiesRow;			//celebrity row
	public GameObject achievementRow;			//achievement row

	public UIButton imgHotnessCasual;			//hotness icons
	public UIButton imgHotnessNightlife;
	public UIButton imgHotnessFormal;
	public UIButton followerIcon;				//follower icon
	public UIButton closetSizeIcon;				//closet size icon

	/// <summary>
	/// Filled by LoadAchievementsPanel from Achievement.list, one achievementRow per entry.
	/// </summary>
	public UIScrollList achievementsList;
	/// <summary>
	/// Filled by LoadBoyfriend with one boyfriendRow per job category.
	/// </summary>
	public UIScrollList boyfriendsList;
	
	public SpriteText purseTitle;				//title
	
	/// <summary>
	/// Stays false until FinishStart succeeds, and while false every Update calls FinishStart
	/// again.
	/// </summary>
	bool mStartFinished = false;
	/// <summary>
	/// Makes Show set the title only on its first call, while the Load methods set their own titles
	/// on every call.
	/// </summary>
	bool mListLoaded = false;
	Vector3 mPreviousPos;
	ClickToMove mClickMove;
	SetZDepthByHeight mSetDepth;

	/// <summary>
	/// Set by the first instance whose FinishStart runs once PlayerClothes exists, and null until
	/// then, so callers must check the property.
	/// </summary>
	private static PurseController mInstance = null;
	public static PurseController PurseControllerInstance
	{
		get
		{
			return mInstance;
		}
	}
	
	public override void Update ()
	{
		if (mStartFinished == false)
			FinishStart();

		base.Update();
	}
	
	/// <summary>
	/// Unlike Close, this leaves in place the HUD mode that Show set.
	/// </summary>
	public void Hide()
	{
		DismissAllPanels();
		
		if(panel)
			panel.Dismiss();
	}
	
	void Close()
	{
		if(panel)
			panel.Dismiss();
		
		DismissAllPanels();
		
		//Fix HUD
		if( HUDController.Instance )
			HUDController.Instance.RemoveMode(gameObject);
	}
	
	public void Show()
	{
		//Fix Title
		if(!mListLoaded)
		{
			mListLoaded = true;
			
			if( purseTitle && PlayerStats.Instance)
				purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_PURSE_TITLE");
		}
		
		if(panel)
			panel.BringIn();

		// Init runs after the root panel comes in, so the main page is the only sub-panel left up.
		Init();
		
		// Close removes this mode again by passing the same gameObject.
		if(HUDController.Instance)
			HUDController.Instance.SetMode(HUDController.Mode.Showdown, gameObject);
	}
	
	/// <summary>
	/// Fills one list with consumables of the given type, leaving out any whose bonus is non-zero
	/// unless the type is Bonus.
	/// The running index counts only the kept items.
	/// </summary>
	void UpdateList(Consumable.Type type, UIScrollList list)
	{
		// Incremented only for kept consumables, so positions stay contiguous: if the second of
		// four matching consumables is skipped, the rest get 0, 1 and 2.
		int index = 0;
		List<ItemData> consumeList = new List<ItemData>();
		
		foreach(Consumable consumable in ConsumableDatabase.fullList)
		{
			if (consumable.type != type) continue;

			// Also don't list passive bonus items.
			if (type != Consumable.Type.Bonus && consumable.bonus != Consumable.WeeklyBonus.NULL) continue;

			GenericItemData<Consumable> item = new GenericItemData<Consumable>(consumable, index++);
			consumeList.Add(item);
		}

		// The final order comes from each consumable's own index value, not from the running
		// position handed to the constructor.
		consumeList.Sort(SortConsumableByIndex);
		
		LoadSingRowItemList(consumeList, listItemPrefab, list);
	}

	/// <summary>
	/// Compares the index values of the wrapped consumables and breaks ties by ascending amount, so
	/// two items with index 2 and amounts 5 and 3 come out as amount 3 first.
	/// </summary>
	static int SortConsumableByIndex(ItemData a, ItemData b)
	{
		int result = (((GenericItemData<Consumable>)a).item.index.CompareTo(((GenericItemData<Consumable>)b).item.index));

		if (result == 0)
			result = SortConsumableByAmount(a, b);

		return result;
	}
	
	static int SortConsumableByAmount(ItemData a, ItemData b)
	{
		return (((GenericItemData<Consumable>)a).item.amount.CompareTo(((GenericItemData<Consumable>)b).item.amount));
	}
	
	/// <summary>
	/// Wraps each achievement with its position in the source list and keeps that order.
	/// </summary>
	void UpdateList(List<Achievement> achievementList, UIScrollList scrollList)
	{
		int index = 0;
		List<ItemData> list = new List<ItemData>();
		
		foreach(Achievement achievement in achievementList)
		{
			GenericItemData<Achievement> item = new GenericItemData<Achievement>(achievement, index++);
			list.Add(item);
		}
		
		LoadRow(list, achievementRow, scrollList);
	}

	/// <summary>
	/// Pairs a job category with an unlock flag while jobs are grouped by category.
	/// </summary>
	struct CatUnlockPair
	{
		public BFManager.JobCategory cat;
		public bool unlocked;
	}

	/// <summary>
	/// Treats each position i of bfList as the BFManager.Job with that numeric value and reduces
	/// the jobs to one entry per JobCategory, in the order each category first appears; jobs 0, 1
	/// and 2 in categories A, B and A give entries A then B.
	/// </summary>
	void UpdateList(List<bool> bfList, UIScrollList scrollList)
	{
		List<ItemData> list = new List<ItemData>();

		List<CatUnlockPair> tmp = new List<CatUnlockPair>();

		for (int i=0; i<bfList.Count; ++i)
		{
			BFManager.Job job = (BFManager.Job) i;
			BFManager.JobCategory cat = BFManager.GetJobType(job);

			bool foundCat = false;
			// Linear search of the categories seen so far, which is enough for the few categories
			// there are.
			for (int j=0; j<tmp.Count; ++j)
			{
				CatUnlockPair pair = tmp[j];
				if (pair.cat != cat) continue;

				foundCat = true;
				pair.unlocked = pair.unlocked || bfList[i];
				break;
			}

			if (!foundCat)
			{
				CatUnlockPair pair = new CatUnlockPair();
				pair.cat = cat;
				pair.unlocked = bfList[i];
				tmp.Add(pair);
			}
		}
		int index = 0;
		foreach(CatUnlockPair pair in tmp)
		{
			GenericItemData<BFManager.JobCategory> item = new GenericItemData<BFManager.JobCategory>(pair.cat, index++);
			list.Add(item);
		}
		
		LoadSingleRow(list, boyfriendRow, scrollList);
	}
	
	/// <summary>
	/// Clears the list, then creates one row from itemPrefab per item and initializes it with this
	/// controller and that item; a row whose prefab has no GenericItemContainer stays
	/// uninitialized.
	/// </summary>
	void LoadRow(List<ItemData> itemList, GameObject itemPrefab, UIScrollList list)
	{
		//Clear the list first
		ClearItemList(list);
		
		//Add items
		for(int i = 0; i < itemList.Count; i++)
		{
			IUIListObject item = list.CreateItem(itemPrefab);
			GenericItemContainer container = GetItemContainer(item);
			if(container)
				container.Initialize(this, itemList[i]);
		}
	}
	
	void LoadSingleRow(List<ItemData> itemList, GameObject itemPrefab, UIScrollList list)
	{
		//Clear the list first
		ClearItemList(list);
		
		//Add items
		for(int i = 0; i < itemList.Count; i++)
		{
			IUIListObject item = list.CreateItem(itemPrefab);
			GenericItemContainer container = GetItemContainer(item);
			if(container)
				container.Initialize(this, itemList[i]);
		}
	}
	
	/// <summary>
	/// Sums the casual, formal and nightlife values of every equipped clothing item and writes the
	/// totals, the follower count and the closet score onto the icon buttons. Without a Player it
	/// returns before touching any icon, and without a Clothing child all three sums stay 0.
	/// </summary>
	void SetEquippedHotness()
	{
		int casual =0, nightlife = 0, formal =0;
		
		Player player = Player.Instance;
		if( !player )
			return;

		Clothing clothing = player.gameObject.GetComponentInChildren<Clothing>();
		
		List<int> equipedItems = new List<int>();
		if(clothing)	
			clothing.GetEquippedItems(equipedItems);

		foreach(int itemID in equipedItems)
		{
			Item item = Database.Instance.GetItem(itemID);
			casual += item.effectiveCasual;
			formal += item.effectiveFormal;
			nightlife += item.effectiveNightlife;
		}
		
		// Nothing is written unless all five buttons are assigned.
		if(imgHotnessCasual != null && imgHotnessNightlife != null && imgHotnessFormal != null && followerIcon!=null && closetSizeIcon!=null)
		{
			imgHotnessCasual.Text = casual.ToString();
			imgHotnessNightlife.Text = nightlife.ToString();
			imgHotnessFormal.Text = formal.ToString();

			// The follower count is read from PlayerStats.Instance, which is not null-checked
			// here.
			if(PlayerClothes.Instance != null ){
				
				if(followerIcon!=null)
					followerIcon.Text = PlayerStats.Instance.followers.ToString();
				if(closetSizeIcon!=null)
					closetSizeIcon.Text = PlayerClothes.Instance.CalculateClosetScore().ToString();
			}
		}
	}
	

	void FinishStart()
	{
		
		// Waits for PlayerClothes because SetEquippedHotness reads the closet score from it.
		if(mInstance == null && PlayerClothes.Instance)
		{
			mInstance = this;
			mStartFinished = true;
			SetEquippedHotness();
			
			// Hides every panel and the root so the purse stays closed until a Load method opens
			// it.
			DismissAllPanels();
			
			if(panel)
				panel.Dismiss();
		}
	}

	public void LoadPurse()
	{
		Show();
		// Calling DismissAllPanels after Show also hides the main page that Init just brought in,
		// so only this method's panel ends up visible; the same order is used by the other Load
		// methods.
		DismissAllPanels();
		UpdateList(Consumable.Type.BattleItems, battleItemsList);
		UpdateList(Consumable.Type.Confidence, confidenceList);
		UpdateList(Consumable.Type.Energy, energyList);
		
		//bring ins
		if(consumable)
			consumable.BringIn();
		
		//Fix Title
		if( purseTitle && PlayerStats.Instance)
			purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_PURSE_TITLE");
	}
	
	public void LoadStatistic()
	{
		Show();
		DismissAllPanels();
		//bring ins
		if(statistic)
			statistic.BringIn();
		
		//Fix Title
		if( purseTitle && PlayerStats.Instance)
			purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_STATS_TITLE");
		
		// Bonus-type consumables are listed by UpdateList whatever their bonus value.
		UpdateList(Consumable.Type.Bonus,passiveBonusList);
	}
	
	public void LoadAchievementsPanel()
	{
		Show();
		DismissAllPanels();
		UpdateList(LoadAchievements(), achievementsList);
		if(achievements)
			achievements.BringIn();
		
		//Fix Title
		if( purseTitle && PlayerStats.Instance)
			purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_ACHIEVEMENTS_TITLE");
	}

	/// <summary>
	/// The boyfriend list comes from BFManager.Instance.unlockList, so BFManager must exist before
	/// this runs.
	/// </summary>
	void LoadBoyfriend()
	{
		Show();
		DismissAllPanels();
		
		//bring ins
		if(boyfriend)
			boyfriend.BringIn();
		
		//Fix Title
		if( purseTitle && PlayerStats.Instance)
			purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_BOYFRIENDS_TITLE");
		
		UpdateList(LoadBFJobs(),boyfriendsList);
		
	}
	
	void LoadCelebrities()
	{
		Show();
		DismissAllPanels();
		
		//bring ins
		if(celebrities)
			celebrities.BringIn();
		
		// Init hides this controller again the next time Show runs.
		if(CelebritiesListController.Instance)
			CelebritiesListController.Instance.Show();
		
		//Fix Title
		if( purseTitle && PlayerStats.Instance)
			purseTitle.Text = LocalizationText.GetText("LIFESTYLE_PURSE_CELEBRITIES_TITLE");
	}
	
	/// <summary>
	/// Settings, notifications and credits are separate menus found by their clone name and told to
	/// enter state 1. If the object is absent nothing happens, and Unity's SendMessage logs an
	/// error when no component receives OnState.
	/// </summary>
	void LoadSettings()
	{
		GameObject go = GameObject.Find("SettingsMenu(Clone)");
		if(go != null)
		{
			go.SendMessage("OnState", 1);
		}
	}
	
	void LoadNotifications()
	{
		GameObject go = GameObject.Find("NotificationsMenu(Clone)");
		if(go != null)
		{
			go.SendMessage("OnState", 1);
		}
	}
	
	void LoadCredits()
	{
		GameObject go = GameObject.Find("CreditsMenu(Clone)");
		if(go != null)
		{
			go.SendMessage("OnState", 1);
		}
	}

	/// <summary>
	/// Leaves the root panel as it is, so callers that close the screen dismiss it separately.
	/// </summary>
	void DismissAllPanels()
	{
		//Dismiss all panels first
		if(mainPage)
			mainPage.Dismiss();
		
		if(consumable)
			consumable.Dismiss();
		
		if(boyfriend)
			boyfriend.Dismiss();
		
		if(statistic)
			statistic.Dismiss();
		
		if(celebrities)
			celebrities.Dismiss();
		
		if(achievements)
			achievements.Dismiss();
	}
	
	/// <summary>
	/// Opens the separate purse menu, if it is found, and then closes this screen.
	/// </summary>
	void ShowNewPurse()
	{
		GameObject go = GameObject.Find("PurseMenu(Clone)");
		if(go != null)
		{
			go.SendMessage("OnState", 1);
		}
		Close();
	}
	
	/// <summary>
	/// Works like DismissAllPanels, but brings the main page in and also hides the celebrity list
	/// controller that LoadCelebrities shows.
	/// </summary>
	void Init()
	{
		
		if(mainPage)
			mainPage.BringIn();
		
		if(consumable)
			consumable.Dismiss();
		
		if(boyfriend)
			boyfriend.Dismiss();
		
		if(statistic)
			statistic.Dismiss();
		
		if(celebrities)
			celebrities.Dismiss();
		
		if(CelebritiesListController.Instance)
			CelebritiesListController.Instance.Hide();
		
		if(achievements)
			achievements.Dismiss();
	}
	
	/// <summary>
	/// Returns the shared Achievement.list reference rather than a copy.
	/// </summary>
	List<Achievement> LoadAchievements()
	{
		List<Achievement> achievements = Achievement.list;
		
		return achievements;
	}
	
	List<bool> LoadBFJobs()
	{
		List<bool> jobs = BFManager.Instance.unlockList;
		
		return jobs;
	}


	/// <summary>
	/// Closes this screen, then reopens the lifestyle menu found by its clone name.
	/// </summary>
	void OnClickBack()
	{
		Close();
		
		GameObject go = GameObject.Find("LifestyleMenu(Clone)");
		if(go != null)
		{
			go.SendMessage("OnState", 1);
		}
	}
	
}
