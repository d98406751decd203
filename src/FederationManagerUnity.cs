/*
 * Finds a chain of server endpoints and uses it to work out which downloadable packs need
 * fetching. LoadConfig must run first: it builds ClientId from native library values, asks the
 * config service for a pandora address, and then asks that address for the Iris host.
 * GetAssetHash, LoadAssetList and GetAssetURL all build their URLs from IrisUrl and ClientId.
 * LoadAssetList compares a local "packs" manifest (lines of "name hash") and a sorted "packs_list"
 * of downloaded files against the server, and reports the URLs of packs that are missing or whose
 * hash changed. The request methods yield on WWW requests, so they run as Unity coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

public static class FederationManagerUnity 
{	
	private const string PID = "YOUR_PRODUCT_ID";
	private const string EVE_URL = "https://config.example:20001/config/"; 
	
	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_GetGGI();
	
	[DllImport("androidcore")]
	private static extern IntPtr UnityOS_GetTrackerVersion();
	
	public static string PandoraUrl { get; private set; }
	public static string IrisUrl { get; private set; }
	public static string ClientId { get; private set; }
	/// <summary>
	/// Human-readable progress text, overwritten at each stage and replaced by the request's error
	/// string when a stage fails.
	/// </summary>
	public static string EventCurrent { get; private set; }
	
	private static IntPtr tmp;
	
	private static string GGI = "51033";
	private static string VERSION = "1.0.3c";

	public delegate void LoadCallback();

	/// <summary>
	/// Reads the top-level JSON value as an object and returns the string stored under valueName,
	/// or an empty string when the reader, value or collection is null.
	/// </summary>
	private static string GetValueFromJson(string jsonString, string valueName)
	{
		JSONSharp.JSONReader reader = new JSONSharp.JSONReader(jsonString);
		string result = string.Empty;
		if ( reader != null )
		{
		    JSONSharp.Values.JSONObjectValue val = (JSONSharp.Values.JSONObjectValue)reader.read();
		    if ( val != null)
			{
		        JSONSharp.Collections.JSONObjectCollection objectCollection = val.ToObjectCollection();
		        if ( objectCollection != null )
		            result = (objectCollection[valueName] as JSONSharp.Values.JSONStringValue).Value;
		    }
		}
		return result;
	}
	
	// загружаем конфиг (урлы к пандоре и к айрису)
	public static IEnumerator LoadConfig(LoadCallback successCallback, LoadCallback failCallback)
	{	
		EventCurrent = "Load Config: EVE request.";
		
		string prodID = OfflinePricingManager.Instance.GetProductID();
		
		tmp = UnityOS_GetGGI();
		GGI = Marshal.PtrToStringAnsi(tmp);
		
		tmp = UnityOS_GetTrackerVersion();
		VERSION = Marshal.PtrToStringAnsi(tmp);
		
		// Joins the product id, the native GGI string, the tracker version and the literal
		// "android" with colons; it is URL-escaped only when later placed into Iris URLs.
		ClientId = PID + ":" + GGI + ":" + VERSION + ":android";
		
		WWW eveRequest = new WWW(EVE_URL + ClientId);
		Debug.Log(EVE_URL + ClientId);
		// Suspends the coroutine until the config request completes.
		yield return eveRequest;
		
		PandoraUrl = string.Empty;
		
		// An error or an empty body ends the chain: only failCallback runs, and IrisUrl keeps
		// whatever value it had before.
		if ( eveRequest.error == null && !string.IsNullOrEmpty(eveRequest.text))
		{
			PandoraUrl = GetValueFromJson(eveRequest.text, "pandora");
		}
		else
		{
			EventCurrent = eveRequest.error;
			failCallback();
			yield break;
		}		 
		
		EventCurrent = "Load Config: Pandora request.";
		
		WWW pandoraRequest = new WWW(PandoraUrl + "/locate/asset");
		yield return pandoraRequest;
		
		if (pandoraRequest.error == null)
		{
			IrisUrl = pandoraRequest.text;
		}
		else
		{
			EventCurrent = pandoraRequest.error;
			failCallback();
			yield break;
		}		
		
		successCallback();
	}
	
	/// <summary>
	/// Passes the raw response text to the callback on success and null on error, so callers detect
	/// failure by the null.
	/// </summary>
	public static IEnumerator GetAssetHash(string assetName, Action<string> assetHashCallback)
	{
		EventCurrent = "Get Asset Hash.";
		
		string url = "https://" + IrisUrl + "/assets/" + WWW.EscapeURL(ClientId) + "/" + assetName + "/metadata/hash";
		
		WWW assetRequest = new WWW(url);
		yield return assetRequest;
		if (assetRequest.error == null)
		{
			assetHashCallback(assetRequest.text);
		}
		else
		{
			EventCurrent = assetRequest.error;
			assetHashCallback(null);
		}
	}
	
	/// <summary>
	/// Creates the DLC folder if needed, then returns asset name (without extension) to hash from
	/// the stored "packs" manifest, or an empty dictionary when no manifest exists.
	/// </summary>
	public static Dictionary<string, string> GetExistingAssetInfo()
	{
		if (!Directory.Exists(DLCDownloader.DLCPath))
		{
			Directory.CreateDirectory(DLCDownloader.DLCPath);
		}

		string[] files = Directory.GetFiles(DLCDownloader.DLCPath);
		for (int i = 0; i < files.Length; ++i)
		{
			files[i] = Path.GetFileNameWithoutExtension(files[i]);
		}
		
		// sorting for BinarySearch working
		Array.Sort(files);
		
		Dictionary<string, string> downloadedPackInfos = new Dictionary<string, string>();
		
		if (File.Exists(Path.Combine(DLCDownloader.DLCPath, "packs")))
		{
			Dictionary<string, string> packInfos = ParsePackInfo(ReadFileText(Path.Combine(DLCDownloader.DLCPath, "packs")));
			foreach(KeyValuePair<string, string> p in packInfos)
			{
				downloadedPackInfos[p.Key] = p.Value;
			}
		}
		
		return downloadedPackInfos;
	}
	
	/// <summary>
	/// With the split separator present, cuts at its first occurrence; otherwise removes every
	/// single separator; with neither, returns an empty string rather than the input. If
	/// SeparatorSPLITTED were "_v", "forest_v2" would give "forest".
	/// </summary>
	public static string DeletePacksVerSeparator(string packName)
	{
		string assetName = string.Empty;
		if (packName.Contains(DLCDownloader.SeparatorSPLITTED))
		{
			int pos = packName.IndexOf(DLCDownloader.SeparatorSPLITTED); //"_v"
			assetName = packName.Substring(0, pos);
		}
		else if (packName.Contains(DLCDownloader.SeparatorSINGLE))
		{
			assetName = packName.Replace(DLCDownloader.SeparatorSINGLE, ""); //"_"
		}
		return assetName;
	}

	/// <summary>
	/// Each newline-separated line must split on single spaces into exactly two parts; for example
	/// "maps/forest.pack abc" maps "forest" to "abc". Later duplicate names overwrite earlier ones,
	/// and other lines are ignored.
	/// </summary>
	private static Dictionary<string, string> ParsePackInfo(string packInfoText)
	{
		Dictionary<string, string> assetHashes = new Dictionary<string, string>();
		string[] packInfos = packInfoText.Split("\n"[0]);
		
		foreach (string packInfo in packInfos)
		{
			string[] assetInfoParsed = packInfo.Split(" "[0]);
			if (assetInfoParsed.Length == 2)
			{
				string assetName = Path.GetFileNameWithoutExtension(assetInfoParsed[0]);
				if (!string.IsNullOrEmpty(assetName))
				{
					assetHashes[assetName] = assetInfoParsed[1];
				}
			}
		}
		return assetHashes;
	}
	
	
	private static string ReadFileText(string path)
	{
		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
		StreamReader reader = new StreamReader(fs);
		string fileText = reader.ReadToEnd();
		reader.Close();
		fs.Close();
		return fileText;
	}

	/// <summary>
	/// Returns the sorted lines of "packs_list", or null when that file is absent. In that case any
	/// "packs" manifest is deleted, which forces LoadAssetList to download a fresh manifest and
	/// leaves the old hashes empty.
	/// </summary>
	private static List<string> GetDownloadedFiles()
	{
		List<string> downloadedFiles = null;
		string downloadedFilesPath = Path.Combine(DLCDownloader.DLCPath, "packs_list");
		
		if (File.Exists(downloadedFilesPath))
		{
			string fileText = ReadFileText(downloadedFilesPath);
			downloadedFiles = new List<string>(fileText.Split("\n"[0]));
		}
		else if (File.Exists(Path.Combine(DLCDownloader.DLCPath, "packs")))
		{
			File.Delete(Path.Combine(DLCDownloader.DLCPath, "packs"));
		}

		// sorting for BinarySearch working
		if (downloadedFiles != null)
		{
			downloadedFiles.Sort();
		}

		return downloadedFiles;
	}
	
	/// <summary>
	/// Needs a list sorted with the default comparer. For a split-version name, the base name plus
	/// the single separator is searched for first; otherwise, or if that misses, an exact match of
	/// the full name decides.
	/// </summary>
	private static bool IsFileDownloaded(string packname, List<string> downloadedFiles)
	{
		string packToCheck = packname;
		bool isSeparatorFoundFirst = true;
		if (packname.Contains(DLCDownloader.SeparatorSPLITTED))
		{
			string assetName = DeletePacksVerSeparator(packname);
			
			assetName += DLCDownloader.SeparatorSINGLE;
			int indexDownloaded = downloadedFiles.BinarySearch(assetName);
			if (indexDownloaded >= 0)
			{
				isSeparatorFoundFirst = false;
				return true;
			}
		}
		int index = downloadedFiles.BinarySearch(packToCheck);
		
		if (index < 0)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Produces 64 lowercase hex characters, which must match the server's "hash" string exactly
	/// for the manifest to be treated as current.
	/// </summary>
	private static string FileSHA256(string path)
	{
		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
		SHA256Managed sha = new SHA256Managed();
		System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty);
		byte[] hashbuffer = sha.ComputeHash(fs);
		fs.Close();
		foreach (byte b in hashbuffer)
		{
			builder.Append(string.Format("{0:x2}", b));
		}
		return builder.ToString();
	}
	
	// загружаем обновлённый список настоящих файлов без хешей
	public static IEnumerator LoadAssetList(Action<List<string>> assetListCallback)
	{
		NativeUtils.NativeLog ("LoadAssetList");

		EventCurrent = "Load asset list";
		
		string assetListPath = Path.Combine(DLCDownloader.DLCPath, "packs");
		
		Dictionary<string, string> oldAssetHashes = new Dictionary<string, string>();
		
		// Must run before GetExistingAssetInfo, because it may delete the "packs" manifest that
		// the later call reads.
		List<string> downloadedFiles = GetDownloadedFiles();
		string assetListHash = null;
		string newAssetListHash = null;
		
		oldAssetHashes = GetExistingAssetInfo();
                                                              
		// Without a local manifest, assetListHash stays null and the download below is forced.
		if(File.Exists(assetListPath))
		{
			EventCurrent = "Loading hash ";
			
			assetListHash = FileSHA256(assetListPath);
			// проверка актуальности списка файлов
			string url = "https://" + IrisUrl + "/assets/" + WWW.EscapeURL(ClientId) + "/packs/metadata/hash"; 
			WWW hashRequest = new WWW(url);
			yield return hashRequest;
			// On a failed hash check, the callback receives null and the coroutine stops without
			// touching local files.
			if (hashRequest.error != null)
			{
				EventCurrent += hashRequest.error;
				NativeUtils.NativeLog (EventCurrent);
				assetListCallback(null);
				yield break;
			}
			
			newAssetListHash = GetValueFromJson(hashRequest.text, "hash"); 
		}
		
		List<string> res = new List<string>();
		// Downloads the manifest when there is none locally or when its local SHA-256 differs from
		// the server's hash.
		if (assetListHash == null || assetListHash != newAssetListHash)
		{
			// если список устарел, загружаем новый
			string url = "https://" + IrisUrl + "/assets/" + WWW.EscapeURL(ClientId) + "/packs";
			
			WWW assetRequest = new WWW(url);
			EventCurrent = "Loading new packs list: " + assetRequest.progress.ToString();
			yield return assetRequest;
			if (assetRequest.error != null)
			{
				EventCurrent += assetRequest.error;
				NativeUtils.NativeLog (EventCurrent);
				assetListCallback(null);
				yield break;
			}
			
			// Deletes the file first so that OpenOrCreate writes a fresh file and no bytes from a
			// longer old manifest remain.
			File.Delete(assetListPath);
			
			FileStream outStream = new FileStream(assetListPath, FileMode.OpenOrCreate, FileAccess.Write);
			StreamWriter writer = new StreamWriter(outStream);
			writer.Write(assetRequest.text);
			writer.Close();
			outStream.Close(); 
		}
		
		Dictionary<string, string> newAssetHashes = ParsePackInfo(ReadFileText(assetListPath));
		// прогоняем полученный список файлов
		
		foreach( KeyValuePair<string, string> asset in newAssetHashes)
		{
			// The keys are already stripped of one extension; this also cuts at the first
			// remaining dot, so "a.b" requests "a".
			string assetName = asset.Key.Split("."[0])[0]; //"."

			if(!string.IsNullOrEmpty(assetName))
			{
				bool isDownloaded = false;
				// With no "packs_list", every listed asset counts as not downloaded and is queued.
				if ( downloadedFiles != null )
				{
					isDownloaded = IsFileDownloaded(asset.Key, downloadedFiles);
				}

				// Queues an asset if it is not downloaded, or if the previous manifest recorded a
				// different hash for it. Downloaded assets missing from the old manifest are not
				// queued.
				if((!isDownloaded) || ((oldAssetHashes.ContainsKey(asset.Key)) && (oldAssetHashes[asset.Key] != asset.Value)))
				{
					string assetURL = GetAssetURL(assetName);	
					res.Add(assetURL);
				}
			}
		}
		
		EventCurrent = "Load list finish success. Got " + res.Count + " DLC on server for donwload.";
		NativeUtils.NativeLog (EventCurrent);
		
		assetListCallback(res);
	}
	
	public static string GetAssetURL(string assetName)
	{
		string path = "https://" + IrisUrl + "/assets/" + WWW.EscapeURL(ClientId) + "/" + assetName;
		return path;
	}
}
