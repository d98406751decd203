/*
 * Sets up the loading screen graphics when the object wakes. It starts the LANVONO social session
 * if it is not already logged in, shows the Korean icon only when the language is Korean and the
 * native library reports a Korean build, and hides the back-key lock sprite. Each frame it shows
 * the loading dots while LoadingScreen is past its default stage or the override is set.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class LoadingGraphicsController : MonoBehaviour
{
	public bool enableDots=false;
	public LoadingDots loadingDots;
	
	public UISprite iconKorean;
	public UISprite backKeyLocked;
	
	public UISprite loadingScreen;
	
	public Vector3 ipadScale;
	public Vector3 ipadPosition;
	
	
	/// <summary>
	/// Set from enableDots in Awake. EnableDots can later clear it or set it at runtime.
	/// </summary>
	bool mShowDotsOverride;
	
	[DllImport("androidcore")]
	private static extern bool UnityOS_isKoreanVersion();
	
	private bool updateBGSize = true;
	
	void Awake()
	{
		if(!SocialPlugin.SNS_IsLoggedIn(SocialPlugin.SNS.LANVONO))
		{
			SocialPlugin.SNS_InitSns(SocialPlugin.SNS.LANVONO);
		}
		
		
		if(iconKorean)
		{
			// Display the Korean icon if we are using Korean
			if(LocalizationText.Language == Languages.KO && UnityOS_isKoreanVersion())
			{
				iconKorean.enabled=true;
			}
			else
			{
				iconKorean.enabled=false;
			}
		}
		
		if(backKeyLocked)
		{
			backKeyLocked.enabled = false;
		}
		
		
		if(enableDots)
		{
			mShowDotsOverride = true;
		}
	}
	
	void OnAboutToLoadLevel()
	{
	}
	
	void Update()
	{
		if(null != LoadingScreen.Instance && loadingDots != null)
		{
			if(updateBGSize)
			{
				updateBGSize = false;
			}
			
			// With the override off, the dots follow the loading stage alone.
			if(LoadingScreen.Instance.stage != default(LoadingScreen.Stage) || mShowDotsOverride)
			{
				loadingDots.enabled = true;
			}
			else
			{
				loadingDots.enabled = false;
			}
		}
	}
	
	public void EnableDots(bool enable)
	{
		mShowDotsOverride = enable;
	}
}
