/*
 * Manages downloadable content packs for a Unity game. It builds a shared list of pack records
 * from local bundle files and from a remote pack list, downloads and unzips pending packs one at a
 * time from the per-frame Update, and serves textures, prefabs and text assets out of those packs
 * by name. Each record carries a sorted per-type name index, read from a sibling "_content" file,
 * which lookups binary-search before opening the bundle. Start loads the local packs and decides
 * whether the user is blocked. Update then steps through config fetch, pack list, pack choice, and
 * the LoadAsset, OnUnzip, OnNewPacksAdd, OnGetDLC chain. Static flags, the shared m_DLCList and
 * m_currentLoadingBundle carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[AddComponentMenu("Game/DLC Downloader")]
public class DLCDownloader : MonoBehaviour
{
    /// <summary>
    /// Stores the component as the static singleton that Instance returns; a later construction
    /// replaces the stored reference.
    /// </summary>
    private DLCDownloader()
    {
        mInstance = this;
    }

    ////////////////////////////
    /// Nested types BEGINNING
    /// ////////////////////////
    public class DLCPackInfo
    {
        /// <summary>
        /// For packs from the remote list this is the download URL; for packs found on disk it is
        /// the local file path. Bundle lookups use only its file name without extension, resolved
        /// under DLCPath.
        /// </summary>
        public string downloadPath;
        public string gameObjectName;
        /// <summary>
        /// Packs whose name or URL contains the HD separator are made optional. Update always
        /// prefers a pending mandatory pack over an optional one when choosing what to download
        /// next.
        /// </summary>
        public bool mandatory = true;
        /// <summary>
        /// Maps a Unity type name such as "UnityEngine.Texture2D" to the object names in the
        /// bundle. The lists are sorted by ReadDlcContentFromStream so the lookup methods can use
        /// BinarySearch.
        /// </summary>
        public Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
        /// <summary>
        /// Set for every pack taken from the remote list. Cleared when Update picks the pack, and
        /// set again by OnGetDLC when the load fails, so the pack is retried in a later round.
        /// </summary>
        public bool needToDownload;
        /// <summary>
        /// Holds the bundle opened by the most recent lookup. Each lookup calls Unload(false) right
        /// after loading, which releases the bundle but keeps the loaded objects alive.
        /// </summary>
        public AssetBundle asset;
        /// <summary>
        /// True from the start of LoadAsset until unzip succeeds or OnGetDLC reports a failure.
        /// Update does not start another pack while any record has this set.
        /// </summary>
        public bool isDownloading;
        /// <summary>
        /// Set only after a successful unzip; counted as done by the progress percentage.
        /// </summary>
        public bool isUnzipped;
        /// <summary>
        /// Set by OnGetDLC on success and by OnNewPacksAdd for newly unpacked packs. Update waits
        /// for the current pack to reach this state before it starts the next one.
        /// </summary>
        public bool finishedLoading;
    }
    public delegate void OnGetDLCListCallback(DLCPackInfo bandle);
    /// <summary>
    /// Receives true when mandatory packs are still to be fetched or the check could not complete,
    /// and false when there is nothing new to load.
    /// </summary>
    public delegate void OnGetNewDLCCallback(bool isHave);
    /// /////////////////////////
    /// Nested types END
    /// /////////////////////////

    private static long DLCQueryPeriodSeconds = 3600;
    /// <summary>
    /// Seconds assumed per pack when pacing the smoothed progress. The pacing period is time / 100
    /// * pack count, e.g. 5 / 100 * 4 packs = 0.2 s per extra percent.
    /// </summary>
    private const float ApproximateSDPackLoadingTime = 5f;
    private const float ApproximateHDPackLoadingTime = 20f;
   
    /// <summary>
    /// STATIC 
    /// </summary>
    private static string m_dlcPath = null;
    /// <summary>
    /// Resolved from the native layer on first access and then cached. Unpacked bundles, "_content"
    /// indexes, the tmp folder, dlc_version and packs_list all live under it.
    /// </summary>
    public static string DLCPath
    {
        get
        {
            if (m_dlcPath == null)
            {
                m_dlcPath = NativeUtils.GetLoadedAssetsPath();                
            }
            return m_dlcPath;
        }
    }
    /// <summary>
    /// These separators are matched with Contains against file names and URLs. HD and SD select
    /// packs by device class, SINGLE and SPLITTED select the packaging by BLockUser, and
    /// LOCALIZATION moves a pack to the front of the list.
    /// </summary>
    public static string SeparatorHD = "_HD";
    public static string SeparatorSD = "_SD";
    public static string SeparatorSINGLE = "_SINGLE";
    public static string SeparatorSPLITTED = "_SPLITTED";
    public static string SeparatorLOCALIZATION = "_LOCALIZATION";

    private static DLCDownloader mInstance = null; //< singlton DLCDownloader 
    public static DLCDownloader Instance { get { return mInstance; } }

    /// STATIC END

    public static bool IsDLCDownloaded = false;
    /// <summary>
    /// Set in Start for old profiles, or profiles whose clothes are not all found in the item data.
    /// While set, the loading screen shows a percentage, unzipping runs synchronously, SINGLE packs
    /// are used, and failures restart the round at once.
    /// </summary>
    public static bool BLockUser = false;
    /// <summary>
    /// Defaults to true. In that case Start and Update only clear CanDownloadDLC and return, so
    /// none of the download logic runs until something sets this false.
    /// </summary>
    public static bool NoDLCMode = true;
    public static bool IsNPCSpawned = false;

    /// <summary>
    /// UTC time when the last round ended or failed. It stays null until then, which Update uses on
    /// the "_Start" scene to trigger the first round.
    /// </summary>
    private static DateTime? LastDLCQuery = null;

    public static bool LoadedLocalDLC = false;

    /// <summary>
    /// One-shot callbacks: each is invoked at most once and then cleared, and a new registration
    /// replaces a pending one.
    /// </summary>
    private static OnGetNewDLCCallback m_DoWeHaveNewDLCCallback = null;
    private static Action m_StartDownloadDLCCallback = null;
    private static Action m_FinishDownloadDLCCallback = null;
    /// <summary>
    /// The single pack in flight. LoadAsset, OnUnzip and OnGetDLC all act on this reference, so
    /// only one pack downloads at a time.
    /// </summary>
    private static DLCPackInfo m_currentLoadingBundle = null;

    public static bool CheatMode = false;


    private static bool m_canDownloadDlc;

    /// <summary>
    /// Master switch for a download round: while it is true Update runs the config, list and
    /// download steps, and while it is false Update runs its idle branch.
    /// </summary>
    public static bool CanDownloadDLC
    {
        get { return m_canDownloadDlc; }
        set { m_canDownloadDlc = value; }
    }

    /// <summary>
    /// Text object on the loading screen; Start looks it up by name when it has not been assigned.
    /// </summary>
    public GameObject LoadingScript;

    private LocalizeSpriteText scriptLoadingText = null;
	

    // all DLCs pools.
    private static Dictionary<string, UnityEngine.Texture2D> mDLCTexturePool = new Dictionary<string, UnityEngine.Texture2D>();
    private static object lockerDLCList = new object();
    /// <summary>
    /// The order of this list is its priority: the localization pack comes first, then the
    /// device-class packs, then the rest. Texture and text lookups return the first pack that
    /// matches.
    /// </summary>
    public static List<DLCPackInfo> m_DLCList = new List<DLCPackInfo>();

    private static bool m_isHiEndDevice = false;

    /// <summary>
    /// Target path of the latest unzip, read later by OnFinishDownload.
    /// </summary>
    private static string m_unzippedBundleFullPath = string.Empty;
    private static bool m_assetIsDownloadingNow = false;

    /// <summary>
    /// True once the remote pack list has been processed or has failed. Together with LoadingConfig
    /// it keeps Update from requesting the config twice.
    /// </summary>
    private static bool LoadedPackList { get; set; }

    private List<int> ItemsInDLC = null;
    private List<int> NonDLCItems = null;

    private static bool m_NoInternetMode = false;
    /// <summary>
    /// Timer for polling connectivity. Worked trace: the counter jumps from 0 to 2, grows by
    /// deltaTime, and is checked once it passes 10, so reachability is tested roughly every 8
    /// seconds.
    /// </summary>
    private static float m_NoInternetCounter = 0.0f;

    /// <summary>
    /// Set after a blocked user's local packs are reloaded, so clothes are worn again on a later
    /// frame outside the database refresh.
    /// </summary>
    private static bool m_WearPlayerNextFrame = false;
    private static bool m_RefreshDataNextFrame = false;
    /// <summary>
    /// Set once a round has no pending mandatory pack; ForceDLCRequest resets it.
    /// </summary>
    private static bool m_MandatoryDLCDownloaded = false;

    private static bool LoadingConfig { get; set; }
    /// <summary>
    /// Number of packs still pending after the pack list was read. It is the denominator of every
    /// progress percentage.
    /// </summary>
    private static int LoadingPacksNum { get; set; }
    public static bool NeedUpdateDatabaseInfo { get; set; }

    /// <summary>
    /// Smoothing state for the progress bar. The coefficient is extra percent added on top of the
    /// real unzipped share; it grows by one each time the counter passes the update period during a
    /// download.
    /// </summary>
    private static int m_smoothDLCCoef = 0;
    private static float m_smoothDLCUpdatePeriod = 0;
    private static float m_smoothCounter = 0;

    private static bool m_IsDLCStartedDonload = false;

    private static bool m_showWaitHDToDownload = false;

    /// <summary>
    /// Destroys every cached texture and empties the pool, so textures handed out earlier from the
    /// pool become destroyed objects.
    /// </summary>
    public static void ClearTexturePool()
    {
        foreach (var tex in mDLCTexturePool)
        {
            if (tex.Value != null)
            {
                Destroy(tex.Value);
            }
        }
        mDLCTexturePool.Clear();
    }
	
	public static AssetBundle GetAssetFromPath(string path)
	{
        path = Path.Combine(DLCPath, Path.GetFileNameWithoutExtension(path));
		AssetBundle asset = AssetBundle.CreateFromFile(path);
		if (asset == null)
		{
			string assetBundlePath = path.Replace("file:///", string.Empty);
			asset = AssetBundle.CreateFromFile(assetBundlePath);
			if (asset == null)
			{
				NativeUtils.NativeLog(string.Format("[DLC] Failed to load {0} from asset bundle\n", path));
			}
		}
		return asset;
	}

    /// <summary>
    /// Walks the packs in priority order, binary-searching each pack's sorted Texture2D names. The
    /// first pack that lists the name and whose bundle opens supplies the texture, and the loop
    /// stops there. Returns null when no pack lists the name.
    /// </summary>
    public static Texture2D GetFromDLCTexure(string textureName, bool isEnvir = false)
    {
        Texture2D result = null;
        lock (lockerDLCList)
        {
            foreach (DLCDownloader.DLCPackInfo bundle in m_DLCList)
            {
                if (!bundle.data.ContainsKey("UnityEngine.Texture2D"))
                    continue;
                int index = bundle.data["UnityEngine.Texture2D"].BinarySearch(textureName);

                {
                    string path = bundle.downloadPath;
                    if (isEnvir)
                    {
                        // The pool is checked only inside the loop, so a cached texture is
                        // returned only once some pack with a Texture2D index is reached.
                        if (mDLCTexturePool.ContainsKey(textureName))
                        {
                            return mDLCTexturePool[textureName];
                        }
                    }
                    if (index >= 0)
                    {
                        bundle.asset = GetAssetFromPath(path);
						if (bundle.asset != null)
						{
	                        result = bundle.asset.Load(textureName, typeof(Texture2D)) as Texture2D;
	                        bundle.asset.Unload(false);
	                        if (isEnvir)
	                        {
	                            mDLCTexturePool[textureName] = result;
	                        }
	                        NativeUtils.NativeLog("Load resource: " + textureName);
	                        if (result == null)
	                        {
	                            NativeUtils.NativeLog("Get NULL texture from DLC :" + textureName);
	                        }
	                        // The loop stops only after a bundle actually opened; if a listed
	                        // pack's file fails to open, the later packs are still tried.
	                        break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike the texture and text lookups, this collects the prefab from every pack that lists it,
    /// in priority order, so callers can receive several variants. An empty pack list is rebuilt
    /// from local files first; the nested lock taken there is on the same thread, which Monitor
    /// allows.
    /// </summary>
    public static List<GameObject> GetFromDLCPref(string prefarbName)
    {
        lock (lockerDLCList)
        {
            if (m_DLCList.Count == 0)
            {
                LoadMainDataDLC();
            }
            List<GameObject> retValue = new List<GameObject>();
            foreach (DLCPackInfo bundle in m_DLCList)
            {
                if (!bundle.data.ContainsKey("UnityEngine.GameObject"))
                    continue;
                int index = bundle.data["UnityEngine.GameObject"].BinarySearch(prefarbName);

                {
                    if (index >= 0)
                    {
                        bundle.asset = GetAssetFromPath(bundle.downloadPath);
                        if (bundle.asset != null)
                        {
                            GameObject prefab = bundle.asset.Load(prefarbName, typeof(GameObject)) as GameObject;
                            if (prefab != null)
                            {
                                retValue.Add(prefab);
                            }
                            bundle.asset.Unload(false);
                        }
                    }
                }
            }
            return retValue;
        }
    }

    /// <summary>
    /// Returns the text asset from the first pack that lists the name and whose bundle opens, or
    /// null.
    /// </summary>
    public static TextAsset GetFromDLCText(string textName)
    {
        TextAsset result = null;
        lock (lockerDLCList)
        {
            foreach (DLCPackInfo bundle in m_DLCList)
            {
                if (!bundle.data.ContainsKey("UnityEngine.TextAsset"))
                    continue;

                int index = bundle.data["UnityEngine.TextAsset"].BinarySearch(textName);

                {
                    if (index >= 0)
                    {
                        bundle.asset = GetAssetFromPath(bundle.downloadPath);
						if (bundle.asset != null)
						{
	                        result = bundle.asset.Load(textName, typeof(TextAsset)) as TextAsset;
	                        bundle.asset.Unload(false);
	                        Debug.Log("Load resource: " + textName);
	                        break;
						}
                    }
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Concatenates, in list order and with no separator, the text stored in each pack under dbName
    /// or under dbName_packName. E.g. "StatsClothes" in one pack plus "StatsClothes_clothes_SD" in
    /// pack clothes_SD. Returns an empty string when no pack has either name.
    /// </summary>
    public static string GetCompiledDLCTextAsSingleBlock(string dbName)
    {
        string compilledText = string.Empty;
        TextAsset result = null;
        lock (lockerDLCList)
        {
            foreach (DLCPackInfo bundle in m_DLCList)
            {
                if (!bundle.data.ContainsKey("UnityEngine.TextAsset"))
                    continue;

                int index = bundle.data["UnityEngine.TextAsset"].BinarySearch(dbName);
                if (index < 0) 
                {
                    // Falls back to the pack-specific name, built from the pack's file name
                    // without extension.
                    index = bundle.data["UnityEngine.TextAsset"].BinarySearch(dbName + "_" + Path.GetFileNameWithoutExtension(bundle.downloadPath));
                }

                {
                    if (index >= 0)
                    {
                        bundle.asset = GetAssetFromPath(bundle.downloadPath);
						if (bundle.asset != null)
						{
	                        result = bundle.asset.Load(dbName, typeof(TextAsset)) as TextAsset;
	                        if (result == null)
	                        {
	                            result = bundle.asset.Load(dbName + "_" + Path.GetFileNameWithoutExtension(bundle.downloadPath), typeof(TextAsset)) as TextAsset;
	                        }
	                        Debug.Log("Load resource: " + dbName);
	                        if (result != null)
	                        {
	                            compilledText += result.text;
	                        }
	                        bundle.asset.Unload(false);
						}
                    }
                }
            }
        }
        return compilledText;
    }

    public void ClickCancelDLCPopupButton()
    {
        FashionistaEventTracker.Instance.RegisterEvent("Clicks", 57);
    }

    /// <summary>
    /// Popup button handler: records the cancel click, then asks the singleton to start a download.
    /// </summary>
    public void ClickCancelDLCPopupButtonStartDLCDownload()
    {
        ClickCancelDLCPopupButton();
        Instance.ConfirmDownloadDLC();
    }

    /// <summary>
    /// With internet and no round running, rebuilds the local pack list and forces a new remote
    /// round; a round that is already running is left alone. Without internet it only shows a
    /// warning popup.
    /// </summary>
    public void ConfirmDownloadDLC()
    {

        if (GetInternetReachability() == true)
        {
            if (!CanDownloadDLC)
            {                
                LoadedLocalDLC = false;
                LoadMainDataDLC();
                ForceDLCRequest();
            }
        }
        else
        {
            WarningPopUp.ShowOneButton(LocalizationText.GetText("SOME_EXTRA_NETWORKING_TEXT_01"), LocalizationText.GetText("EXTRA_TEXT_174"), LocalizationText.GetText("GLOBAL_OK"));
        }
        
    }

    /// <summary>
    /// A download that collided with an existing file was unzipped to name.new. Each such file is
    /// renamed by dropping the last four characters, replacing the older file.
    /// </summary>
    static void ProcessNewDLC()
    {       
        string [] files = Directory.GetFiles(DLCPath);        
        foreach (string f in files)
        {
            if (f.Contains(".new"))
            { 
                MoveFileWithOverwrite(f, f.Substring(0, f.Length - 4));
            }
        }       
    }

    /// <summary>
    /// Gathers candidate main-pack files: the exact name, then numbered variants name0, name1 and
    /// so on up to the first missing number. It searches first beside the app's data folder, with
    /// "Data" replaced by "DLCMain", and then in DLCPath/tmp. The logged count includes any entries
    /// already in outList.
    /// </summary>
    static void addMainDlc(string mainDLCName, List<string> outList)
    {
        string path = Path.Combine(Application.dataPath.Replace("Data", "DLCMain"), mainDLCName);
        // add all versions from app DLC or global DLC folder. we will filter the list late
        if (File.Exists(path))
        {
            outList.Add(path);
        }
        for (int i = 0; File.Exists(path + i); i++)
        {
            outList.Add(path + i);
        }
        // if file in "tmp" folder is a copy of  our DLC, we will overwrite it when needed
        path = Path.Combine(DLCPath, "tmp");
        path = Path.Combine(path, mainDLCName);
        if (File.Exists(path))
        {
            outList.Add(path);
        }
        else
        {
            NativeUtils.NativeLog("No DLC in path: " + path);
        }
        for (int i = 0; File.Exists(path + i); i++)
        {
            outList.Add(path + i);
        }
        NativeUtils.NativeLog("addMainDlc:: Added " + outList.Count + " local dlcs");
    }

    private static List<string> GetMainBundlePaths()
    {
        List<string> result = new List<string>();
        
        return result;
    }

    // To avoid gigantic updates, we want to at first check if we want it. Don't let user download 200 mbytes of update for 20 kilobytes of DB updates
    private static void UpdateMainDLC()
    {
        // we should compare our main DLC version with the current app version to download just main DLC, not a whole cloth database
        string versionFilePath = Path.Combine(DLCPath, "dlc_version");
        // The versions are compared as strings: an update happens when the current app version
        // sorts after the stored one, e.g. "2.1" after "2.0", or when no version file exists yet.
        bool updateMainDLC = false;
        if (File.Exists(versionFilePath))
        {
            using (var reader = new StreamReader(versionFilePath))
            {
                string dlcVersion = reader.ReadLine();
                string currentVersion = VersionNumber.Instance.GetVersion();
                if (currentVersion.CompareTo(dlcVersion) > 0)
                {
                    updateMainDLC = true;
                }
            }
        }
        else
        {
            updateMainDLC = true;
        }
        NativeUtils.NativeLog("UpdateMainDLC:: Need update main DLC: " + updateMainDLC.ToString());
        if (!updateMainDLC)
            return;
        
        List<string> zippedBundlePaths = GetMainBundlePaths();

        string zipTmpPath = Path.Combine(DLCPath, "tmp");
        // create tmp folder if needed		
		if (!Directory.Exists(zipTmpPath))
		{
			Directory.CreateDirectory(zipTmpPath);			
		}
		
        foreach (string path in zippedBundlePaths) 
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) 
            {
                List<String> bundlesUnzipped = new List<string>();
                // Each archive is unzipped into tmp/<name>. Every reported entry is then moved
                // into DLCPath by file name; when no entry list comes back, the archive's own name
                // is moved instead.
                ZipUnpacker.UnzipSync(stream, Path.Combine(zipTmpPath, Path.GetFileNameWithoutExtension(path)), null, null, bundlesUnzipped);
                if (bundlesUnzipped != null)
                {
                    foreach (string s in bundlesUnzipped)
                    {
                        NativeUtils.NativeLog("Move unzipped file " + Path.Combine(zipTmpPath, Path.GetFileNameWithoutExtension(s)) + "to " + Path.Combine(DLCPath, Path.GetFileNameWithoutExtension(s)));
                        MoveFileWithOverwrite(Path.Combine(zipTmpPath, Path.GetFileNameWithoutExtension(s)), Path.Combine(DLCPath, Path.GetFileNameWithoutExtension(s)));
                    }
                }
                else 
                {
                    NativeUtils.NativeLog("Move unzipped file " + Path.Combine(zipTmpPath, Path.GetFileNameWithoutExtension(path)) + "to " + Path.Combine(DLCPath, Path.GetFileNameWithoutExtension(path)));
                    MoveFileWithOverwrite(Path.Combine(zipTmpPath, Path.GetFileNameWithoutExtension(path)), Path.Combine(DLCPath, Path.GetFileNameWithoutExtension(path)));
                }
            }
            // Copies the pack's "_content" index next to the bundle, overwriting; a missing index
            // is ignored by the empty catch.
            try
            {
                File.Copy(path + "_content", Path.Combine(DLCPath, Path.GetFileName(path)) + "_content", true);
            }
            catch
            {
            }
        }
        // Records the current version so later launches skip this work until the app version
        // changes.
        using (var writer = new StreamWriter(versionFilePath, false))
        {
            writer.WriteLine(VersionNumber.Instance.GetVersion());
        }
    }

    /// <summary>
    /// Loads local DLC, that cames with the game.
    /// </summary>
    public static void LoadLocalDLC()
    {
        // Builds pack records from local files: it creates DLCPath, applies the main update,
        // promotes ".new" files, then scans DLCPath. This order means the scan sees the final file
        // names.
        if (!Directory.Exists(DLCPath))
        {            
           Directory.CreateDirectory(DLCPath);
        }
		
       NativeUtils.NativeLog("Loading local dlc\n");
        // check if new version database is available
        UpdateMainDLC();
        NativeUtils.NativeLog("Updated main dlc\n");
        ProcessNewDLC();
        NativeUtils.NativeLog("Processed new dlc\n");
        List<DLCPackInfo> hdDLCList = new List<DLCPackInfo>();
        float before = (float)DateTime.Now.Millisecond;
        foreach (string f in Directory.GetFiles(DLCPath))
        {
            // Only bundles with an index are used: DLCPath/clothes_SD is kept only if
            // clothes_SD_content exists, and the index files themselves are skipped.
            if (f.Contains("_content") || !File.Exists(f + "_content"))
                continue;

            NativeUtils.NativeLog(string.Format("Processing pack {0}\n", f));
            DLCPackInfo pack = new DLCPackInfo();
            FileStream fileStream = new FileStream(f + "_content", FileMode.Open, FileAccess.Read);

            pack.data = ReadDlcContentFromStream(fileStream);
            fileStream.Close();
            pack.downloadPath = f;

            string name = Path.GetFileNameWithoutExtension(f);
            // On high-end devices SD packs are dropped and HD packs are made optional and
            // collected for the front. On other devices HD packs are dropped. Packs with neither
            // separator are appended in directory order.
            bool isHD = Tools.IsHighEndDevice();            
            if (isHD)
            {
                if (name.Contains(SeparatorSD))
                {
                    continue;
                }
                else if (name.Contains(SeparatorHD))
                {
                    pack.mandatory = false;
                    hdDLCList.Add(pack);
                    continue;
                }
            }
            else if (name.Contains(SeparatorHD))
            {
                continue;
            }

            lock (lockerDLCList)
            {
                m_DLCList.Add(pack);
            }
        }
        float after = (float)DateTime.Now.Millisecond;
        float diff = after - before;
        if (Tools.IsHighEndDevice())
        {
            // Puts the HD packs ahead of all others so lookups find their higher-quality assets
            // first.
            m_DLCList.InsertRange(0, hdDLCList);
        }
		
	}

    /// <summary>
    /// Moves file from one location to another overwriting if the last one exists
    /// </summary>
    /// <param name="src">from</param>
    /// <param name="dst">to</param>
    private static void MoveFileWithOverwrite(string src, string dst)
    {
        // The destination is deleted first because File.Move throws when the target file already
        // exists.
        if (File.Exists(dst))
        {
            File.Delete(dst);
        }
        File.Move(src, dst);
    }

    /// <summary>
    /// Checks for new DLCs
    /// </summary>
    public static void DoWeHaveNewDLCAsync(OnGetNewDLCCallback callback)
    {
        // Stores the callback, replacing any pending one, and starts a round if none is running.
        // The answer arrives later from Update or OnConfigLoadedFail.
        m_DoWeHaveNewDLCCallback = callback;
        if (!CanDownloadDLC)
        {
            ForceDLCRequest();
        }
    }

    /// <summary>
    /// Registered by OnGetPackList. Update fires the start callback when it starts the first pack,
    /// and fires the finish callback at round end only after the start callback has been consumed.
    /// </summary>
    public static void TrackDLCDownloadingAsync(Action onStartDownloadDLC, Action onFinishDownloadDLC)
    {
        m_StartDownloadDLCCallback = onStartDownloadDLC;
        m_FinishDownloadDLCCallback = onFinishDownloadDLC;
    }

    /// <summary>
    /// Marks the download as started, reports the current percentage to the event tracker, and
    /// turns on the wait flag.
    /// </summary>
    public static void OnStartDownloadDLC()
    {
        m_IsDLCStartedDonload = true;
        FashionistaEventTracker.Instance.RegisterEvent("DLC Status", "UPD3", 0, GetPercentDLCDownload());
        m_showWaitHDToDownload = true;
    }

    public static void OnFinishDownloadDLC()
    {
        m_IsDLCStartedDonload = false;
        FashionistaEventTracker.Instance.RegisterEvent("DLC Status", "UPD3", 5, 100);
    }

    /// <summary>
    /// Integer share of unzipped packs over LoadingPacksNum; e.g. 2 unzipped of 3 pending gives 200
    /// / 3 = 66.
    /// </summary>
    private static int GetPercentDLCDownload()
    {
        int percent = 0;
        lock (lockerDLCList)
        {
            if (m_DLCList.Count > 0)
            {
                int unzipped = 0;
                foreach (DLCPackInfo pack in m_DLCList)
                {
                    if (pack.isUnzipped)
                    {
                        unzipped++;
                    }
                }
                percent = Convert.ToInt32(unzipped * 100 / LoadingPacksNum);
            }
        }
        return percent;
    }


    /// <summary>
    /// DLC Loading started
    /// </summary>
    protected void OnConfigLoaded()
    {
        // Once the config is loaded, fetches the asset list in a coroutine and hands it to
        // OnGetPackList.
        NativeUtils.NativeLog("DLC Config loaded\n");
        StartCoroutine(FederationManagerUnity.LoadAssetList(new Action<List<string>>(OnGetPackList)));
    }

    /// <summary>
    /// Marks the list as loaded with nothing pending, so the next Update ends the round and starts
    /// the retry timer. For blocked users it resets to the config step instead, so Update requests
    /// the config again on the next frame. A pending new-DLC query is answered true.
    /// </summary>
    protected void OnConfigLoadedFail()
    {
        NativeUtils.NativeLog("DLC Config loading failed with error: " + FederationManagerUnity.EventCurrent);
        LoadingConfig = false;
        LoadedPackList = true;
        LoadingPacksNum = 0;
		
        if (BLockUser)
        {
            CanDownloadDLC = true;
            LoadedPackList = false;
            LoadingConfig = false;			
        }
        if (m_DoWeHaveNewDLCCallback != null)
        {
            m_DoWeHaveNewDLCCallback(true);
            m_DoWeHaveNewDLCCallback = null;
        }
    }

    /// <summary>
    /// receives all DLC packs list
    /// </summary>
    protected void OnGetPackList(List<string> assetURLList)
    {
        // A null list is treated like a config failure.
        if (assetURLList == null)
        {
            OnConfigLoadedFail();
            return;
        }
        NativeUtils.NativeLog("On get pack list num: " + assetURLList.Count);
        List<DLCPackInfo> hdDLCList = new List<DLCPackInfo>();
        string separatorToSearch = Tools.IsHighEndDevice() ? SeparatorHD : SeparatorSD;
        string oppositeDeviceSeparator = !Tools.IsHighEndDevice() ? SeparatorHD : SeparatorSD;

        DLCPackInfo pack_localization = null;

        // Non-blocked users drop SINGLE variants and blocked users drop SPLITTED variants, so each
        // user gets only one packaging.
        if (!BLockUser)
        {
            assetURLList.RemoveAll(item => item.Contains(SeparatorSINGLE));
        }
        else
        {
            assetURLList.RemoveAll(item => item.Contains(SeparatorSPLITTED));
        }

        foreach (var url in assetURLList)
        {
            // Skips index URLs and packs for the other device class; e.g. on a non-high-end device
            // "_SD" is searched and any URL with "_HD" is skipped.
            if (url.Contains("_content") || url.Contains(oppositeDeviceSeparator))
                continue;

            DLCPackInfo pack = new DLCPackInfo();
            pack.downloadPath = url;
            pack.needToDownload = true;

            //HD DLC pack is additional
            if (url.Contains(SeparatorHD))
            {
                pack.mandatory = false;
            }

            // The localization pack is held back and inserted at the very front after the loop.
            if (url.Contains(SeparatorLOCALIZATION))
            {//Move to front = localization always load first
                pack_localization = pack;
                continue;
            }
            // Packs carrying this device's separator, which is SD on non-high-end devices, go into
            // hdDLCList for the front; all other packs are appended after the local records
            // already in the list.
            List<DLCPackInfo> lst = url.Contains(separatorToSearch) ? hdDLCList : m_DLCList;
            lst.Add(pack);
        }

        // remove objects from opossite HD group
        assetURLList.RemoveAll(item => item.Contains(oppositeDeviceSeparator));

        lock (lockerDLCList)
        {
            m_DLCList.InsertRange(0, hdDLCList);
        }
        if (pack_localization != null)
        {
            lock (lockerDLCList)
            {
                m_DLCList.Insert(0, pack_localization);
            }
        }
        LoadedPackList = true;
        LoadingConfig = false;
        LoadingPacksNum = 0;
        // Counts pending packs across the whole list, including local records, to give the
        // progress denominator.
        lock (lockerDLCList)
        {
            foreach (var pack in m_DLCList)
            {
                if (pack.isDownloading || pack.needToDownload)
                {
                    LoadingPacksNum++;
                }
            }
        }
        TrackDLCDownloadingAsync(OnStartDownloadDLC, OnFinishDownloadDLC);
    }

    /// <summary>
    /// Final step for the current pack. On failure the pack is queued again, the round stops, and
    /// LastDLCQuery starts the hourly retry; blocked users instead restart the config step at once.
    /// On success the pack's file name is appended to packs_list and finishedLoading lets Update
    /// pick the next pack.
    /// </summary>
    protected static void OnGetDLC(bool isSuccess)
    {
        NativeUtils.NativeLog("OnGetDLC: " + Path.GetFileNameWithoutExtension(m_currentLoadingBundle.downloadPath) + " is finishLoading: " + isSuccess);
        m_currentLoadingBundle.isDownloading = false;

        if (!isSuccess)
        {
            NativeUtils.NativeLog("Bundle pack_listwasn't fully loaded\n");
            m_currentLoadingBundle.needToDownload = true;
            CanDownloadDLC = false;
            LoadedPackList = false;

            LastDLCQuery = DateTime.UtcNow;
            if (BLockUser)
            {
                NativeUtils.NativeLog("Fail to load DLC pack. Try redownload DLC");
                CanDownloadDLC = true;
                LoadedPackList = false;
                LoadingConfig = false;
            }
            m_currentLoadingBundle.finishedLoading = false;
            FashionistaEventTracker.Instance.RegisterEvent("DLC Status", "UPD3", 4, GetPercentDLCDownload());
        }
        else
        {
            // add downloaded pack to packs_listFile
            string packFilePath = Path.Combine(DLCPath, "packs_list");
            if (!File.Exists(packFilePath))
            {
				File.Create(packFilePath).Close();
            }

            FileStream fileStream = new FileStream(packFilePath, FileMode.Append);
            StreamWriter sw = new StreamWriter(fileStream);

            string unpackedFileName = Path.GetFileNameWithoutExtension(m_currentLoadingBundle.downloadPath);
            sw.WriteLine(unpackedFileName);
            sw.Flush();

            sw.Close();

            sw.Close();
            // finishedLoading is set only after packs_list has been written.
            m_currentLoadingBundle.finishedLoading = true;
        }
    }

    /// <summary>
    /// Stops downloading, empties the list and rebuilds it from local files. Remote records and
    /// their flags are discarded, so callers that want remote packs follow this with
    /// ForceDLCRequest.
    /// </summary>
    public static void LoadMainDataDLC()
    {
        CanDownloadDLC = false;
        lock (lockerDLCList)
        {
            m_DLCList.Clear();
        }
        LoadLocalDLC();
        LoadedLocalDLC = true;
    }

    /// <summary>
    /// Drops tracking of the current pack after clearing its flags, then starts a new round from
    /// the config step if none is running; a running round is left as it is.
    /// </summary>
    public static void ForceDLCRequest()
    {
        m_MandatoryDLCDownloaded = false;
        if (m_currentLoadingBundle != null)
        {
            m_currentLoadingBundle.isDownloading = false;
            m_currentLoadingBundle.isUnzipped = false;
            m_currentLoadingBundle.finishedLoading = false;
            m_currentLoadingBundle = null;
        }

        if (!CanDownloadDLC)
        {
            CanDownloadDLC = true;
            LoadedPackList = false;
            LoadingConfig = false;
        }
    }

    private void Start()
    {
        // When NoDLCMode is set the method returns here, so nothing else in Start runs.
        if (NoDLCMode)
        {
            CanDownloadDLC = false;
            return;
        }
        NativeUtils.NativeLog("DLCDownloader::Start()");

        m_isHiEndDevice = Tools.IsHighEndDevice();
        LoadMainDataDLC();
        CanDownloadDLC = true;

        // For returning players the user is blocked when the profile version is at or below the
        // old DLC version, or when any owned clothing id is found in neither item list.
        if (!Profile.Instance.isFirstLaunch)
        {
            int version = Profile.Instance.currVersion;
            if (version <= Profile.Instance.profileVersionOldDLC)
            {
                NativeUtils.NativeLog("DLCDownloader::BlockUser");
                BLockUser = true;
            }
            else
            {
                List<int> Ids = Profile.Instance.GetProfileList("Clothes");
                foreach (int id in Ids)
                {
                    bool hasItem = doWeHaveItemInDLC(id);

                    if (!hasItem)
                    {
                        BLockUser = true;
                        break;
                    }
                }
            }
        }

        // If neither check blocked the user, the stored profile flag decides.
        if (!BLockUser)
        {
            bool isBlocked = Profile.Instance.isBlockUser;
            if (isBlocked)
            {
                BLockUser = true;
            }
            else
            {
                BLockUser = false;
            }
        }
        // The decision is persisted under "dlcblocked" so later code and launches can read it.
        Profile.Instance.Set("dlcblocked", BLockUser.ToString());
        NeedUpdateDatabaseInfo = false;



        if (!m_isHiEndDevice)
        {
            m_showWaitHDToDownload = false;
        }

        if (LoadingScript == null)
        {
            GameObject LoadingScreenObj = GameObject.Find("_LoadingScreen(Clone)");
            if (LoadingScreenObj != null)
            {
                Transform obj = LoadingScreenObj.transform.FindChild("Text - Loading");
                if (obj != null)
                {
                    LoadingScript = obj.gameObject;
                }
            }
        }

        if (LoadingScript != null)
        {
            scriptLoadingText = LoadingScript.GetComponent(typeof(LocalizeSpriteText)) as LocalizeSpriteText;
            if (scriptLoadingText != null)
            {
                // -1 shows the generic loading text without a percentage.
                setLoadingAnimation(-1);
            }
        }

        // A blocked user without internet enters no-internet mode, which Update polls; with
        // internet the loading text starts at 0%.
        if (BLockUser)
        {
            NativeUtils.NativeLog("DLCDownloader::BLockUser == true");
            if (!GetInternetReachability())
            {
               m_NoInternetMode = true;
                return;
            }
            else
            {
                CanDownloadDLC = true;
                if (scriptLoadingText != null)
                {
                    setLoadingAnimation(0);
                }
            }
        }

        
    }
    

    private void Update()
    {
        if (NoDLCMode)
        {
            CanDownloadDLC = false;
            return;
        }


        // On = No new DLC
        // probably there is no internet connection here, we are using CanDownloadDLC as a trigger to get response about DLC version.
        // But we don't want to have OnGetNewDLCCallback equal to null, so ultimately we should return TRUE in case of failed connection.
        if (m_DoWeHaveNewDLCCallback != null && !GetInternetReachability())
        {
            m_DoWeHaveNewDLCCallback(true);
            m_DoWeHaveNewDLCCallback = null;
        }
        
        // In no-internet mode nothing else in Update runs. When the connection returns, local
        // packs are reloaded and a fresh round is forced.
        if (m_NoInternetMode)
        {
            if (m_NoInternetCounter < 1.0f)
            {
                m_NoInternetCounter = 2.0f;
            }
            m_NoInternetCounter += Time.deltaTime;
            if (m_NoInternetCounter > 10.0f)
            {
                m_NoInternetCounter = 0.0f;
                if (!SocialPlugin.GetInternetReachability())
                {
                    m_NoInternetMode = true;
                }
                else
                {
                    m_NoInternetMode = false;
                    LoadedLocalDLC = false;
                    LoadMainDataDLC();
                    ForceDLCRequest();
                }
            }
            return;
        }

        // Wear the player only when it is time (due to management of PlayerClothes between two iterations)
        if (m_WearPlayerNextFrame && !IsNPCSpawned)
        {
            lock (Database.GetLock())
            {
                PlayerClothes.Instance.WearPlayerClothes();

                if (BLockUser)
                {
                    BLockUser = false;
                    Profile.Instance.Set("dlcblocked", BLockUser.ToString());
                    if (m_isHiEndDevice)
                    {
                        CanDownloadDLC = true;
                    }
                }

                m_WearPlayerNextFrame = false;
            }
        }

        if (CanDownloadDLC)
        {

            // Step one: request the config. LoadingConfig stays true until a callback arrives,
            // which prevents a repeat request.
            if (!LoadingConfig && !LoadedPackList)
            {				
                LoadedPackList = false;
                LoadingConfig = true;
                StartCoroutine(FederationManagerUnity.LoadConfig(OnConfigLoaded, OnConfigLoadedFail));
            }
            // if some unzip in progress, not proceed.
            if (ZipUnpacker.IsUnzipping)
            {
                return;
            }
            if (LoadedPackList)
            {
                DLCPackInfo pack = null;
                bool isDownloading = false;
                int unzippedCount = 0;
                int downloadingCount = 0;
                bool containMandatory = false;

                lock (lockerDLCList)
                {
                    // First pass: does any mandatory pack still need downloading and has not
                    // finished?
                    foreach (var p in m_DLCList)
                    {
                        if (p.mandatory && !p.finishedLoading && p.needToDownload)
                        {
                            containMandatory = true;
                            break;
                        }
                    }

                    if (ZipUnpacker.IsUnzipping)
                    {
                        return;
                    }
                    // Second pass: the first pending mandatory pack wins and ends the scan;
                    // otherwise the last pending optional pack is chosen. Trace: [A optional
                    // pending, B mandatory pending, C unzipped] gives B, and C is never counted.
                    foreach (var p in m_DLCList)
                    {
                        isDownloading = isDownloading || p.isDownloading;

                        if (p.isUnzipped)
                        {
                            unzippedCount++;
                        }

                        // if there are mandatory packs, we should download only them
                        if (p.needToDownload && p.mandatory)
                        {
                            pack = p;
                            break;
                        }

                        if (p.needToDownload && !p.mandatory)
                        {
                            pack = p;
                        }
                    }
                }



                // The percentage is shown only to blocked users on the loading screen, and only
                // when packs are pending; everyone else sees the generic text.
                if (scriptLoadingText != null && LoadingPacksNum > 0 && BLockUser)
                {
           
                    if (pack != null && !isDownloading)
                    {
                        // we haven't physically downloading/unzipping, so we should reset smoothing attempts
                        m_smoothDLCCoef = 0;
                        // if next downloading pack is a quality pack, we should wait a while
                        if (pack.downloadPath.Contains(SeparatorHD))
                        {
                            // HD packs pace slower; e.g. 4 pending packs gives 20 / 100 * 4 = 0.8
                            // s per extra percent.
                            m_smoothDLCUpdatePeriod = ApproximateHDPackLoadingTime / 100f * LoadingPacksNum;
                        }
                        else
                        {
                            m_smoothDLCUpdatePeriod = ApproximateSDPackLoadingTime / 100f * LoadingPacksNum;
                        }
                    }
                    else
                    {
                        if (isDownloading)
                        {
                            m_smoothCounter+=Time.deltaTime;
                        }
                        if (m_smoothCounter >m_smoothDLCUpdatePeriod)
                        {
                            m_smoothCounter=0;
                            m_smoothDLCCoef++;
                        }
                    }

                    // Trace: 4 packs, 1 unzipped, coefficient 30 gives floor(25) + 30 = 55, capped
                    // at floor(200 / 4) = 50. The shown value never passes the share of the pack
                    // that is downloading.
                    double percent = System.Math.Floor((double)(unzippedCount * 100) / LoadingPacksNum) + m_smoothDLCCoef;
                    percent = System.Math.Min(percent, System.Math.Floor((double)((unzippedCount + 1) * 100) / LoadingPacksNum));
                    percent = System.Math.Min(percent, 100);
                    int lp = (int)percent;


                    setLoadingAnimation(lp);
                }
                else
                {
                    setLoadingAnimation(-1);
                }

                // Once no mandatory pack is pending, the database refresh is requested once per
                // round.
                if (!containMandatory && !m_MandatoryDLCDownloaded) 
                {
                    NativeUtils.NativeLog("Mandatory DLC downloaded. ");
                    m_MandatoryDLCDownloaded = true;
                    NeedUpdateDatabaseInfo = true;
                }

                // if nothing to load and not loading, then we don't have new DLC
                if (pack == null && !isDownloading)
                {
                    NativeUtils.NativeLog("Loaded all DLC we could load");
                    CanDownloadDLC = false;
                    LoadedPackList = false;
                    LastDLCQuery = DateTime.UtcNow;
                    NeedUpdateDatabaseInfo = true;

                    if (m_FinishDownloadDLCCallback != null && m_StartDownloadDLCCallback == null)
                    {
                        m_FinishDownloadDLCCallback();
                        m_FinishDownloadDLCCallback = null;
                    }
                    if (m_DoWeHaveNewDLCCallback != null)
                    {
                        m_DoWeHaveNewDLCCallback(false);
                        m_DoWeHaveNewDLCCallback = null;
                    }
                }

                // if there is something to load and we don't load
                if (pack != null && !isDownloading)
                {
                    // The new-DLC query is answered with containMandatory when the first pack
                    // starts, or when an optional pack has just finished.
                    if (m_currentLoadingBundle == null || (m_currentLoadingBundle != null && m_currentLoadingBundle.finishedLoading && !m_currentLoadingBundle.mandatory))
                    {
                        if (m_DoWeHaveNewDLCCallback != null && (m_currentLoadingBundle == null || (m_currentLoadingBundle.finishedLoading && !m_currentLoadingBundle.mandatory)))
                        {
                            // if there are mandatory packs to download, then return = true
                            m_DoWeHaveNewDLCCallback(containMandatory);
                            m_DoWeHaveNewDLCCallback = null;
                        }
                    }

                    // A new pack starts only when none is current or the current one finished. A
                    // failed pack keeps finishedLoading false, so nothing new starts until
                    // ForceDLCRequest clears it.
                    if (m_currentLoadingBundle == null || (m_currentLoadingBundle != null && m_currentLoadingBundle.finishedLoading))
                    {
                        // needToDownload is cleared before the coroutine starts so the next
                        // frame's scan does not pick the same pack again.
                        pack.needToDownload = false;
                        m_currentLoadingBundle = pack;

                        if (m_StartDownloadDLCCallback != null)
                        {
                            m_StartDownloadDLCCallback();
                            m_StartDownloadDLCCallback = null;
                        }

                        StartCoroutine(LoadAsset());
                    }
                }
            }
        }
        else
        {
            // think about it. Maybe we should update LastDLCQuery only when assetbundle manifest is updated
            if (LastDLCQuery != null && (DateTime.UtcNow.Ticks - LastDLCQuery.Value.Ticks) / System.TimeSpan.TicksPerSecond > DLCQueryPeriodSeconds)
            {
                CanDownloadDLC = true;
            }

            //Switch once to regular menu with regular texts if we live alone in this scene
            if (Application.loadedLevelName == "_DLC_Loader" && !BLockUser)
            {
                LocalizationText.ReloadTexts();
                Application.LoadLevel("_Start");
            }

            //if we have loaded first data and hide load window
            // the probably new dlc wil loaded in background (?)
            if (Application.loadedLevelName == "_Start" && LastDLCQuery == null)
            {
                CanDownloadDLC = true;
            }

            // On = No new DLC
            // we don't have WiFi
            if (m_DoWeHaveNewDLCCallback != null)
            {
                m_DoWeHaveNewDLCCallback(false);
                m_DoWeHaveNewDLCCallback = null;
            }
        }

        // First we're wearing the player, then we're updating database: both of them are executing in different threads, but due to the frame difference, they'll be synchronized.
        // Note: we can't update the database information when an NPC is wearing (because here we're loading the database, so the execution will be paused until the database is loaded)
        if (NeedUpdateDatabaseInfo && LoadingScreen.currentLevel != "_Start"
           && LoadingScreen.currentLevel != "Customization"
           && LoadingScreen.currentLevel != "WelcomeScreen")
        {
            // A blocked user who has lost the connection switches to no-internet mode and drops
            // the refresh request.
            if (!GetInternetReachability() && BLockUser)
            {
                m_NoInternetMode = true;
                NeedUpdateDatabaseInfo = false;
                return;
            }

            bool containMandatory = false;

            // The refresh waits while a mandatory pack is still downloading.
            foreach (var p in m_DLCList)
            {
                containMandatory = containMandatory || (p.isDownloading && p.mandatory);
                if (containMandatory)
                {
                    break;
                }
            }

            if (!containMandatory)
            {
                // For a blocked user the local packs are rebuilt, now including the downloaded
                // bundles, and the player is worn again on a later frame.
                if (BLockUser)
                {
                    LoadMainDataDLC();
                    m_WearPlayerNextFrame = true;
                }

                while (IsNPCSpawned)
                {
                    // waiting for the PlayerClothes of NPCs
                }
                lock (Database.GetLock())
                {
                    RefreshAppData();
                }
                NeedUpdateDatabaseInfo = false;
                IsDLCDownloaded = true;
            }
        }
    }

    /// <summary>
    /// Reloads localized texts. When the clothes spawner exists, it also frees the database
    /// instance, reloads the cloth data, and calls Reinstantiate on the spawner's InstantiatePrefab
    /// component through Invoke with no delay.
    /// </summary>
    public static void RefreshAppData()
    {
        LocalizationText.ReloadTexts();

        GameObject spawnObj = GameObject.Find("_SpawnClothes");

        if (spawnObj != null)
        {
            Database.FreeInstance();
            ClothingInfo.Instance.ReloadClothData();
            
            MonoBehaviour inPrefObj = spawnObj.GetComponent("InstantiatePrefab") as MonoBehaviour;
            if (inPrefObj != null)
            {
                inPrefObj.Invoke("Reinstantiate", 0.0f);
            }
        }
    }

    /// <summary>
    /// Parses an index with one "name|type" entry per line; e.g. "jacket_01 |
    /// UnityEngine.Texture2D" adds jacket_01 under that type. Trim also removes a trailing '\r'.
    /// Lines without exactly one '|' or with an empty side, such as the blank line after a final
    /// '\n', are logged and skipped; duplicate names are kept.
    /// </summary>
    private static Dictionary<string, List<string>> ReadDlcContentFromStream(Stream stream)
    {
        StreamReader reader = new StreamReader(stream);
        string [] lines = reader.ReadToEnd().Split('\n');
        reader.Close();

        //fill data about objects in this pack
        Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
        foreach (string line in lines)
        {
            string[] words = line.Split('|');
            if (words.Length == 2)
            {
                string obj = words[0].Trim();
                string type = words[1].Trim();

                if (!string.IsNullOrEmpty(obj) && !string.IsNullOrEmpty(type))
                {
                    if (!data.ContainsKey(type))
                    {
                        data[type] = new List<string>();
                    }
                    data[type].Add(obj);
                }
                else
                {
                    Debug.Log("Malformed line: " + line);
                }
            }
            else
            {
                Debug.Log("Malformed line: " + line);
            }
        }

        //post sorting
        foreach (var t in data)
        {
            // Sorting with the default comparer matches the default comparer that the lookups'
            // BinarySearch uses.
            t.Value.Sort();
        }
        return data;
    }

    /// <summary>
    /// Clears Unity's cache, marks the pack as downloading, and fetches it with WWW; an error ends
    /// the pack through OnGetDLC(false). The bytes are copied into a memory stream and unzipped
    /// into DLCPath, or to name.new when a file already exists. Normal users unzip asynchronously,
    /// and Update waits on IsUnzipping.
    /// </summary>
    private static IEnumerator LoadAsset()
    {
        Caching.CleanCache();
        m_currentLoadingBundle.isDownloading = true;
        string downloadPath = m_currentLoadingBundle.downloadPath;
        string packName = Path.GetFileNameWithoutExtension(downloadPath);
		
        WWW assetRequest = new WWW(downloadPath);
        yield return assetRequest;

        if (assetRequest.error != null)
        {
            NativeUtils.NativeLog("Load DLC Asset go error " + assetRequest.error);
            assetRequest.Dispose();
            OnGetDLC(false);
            yield break;
        }

        //File  exists - move it with new postfix ".new"
        bool isAlreadyPresent = false;
        if (File.Exists(Path.Combine(DLCPath, packName)))
        {
            isAlreadyPresent = true;
        }

        string unzippedBundleFullPath = Path.Combine(DLCPath, packName);
        if (isAlreadyPresent)
        {
            unzippedBundleFullPath += ".new";
        }
        m_unzippedBundleFullPath = unzippedBundleFullPath;
        byte[] zippedBundleBytes = new byte[assetRequest.bytes.Length];
        System.Array.Copy(assetRequest.bytes, zippedBundleBytes, assetRequest.bytes.Length);
        MemoryStream zipStream = new MemoryStream(zippedBundleBytes);
        if (!BLockUser)
        {
            ZipUnpacker.UnzipAsync(zipStream, unzippedBundleFullPath, OnUnzip, null, null);
        }
        else
        {
            ZipUnpacker.UnzipSync(zipStream, unzippedBundleFullPath, OnUnzip, null, null);
        }
        assetRequest.Dispose();
    }

    /// <summary>
    /// With no error, unzips the file at m_unzippedBundleFullPath in place and passes each reported
    /// pack list to OnNewPacksAdd; any error fails the current pack.
    /// </summary>
    private static void OnFinishDownload(string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            FileStream zipStream = new FileStream(m_unzippedBundleFullPath, FileMode.Open);
            if (!BLockUser)
            {
                ZipUnpacker.UnzipAsync(zipStream, m_unzippedBundleFullPath, OnUnzip, packs => OnNewPacksAdd(packs), null);
            }
            else
            {
                ZipUnpacker.UnzipSync(zipStream, m_unzippedBundleFullPath, OnUnzip, packs => OnNewPacksAdd(packs), null);
            }
        }
        else
        {
            OnGetDLC(false);
        }
    }

    /// <summary>
    /// Callback on unzip is complete
    /// </summary>
    /// <param name="unzipSuccesful"></param>
    /// <param name="packsFromZip"></param>
    private static void OnUnzip(bool unzipSuccesful, List<string> packsFromZip)
    {
        // Closes the unpacker's stream. Success then marks the pack and registers the unpacked
        // bundles; OnGetDLC runs as the completion callback.
        ZipUnpacker.m_zipStream.Close();
        if (unzipSuccesful && packsFromZip != null)
        {
            m_currentLoadingBundle.isUnzipped = true;
            m_currentLoadingBundle.isDownloading = false;
            OnNewPacksAdd(packsFromZip, OnGetDLC);
        }
        else
        {
            NativeUtils.NativeLog("Failed to unzip pack: " + m_currentLoadingBundle.downloadPath);
            OnGetDLC(false);
        }
    }

    /// <summary>
    /// Registers unpacked bundles that have an index, in the same way as LoadLocalDLC, but marks
    /// them finished so Update never downloads them. A null or empty list returns without calling
    /// isSuccess.
    /// </summary>
    private static void OnNewPacksAdd(List<string> bundlePath, Action<bool> isSuccess = null)
    {
        if (bundlePath == null)
        {
            return;
        }
        if (bundlePath.Count == 0)
        {
            return;
        }

        List<DLCPackInfo> hdDLCList = new List<DLCPackInfo>();
        try
        {
            foreach (string newPack in bundlePath)
            {
                if (newPack.Contains("_content") || !File.Exists(newPack + "_content"))
                    continue;

                NativeUtils.NativeLog(string.Format("Processing pack from archive: {0}\n", newPack));
                DLCPackInfo pack = new DLCPackInfo();

                FileStream fileStream = new FileStream(newPack + "_content", FileMode.Open, FileAccess.Read);

                pack.data = ReadDlcContentFromStream(fileStream);
                fileStream.Close();

                pack.downloadPath = newPack;
                pack.finishedLoading = true;

                string name = Path.GetFileNameWithoutExtension(newPack);
                // On high-end devices SD bundles are dropped and HD bundles are collected for the
                // front; other devices drop HD bundles.
                if (m_isHiEndDevice)
                {
                    if (name.Contains(SeparatorSD))
                    {
                        continue;
                    }
                    else if (name.Contains(SeparatorHD))
                    {
                        hdDLCList.Add(pack);
                        continue;
                    }
                }
                else
                {
                    if (name.Contains(SeparatorHD))
                    {
                        continue;
                    }
                }

                lock (lockerDLCList)
                {
                    m_DLCList.Add(pack);
                }
            }
        }
        catch
        {
            NativeUtils.NativeLog("ERROR when processing pack in OnNewPacksAdd func.");
            if (isSuccess != null)
            {
                isSuccess(false);
            }
            return;
        }


        //In case of hi-end device - need set high quality packs in begin of the list for priority load
        if (m_isHiEndDevice)
        {
            lock (lockerDLCList)
            {
                m_DLCList.InsertRange(0, hdDLCList);
            }
        }
		
        if (isSuccess != null)
        {
            isSuccess(true);
        }
    }

    private void VerifyPacks()
    {
    }

    /// <summary>
    /// Plays the negative sound and shows the DLC popup with the persistent object's downloader as
    /// the event target. When no round is running, the button also starts a download; otherwise it
    /// only records the click.
    /// </summary>
    public static void ShowDLCWarning()
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play("sfx_menu_negative", 1.0f);
        }

        GameObject fmp = GameObject.Find("_Persistent Objects");
        MonoBehaviour mb = null;

        if (fmp != null)
        {
            mb = fmp.GetComponent("DLCDownloader") as MonoBehaviour;

            if (!CanDownloadDLC)
            {
                WarningPopUp.ShowOneButtonWithEvent(
               LocalizationText.GetText("FW_DLC"), LocalizationText.GetText("FW_DLC_Title"), LocalizationText.GetText("GLOBAL_OK"),
               mb, "ClickCancelDLCPopupButtonStartDLCDownload");
            }
            else
            {
                WarningPopUp.ShowOneButtonWithEvent(
                    LocalizationText.GetText("FW_DLC"), LocalizationText.GetText("FW_DLC_Title"), LocalizationText.GetText("GLOBAL_OK"),
                    mb, "ClickCancelDLCPopupButton");
            }
        }
    }

    /// <summary>
    /// A non-negative value shows the downloading key with text such as " 55%"; a negative value
    /// shows the generic loading key with empty text. The component is fetched again on every call.
    /// </summary>
    public void setLoadingAnimation(float persent = -1)
    {
		if (LoadingScript != null)
		{
			scriptLoadingText = LoadingScript.GetComponent(typeof(LocalizeSpriteText)) as LocalizeSpriteText;
			if (scriptLoadingText != null)
			{
				if (persent >= 0.0f)
				{
					scriptLoadingText.key = "SLIDESHOW_TEXT_DOWNLOADING_THE_GAME";
					scriptLoadingText.ForceUpdateWithText(" " + persent.ToString() + "%");
				}
				else
				{
					scriptLoadingText.key = "MAIN_SCREEN_LOADING";
					scriptLoadingText.ForceUpdateWithText(string.Empty);
				}
			}
		}
    }

    private bool GetInternetReachability()
    {
        return SocialPlugin.GetInternetReachability();
    }

    /// <summary>
    /// On the first call, builds two sorted id lists and reuses them afterwards. One comes from the
    /// StatsClothes data and one from AdditionalItems, loaded from Resources or else from the
    /// packs. Each line's first '|' field counts only if it parses to a positive integer; e.g.
    /// "1042|..." adds 1042. An id is known if either list contains it.
    /// </summary>
    private bool doWeHaveItemInDLC(int itemID)
    {
        if (ItemsInDLC == null)
        {
            ItemsInDLC = new List<int>();
            NonDLCItems = new List<int>();
            lock (Database.GetLock())
            {
                string payloadData = ClothingInfo.LoadTextDataFile("StatsClothes");
                NativeUtils.NativeLog("doWeHaveItemInDLC::LoadTextDataFile success");
                List<string> dataSplitted = null;
                dataSplitted = new List<string>(payloadData.Split('\n'));
                for (int i = 0, e = dataSplitted.Count; i < e; i++)
                {
                    try
                    {
                        if (dataSplitted[i] == null || !dataSplitted[i].Contains("|"))
                            continue;

                        string[] splitter_1 = dataSplitted[i].Split('|');
                        int merchID = -1;
                        int.TryParse(splitter_1[0], out merchID);
                        if (merchID > 0)
                        {
                            ItemsInDLC.Add(merchID);
                        }
                    }
                    catch { }
                }
                ItemsInDLC.Sort();
                
                TextAsset clothesDB = Resources.Load("DataFiles/AdditionalItems", typeof(TextAsset)) as TextAsset;
                if (clothesDB == null)
                {
                    clothesDB = GetFromDLCText("AdditionalItems");
                }

                string[] NonDLCItemLines = clothesDB.text.Split('\n');
                foreach (var line in NonDLCItemLines)
                {
                    try
                    {
                        string idField = line.Split('|')[0];
                        int merchID = -1;
                        int.TryParse(idField, out merchID);
                        if (merchID > 0)
                        {
                            NonDLCItems.Add(merchID);
                        }
                    }
                    catch { continue; }
                }
                NonDLCItems.Sort();
            }
        }

        if (NonDLCItems.BinarySearch(itemID) >= 0 || ItemsInDLC.BinarySearch(itemID) >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True once a round has found no pending mandatory pack.
    /// </summary>
    public static bool IsMandatoryDlcDownloaded()
    {
        return m_MandatoryDLCDownloaded;
    }

    public static bool IsAllDlcDownloaded()
    {
        return IsDLCDownloaded;
    }
}
