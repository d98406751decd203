using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("AdServer/AdServer")]
public class AdServer : MonoBehaviour
{
    // It's a singleton
    private static AdServer sInstance = null;

    /// <summary>
    /// Created on first use and kept across scene loads, so ShowAds and HideAds in any scene
    /// register with the same instance.
    /// </summary>
    public static AdServer Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("_AdServer");
                sInstance = go.AddComponent<AdServer>();
                DontDestroyOnLoad (go);
            }
            return sInstance;
        }
    }

    private List<ShowAds>		mShowAds 	= new List<ShowAds>();  // list of ads that want to show
    private List<HideAds>		mHideAds 	= new List<HideAds>();	// list of ads that want to hide

    /// <summary>
    /// Ignores duplicates, so a component that registers twice still counts once.
    /// </summary>
    public void Register(ShowAds showAds)
    {
        foreach (ShowAds reg in mShowAds)
        {
            if (reg == showAds) return;
        }
        mShowAds.Add(showAds);
    }

    public void Register(HideAds hideAds)
    {
        foreach (HideAds reg in mHideAds)
        {
            if (reg == hideAds) return;
        }
        mHideAds.Add(hideAds);
    }

    void Update()
    {
        // If the adserver script is disabled, we need to ensure it hides the ads
        if (enabled == false)
        {
            try
            {
                SocialPlugin.SNS_StopAds();
            }
            catch
            {
            }
            return;
        }

        int countShow = 0;  //  so object con hoat dong trong script ShowAds, bien show sang man hinh ads banner
        int countHide = 0;  // so object con hoat dong trong script HideAds, bien an man hinh ads banner
        // Removing at i without stepping back skips the next entry this frame; it is counted on a
        // later frame.
        for (int i = 0; i < mShowAds.Count; ++i)
        {
            ShowAds reg = mShowAds[i];
            if (reg == null)
            {
                mShowAds.RemoveAt(i);
            }
            else if (reg.gameObject.active)
            {
                ++countShow;
            }
        }

        for (int i = 0; i < mHideAds.Count; ++i)
        {
            HideAds reg = mHideAds[i];
            if (reg == null)
            {
                mHideAds.RemoveAt(i);
            }
            else if (reg.gameObject.active)
            {
                ++countHide;
            }
        }

        // The banner shows only while more active ShowAds than HideAds exist, no loading screen or
        // quest-complete screen is up, and the level-up UI exists and is not pushed.
        bool getShow = (countShow > countHide && LoadingScreen.Instance.stage == LoadingScreen.Stage.Ready && !QuestUIController.isCompletedScreenUp) && LevelUpUI.Instance != null ? !LevelUpUI.Instance.IsPushed() : false;
        
        // neu mat ket noi internet cung khong show quang cao
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
        	getShow = false;
        }
        
        //	không hiển thị ads banner màn hình setting, social panel, báo lổi kết nối
        if(GameObject.Find("SocialPanel") || SettingsMenuController.Instance.IsShowing())
        {
        	getShow = false;
        }
        if (WarningPopUp.Instance)
        {
	        getShow = getShow && !WarningPopUp.Instance.IsExitGame();
        }

        // Starts ads only when not already started, so start is not called every frame.
        if (getShow && !SocialPlugin.adsStarted && (PremiumStoreScript.Instance != null) && !PremiumStoreScript.Instance.IsVisible())
        {
            SocialPlugin.SNS_StartAds();
        }
        else if (!getShow && SocialPlugin.adsStarted && !SmartphoneUIController.Instance.IsNeedShowAds)
        {
            SocialPlugin.SNS_StopAds();
        }
    }
}
