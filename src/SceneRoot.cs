/*
 * Keeps one scene-wide root reachable through a static instance, which Awake sets and OnDestroy or
 * Release clears. The root shows or hides the HUD at Start and tells HUDController the environment
 * name once that controller exists. It also picks followers for the scene: CheckForFollowers sizes
 * and shuffles a list copied from CharacterLoadController, and GetFollowerInShop hands them out
 * one per call until the chosen count runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// Root object for a scene.  Provides a centralized place for references inside a
// scene.  Also allows prefab detection on the editor by some object to determine how
// this scene needs to be setup.
[AddComponentMenu("Game/Scene Root")]
public class SceneRoot : MonoBehaviour
{
    // Singleton access
    static SceneRoot mRoot = null;
    public static SceneRoot instance { get { return mRoot; } }
    public static bool isPresent { get { return mRoot != null; } }
    public MergeSkinnedMesh.TextureRes textureRes;
    public bool allowMeshMerging = true;
    public bool showHUD = true;
    public bool allowWelcomeScreen = true;
    public bool showPauseMenu = true;

    // The name of the current environment
    public string environmentName = string.Empty;

    public int followersToSpawn = 0;
    public int currentFollower = 0;

    private bool mNotifiedHUD = false;
    public bool checkFollowers = true;
    List<CharacterInformation> allFollowersInformation = new List<CharacterInformation>(0);

    public bool HUDSet() { return mNotifiedHUD; }

    // Release ourselves
    public static void Release()
    {
        if (mRoot != null)
        {
            DestroyImmediate(mRoot.gameObject);
            mRoot = null;
        }
    }

    private void Awake()
    {
        // The last root to wake replaces any earlier one.
        mRoot = this;
    }

    private void OnDestroy()
    {
        if (mRoot == this)
        {
            mRoot = null;
        }
    }

    private void Start()
    {
        HUDRoot.Show(showHUD);
    }

    public void CheckForFollowers()
    {
        if (!this.checkFollowers)
        {
            return;
        }

        followersToSpawn = 0;
        currentFollower = 0;
        allFollowersInformation.Clear();
        int interestingRoot = 0;
        // Starting at -1 makes the total one less than the number of matches. At least three
        // matching NPCs are needed to pass the check below, and seven matches allow three
        // followers.
        interestingRoot = -1;
        Transform t = base.gameObject.transform;

        // Only direct children of the _NPCs child are checked, and the name match is
        // case-sensitive.
        foreach (Transform child in t)
        {
            if (child.name.Equals("_NPCs"))
            {

                Transform children = child;
                foreach (Transform curr in children)
                {
                    if (curr.name.Contains("RANDOMNPCGIRL"))
                    {
                        interestingRoot++;
                    }
                }
             }
        }
        if (interestingRoot < 2)
        {
            return;
        }
        int maxFollowers = interestingRoot / 2;
        //get a list of all of our followers, shuffle

        lock (CharacterLoadController.FollowerCharacterInfoLock)
        {
            // The dictionary values are copied while holding CharacterLoadController's lock; the
            // shuffle later works on this local copy, outside the lock.
            Dictionary<string, CharacterInformation>.ValueCollection c = CharacterLoadController.FollowerCharacterInfo.Values;

            foreach (var v in c)
            {
                allFollowersInformation.Add(v);
            }
        }
        
        int numFollowers = Math.Min(maxFollowers, allFollowersInformation.Count);
        
        if (numFollowers > 0)
        {
            Utils.Shuffle<CharacterInformation>(this.allFollowersInformation);
            followersToSpawn = numFollowers;
            // Checking stops only after followers were chosen; if none were available, the next
            // call tries again.
            this.checkFollowers = false;
        }
    }

    /// <summary>
    /// Returns the shuffled followers in order, then null once followersToSpawn reaches zero;
    /// CheckForFollowers resets both counters.
    /// </summary>
    public CharacterInformation GetFollowerInShop()
    {
        if (followersToSpawn > 0)
        {
            followersToSpawn--;
            return allFollowersInformation[currentFollower++];
        }

        return null;
    }

    private void Update()
    {
        if (!mNotifiedHUD && HUDController.Instance != null)
        {
            if (PlayerStats.Instance != null)
            {
                // The placeholder is replaced only if PlayerStats exists on the frame
                // HUDController first appears.
                environmentName = environmentName.Replace("<Player>", PlayerStats.Instance.name);
            }

            HUDController.Instance.OnSceneLoaded(environmentName);
            mNotifiedHUD = true;
        }
    }
}
