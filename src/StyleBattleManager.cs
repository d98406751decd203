/*
 * Switches the scene between its environment and a style-battle background in two phases, and
 * keeps a saved list of per-user battle times that is used to space out repeat battles. Begin and
 * End show the loading screen, destroy the object currently shown, start an unload of unused
 * assets and raise a flag. Update then waits for that unload to finish before running BeginPartTwo
 * or EndPartTwo, which create the other prefab and hide the loading screen. The list is read from
 * the Profile in Awake and written back on each Profile.onAboutToSave. Each lookup first prunes
 * entries older than battleIntervalInHours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StyleBattleManager : MonoBehaviour
{
	/// <summary>
	/// One battle against a social user. Read and Write must use the same field order: the SNS as
	/// an int, then the uid, then the time.
	/// </summary>
	public class StyleBattleInfo : Blog.BlogSerializer.ISerializable
	{
		private SocialPlugin.SNS mSNS;
		private string mUID;
		private DateTime mTime;

		/// <summary>
		/// Leaves all fields at their defaults until Read fills them.
		/// </summary>
		public StyleBattleInfo()
		{
		}
		public StyleBattleInfo(SocialPlugin.SNS sns, string uid, DateTime time)
		{
			mSNS = sns;
			mUID = uid;
			mTime = time;
		}

		public SocialPlugin.SNS sns
		{
			get
			{
				return mSNS;
			}
		}
		public string uid
		{
			get
			{
				return mUID;
			}
		}
		public DateTime time
		{
			get
			{
				return mTime;
			}
		}
		
		public void Read(Blog.BlogSerializer serializer)
		{
			int sns = 0;
			serializer.Read(ref sns);
			mSNS = (SocialPlugin.SNS)sns;
			
			serializer.Read(ref mUID);
			serializer.Read(ref mTime);
		}
		public void Write(Blog.BlogSerializer serializer)
		{
			int sns = (int)mSNS;
			serializer.Write(sns);

			serializer.Write(mUID);
			serializer.Write(mTime);
		}
	}
	
	/// <summary>
	/// mStyleBattleOn makes repeat Begin or End calls do nothing, and OnAboutToLoadLevel clears it.
	/// The two part flags are pending phases that Update polls.
	/// </summary>
	private bool mStyleBattleOn = false;
	private bool mBeginPartTwo = false;
	private bool mEndPartTwo = false;
	
	/// <summary>
	/// Holds the last unload started by Begin or End, and both pending phases wait on it. It is
	/// never reset to null, so an operation that has already finished lets Update proceed at once.
	/// </summary>
	private AsyncOperation mUnloadingAssetsOperation = null;
	private bool mUseLoadingOptimization = true;
	
	/// <summary>
	/// Entries younger than this many hours block a new battle. With 24, a battle recorded at 10:00
	/// blocks until 10:00 the next day, when TotalHours reaches 24 and the entry is pruned.
	/// </summary>
	public int battleIntervalInHours = 24;
	private List<StyleBattleInfo> mBattlesList = new List<StyleBattleInfo>();

	private static StyleBattleManager mInstance = null;
	public static StyleBattleManager Instance
	{
		get
		{
			return mInstance;
		}
	}

	private void OnAboutToLoadLevel()
	{
		mStyleBattleOn = false;
	}

	private void Awake()
	{
		mInstance = this;
		Profile.onAboutToSave += Save;
		Load(Profile.Instance);
	}
	
	private void OnDestroy()
	{
		// Only the registered instance clears the static slot and unsubscribes, so destroying a
		// second copy leaves the first one working.
		if( mInstance == this )
		{
			mInstance = null;
			Profile.onAboutToSave -= Save;
		}
	}
	
	private void Start()
	{
		if( mInstance == null )
		{
			mInstance = this;
		}
	}
	
	public void Begin()
	{
		if (mStyleBattleOn == true)
		{
			return;
		}
		
		mStyleBattleOn = true;
		
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.DisplayLoadingScreen(true);
		}
		
		// With no EnvironmentLevel or with the optimization off, no unload starts, so Update
		// proceeds once any stored earlier unload operation is done, or at once if none is stored.
		if (EnvironmentLevel.Instance && mUseLoadingOptimization)
		{
			if (EnvironmentLevel.Instance.environmentRoot != null)
			{
				// The environment is destroyed before the unload so that assets only it referenced
				// can be freed.
				UnityEngine.Object.DestroyImmediate(EnvironmentLevel.Instance.environmentRoot, true);
			}
			
			mUnloadingAssetsOperation = Resources.UnloadUnusedAssets();
		}
		
		mBeginPartTwo = true;
	}
	
	private void BeginPartTwo()
	{
		// The null check keeps a second background from being spawned. The background is placed 21
		// units along negative x from the level's position.
		if (EnvironmentLevel.Instance && EnvironmentLevel.Instance.styleBattleBackgroundInstance == null)
		{
			GameObject styleBattleBackground = Instantiate(Resources.Load(EnvironmentLevel.Instance.BattleBackgroundPrefabPath()), EnvironmentLevel.Instance.gameObject.transform.position + new Vector3(-21.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			EnvironmentLevel.Instance.styleBattleBackgroundInstance = styleBattleBackground;
		}
		
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.DisplayLoadingScreen(false);
		}
		
		if (StyleBattle.Instance)
		{
			StyleBattle.Instance.BeginMiniGamePartTwo();
		}
	}
	
	public void End()
	{
		if (mStyleBattleOn == false)
		{
			return;
		}
		
		mStyleBattleOn = false;
		
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.DisplayLoadingScreen(true);
		}
		
		if (EnvironmentLevel.Instance && mUseLoadingOptimization)
		{
			if (EnvironmentLevel.Instance.styleBattleBackgroundInstance != null)
			{
				UnityEngine.Object.DestroyImmediate(EnvironmentLevel.Instance.styleBattleBackgroundInstance, true);
			}
			
			mUnloadingAssetsOperation = Resources.UnloadUnusedAssets();
		}
		
		mEndPartTwo = true;
	}
	
	private void EndPartTwo()
	{
		if (EnvironmentLevel.Instance)
		{
			GameObject environmentLevelGameObject = EnvironmentLevel.Instance.gameObject;
			
			// The environment is rebuilt only when it is missing. The new copy takes the level's
			// scale, is parented under SceneRoot, and has its "Doors" child registered with the
			// level.
			if (EnvironmentLevel.Instance.environmentRoot == null)
			{
				GameObject environmentRoot = Instantiate(Resources.Load(EnvironmentLevel.Instance.EnvironmentPrefabPath()), environmentLevelGameObject.transform.position, Quaternion.identity) as GameObject;
				
				Transform doorsTrans = Tools.FindChild(environmentRoot.transform, "Doors", false);
				if (doorsTrans != null)
				{
					EnvironmentLevel.Instance.doors = doorsTrans.gameObject;
				}
				
				environmentRoot.transform.localScale = environmentLevelGameObject.transform.localScale;
				environmentRoot.transform.parent = SceneRoot.instance.transform;
				EnvironmentLevel.Instance.environmentRoot = environmentRoot;
			}
		}
		
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.DisplayLoadingScreen(false);
		}
	}
	
	private void Update()
	{
		// If both phases are pending, both run in the same frame once the shared operation is
		// done.
		if (mBeginPartTwo == true && (mUnloadingAssetsOperation == null || mUnloadingAssetsOperation.isDone == true))
		{
			mBeginPartTwo = false;
			BeginPartTwo();
		}
		
		if (mEndPartTwo == true && (mUnloadingAssetsOperation == null || mUnloadingAssetsOperation.isDone == true))
		{
			mEndPartTwo = false;
			EndPartTwo();
		}
	}

	private void Load(Profile profile)
	{
		if(profile != null)
		{
			string objectAsString = Profile.Instance.GetString("StyleBattleManager");
			SerializeFromString(ref objectAsString);
		}
		else
		{
			Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}
	
	private void Save(Profile profile)
	{
		if(profile != null)
		{
			string objectAsString = string.Empty;
			SerializeToString(ref objectAsString);
			profile.Set("StyleBattleManager", objectAsString);
		}
		else
		{
			Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}
	
	private void SerializeToString(ref string objAsString)
	{
		Blog.BlogSerializer serializer = new Blog.BlogSerializer();
		Write(serializer);
		serializer.WriteToString(ref objAsString);
	}
	
	private void SerializeFromString(ref string objAsString)
	{
		Blog.BlogSerializer serializer = new Blog.BlogSerializer();
		// If ReadFromString fails, Read is skipped and the list keeps its current contents.
		if(serializer.ReadFromString(ref objAsString))
		{
			Read(serializer);
		}
	}

	private void Read(Blog.BlogSerializer serializer)
	{
		serializer.ReadList(ref mBattlesList);
	}
	
	private void Write(Blog.BlogSerializer serializer)
	{
		serializer.WriteList(mBattlesList);
	}
	
	/// <summary>
	/// Returns the first match or null. Expired entries are pruned first, so any entry found is
	/// still within its cooldown.
	/// </summary>
	public StyleBattleInfo GetBattleInfo(SocialPlugin.SNS sns, string uid)
	{
		UpdateBattleList();
		
		StyleBattleInfo found = null;
		foreach (StyleBattleInfo battleInfo in mBattlesList)
		{
			if (battleInfo.sns == sns && battleInfo.uid == uid)
			{
				found = battleInfo;
				break;
			}
		}
		return found;
	}
	public bool CanGetBattleInfo(SocialPlugin.SNS sns, string uid)
	{
		bool canGetBattleInfo = false;
		StyleBattleInfo battleInfo = GetBattleInfo(sns, uid);
		if (battleInfo != null)
		{
			canGetBattleInfo = true;
		}
		return canGetBattleInfo;
	}
	/// <summary>
	/// An entry is added only when no unexpired entry exists, so repeated calls during the cooldown
	/// keep the original time.
	/// </summary>
	public void AddBattleInfo(SocialPlugin.SNS sns, string uid)
	{
		if (!CanGetBattleInfo(sns, uid))
		{
			StyleBattleInfo battleInfo = new StyleBattleInfo(sns, uid, Tools.GetCurrentTime());
			if(battleInfo != null)
			{
				mBattlesList.Add(battleInfo);
			}
		}
	}
	
	public bool IsBattleTimeElapsed(SocialPlugin.SNS sns, string uid)
	{
		// Because GetBattleInfo prunes first, a found entry is always younger than the interval.
		// For example, a battle 5 hours ago gives 5 < 24, so the result is false. With no entry
		// the result is true.
		bool canPlay = true;
		
		StyleBattleInfo battleInfo = GetBattleInfo(sns, uid);
		if (battleInfo != null)
		{
			DateTime currentDate = Tools.GetCurrentTime();
			DateTime battleDate = battleInfo.time;
			if ((currentDate - battleDate).TotalHours < battleIntervalInHours)
			{
				canPlay = false;
			}
		}
		
		return canPlay;
	}
	
	public void UpdateBattleList()
	{
		if (mBattlesList != null)
		{
			DateTime currentDate = Tools.GetCurrentTime();
			
			// Walks backwards so RemoveAt only shifts entries that were already visited. Null
			// entries are removed as well.
			int index = mBattlesList.Count;
			while (index > 0)
			{
				StyleBattleInfo battleInfo = mBattlesList[--index];
				if (battleInfo != null)
				{
					DateTime battleDate = battleInfo.time;
					if ((currentDate - battleDate).TotalHours >= battleIntervalInHours)
					{
						mBattlesList.RemoveAt(index);
					}
				}
				else
				{
					mBattlesList.RemoveAt(index);
				}
			}
		}
	}
}
