using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The principle of a Unity Asset Bundle is that it retrieves data and adds it to the objects you specify if and when you need it.
/// </summary>

[AddComponentMenu("Common/Unity Asset Bundle")]
public class UnityAssetBundle : MonoBehaviour
{
	/// <summary>
	/// Whether all Unity Asset Bundles have finished loading.
	/// </summary>

	public static bool finishedLoading
	{
		get
		{
			// With no entries at all this returns true, so waiters do not block when there is no
			// content.
			foreach (Entry e in mList)
			{
				if (!e.finishedLoading)
				{
					return false;
				}
			}
			return true;
		}
	}

	public string path = string.Empty;
	public string gameObjectName = string.Empty;
	public int revision;

	string mPathToResource = string.Empty;

	class Entry
	{
		public string path;
		public AssetBundle asset;
		public int references = 0;
		public bool finishedLoading = false;
	}

	/// <summary>
	/// The list is static and shared by every component. Entries are matched by path, so one
	/// download serves all components using that path.
	/// </summary>
	static List<Entry> mList = new List<Entry>();
	Entry mBundle;
	AssetBundleCreateRequest mRequest;
	WWW mWWW;

	/// <summary>
	/// Path to a resource should point to a WWW-accessible location. http://address/File.extension
	/// Load the desired object from within the Awake() function of the target script.
	///  	ExampleObject ex = UnityAssetBundle.Load<ExampleObject>("My Object");
	/// Once you no longer need the downloaded data, just nullify it.
	///  	ex = null;
	/// </summary>

	static string PathToName (string path)
	{
		string assetName = path.Replace("\\", "/");
		int index = assetName.LastIndexOf("/");
		// Only the file name is used to look up assets. For example, "Art\\Units/Tank" becomes
		// "Tank".
		if (index != -1) assetName = assetName.Substring(index + 1);
		return assetName;
	}

	/// <summary>
	/// Load the specified object. The path is the same path as specified previously when Unity was building the Asset Bundle.
	/// </summary>

	static public T Load<T> (string path) where T : Object
	{
		if (!string.IsNullOrEmpty(path))
		{
			string assetName = PathToName(path);

			// Loaded bundles are searched in list order, and the first match of the requested type
			// wins.
			foreach (Entry e in mList)
			{
				if (e.asset != null && e.asset.Contains(assetName))
				{
					T obj = e.asset.Load(assetName, typeof(T)) as T;
					if (obj != null) return obj;
				}
			}

			Debug.LogWarning("Unable to find: '" + path + "'");
		}
		return null;
	}

	/// <summary>
	/// Instantiate an object from the bundle.
	/// </summary>

	static public GameObject Instantiate (string path, Vector3 pos, Quaternion rot)
	{
		GameObject go = Load<GameObject>(path);
		return (go == null)? null : Instantiate(go, pos, rot) as GameObject;
	}

	/// <summary>
	/// Register with the loading tracker so it can tell when this bundle has finished loading.
	/// </summary>

	void Awake ()
	{
		LoadingResourceTracker.AddResource(this, IsDoneLoading);
	}

	/// <summary>
	/// Retrieve the desired Unity content.
	/// </summary>

	void Start ()
	{
		// A disabled or inactive component never creates or references an entry. OnDestroy and
		// IsDoneLoading then meet a null mBundle.
		if (enabled && gameObject.active)
		{
			mPathToResource = path;
			foreach (Entry e in mList)
			{
				if (string.Equals(path, e.path))
				{
					mBundle = e;
					++mBundle.references;
					// Later components with the same path share the entry and only add a
					// reference. They never call Instantiate, so each bundle's object is created
					// once.
					return;
				}
			}

			mBundle = new Entry();
			mBundle.path = path;
			mBundle.references = 1;
			mList.Add(mBundle);

			WorkQueue.Add(this, DownloadUpdate);
		}
	}

	/// <summary>
	/// Download the content over the net.
	/// </summary>

	bool DownloadUpdate ()
	{
		bool isWeb = Tools.IsWebAddress(mPathToResource);
		bool isWebPlayer = (Application.platform == RuntimePlatform.OSXWebPlayer)
						|| (Application.platform == RuntimePlatform.WindowsWebPlayer);

		// Web players can only reach the content through a URL.
		if (!isWeb && isWebPlayer)
		{
			mPathToResource = "file:///" + Tools.GetFullPath(mPathToResource);
			isWeb = true;
		}

		if (isWeb)
		{
			// The revision is the cache version. Raising it forces a fresh download instead of a
			// cached copy.
			mWWW = WWW.LoadFromCacheOrDownload(mPathToResource, revision);
			WorkQueue.Add(this, DownloadFromWWW);
			return true;
		}
		else
		{
			// Local bundles must be stored as TextAssets ending in ".bytes" under Resources. The
			// extension and the "Resources/" prefix are removed to form the Resources.Load path.
			int index = mPathToResource.IndexOf(".bytes", System.StringComparison.OrdinalIgnoreCase);

			if (index != -1)
			{
				// Remove the ".bytes" extension
				mPathToResource = mPathToResource.Remove(index);
				mPathToResource = mPathToResource.Replace("Resources/", string.Empty);

				// Load the data
				TextAsset txt = Resources.Load(mPathToResource, typeof(TextAsset)) as TextAsset;

				if (txt != null && txt.bytes.Length != 0)
				{
					Debug.Log("Successfully loaded a Unity Bundle: " + mPathToResource);
					mRequest = AssetBundle.CreateFromMemory(txt.bytes);
					txt = null;
					WorkQueue.Add(this, CreateAssetBundle);
					return true;
				}
				else
				{
					Debug.LogWarning("Unable to load the asset bundle: " + mPathToResource);
				}
			}
			else
			{
				Debug.LogWarning("Loading directly from the hard drive is not supported:\n" + mPathToResource);
			}
		}
		// Failures still mark the entry finished, so waiters are not blocked forever.
		mBundle.finishedLoading = true;
		return true;
	}

	/// <summary>
	/// This function is regularly kept informed about the progress of the WWW request.
	/// Once it's done it will instantiate the content that was downloaded.
	/// </summary>

	bool DownloadFromWWW ()
	{
		// Returning false keeps this step queued, so it is polled until the request completes.
		if (!mWWW.isDone) return false;
		
		if (mWWW.error != null)
		{
			Debug.LogWarning(mWWW.error);
		}
		else
		{
			mBundle.asset = mWWW.assetBundle;
			// The WWW is disposed only after its assetBundle is taken.
			mWWW.Dispose();
			mWWW = null;
			// Only the component that created the entry reaches this call.
			Instantiate(gameObjectName);
		}

		// Mark the bundle as done loading
		mBundle.finishedLoading = true;
		return true;
	}

	/// <summary>
	/// This function makes sure the request has finished loading before grabbing the asset bundle and freeing up the memory.
	/// </summary>

	bool CreateAssetBundle ()
	{
		if (!mRequest.isDone) return false;

		mBundle.asset = mRequest.assetBundle;
		mRequest = null;
		Instantiate(gameObjectName);

		// Mark the bundle as done loading
		mBundle.finishedLoading = true;
		return true;
	}

	/// <summary>
	/// Instantiate the specified object.
	/// </summary>

	public GameObject Instantiate (string objectName)
	{
		if (mBundle.asset != null && !string.IsNullOrEmpty(objectName))
		{
			// The lookup uses gameObjectName; objectName only needs to be non-empty.
			GameObject go = mBundle.asset.Load(gameObjectName) as GameObject;

			if (go != null)
			{
				return Instantiate(go) as GameObject;
			}
			else
			{
				Debug.LogWarning(gameObjectName + " was not found in " + path);
			}
		}
		return null;
	}

	/// <summary>
	/// The tracker will check with this function, and upon seeing that the resource has indeed finished, will destroy itself.
	/// </summary>

	bool IsDoneLoading () { return mBundle != null && mBundle.finishedLoading; }

	/// <summary>
	/// Ensure that all references to the asset bundle are removed. Because we remember the asset by path name, this is safe to do,
	/// and will ensure that the bundle gets unloaded if it's in the list.
	/// </summary>

	void OnDestroy ()
	{
		foreach (Entry e in mList)
		{
			if (mBundle == e)
			{
				// The bundle is unloaded, along with its loaded objects, only when the last
				// referencing component is destroyed. The entry is then removed from the list.
				if (--mBundle.references == 0)
				{
					if (mBundle.asset != null)
					{
						mBundle.asset.Unload(true);
						mBundle.asset = null;
					}
					mList.Remove(mBundle);
				}
				break;
			}
		}
	}
}
