/*
 * Fetches a top ten list of item IDs from a server on request and maps it to shop items. LoadTop10
 * starts a coroutine that sends an encoded query, cuts the space-separated IDs out of the reply,
 * stores them in ItemIDs, sets IsDataLoaded and raises Top10LoadedEvent with true; request or
 * server errors raise it with false. GetTop10List then resolves the stored IDs against the item
 * database. The single instance lives under the _Persistent Objects object and is found or created
 * on first use of Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Top10Manager : MonoBehaviour
{
	private const string s_serverURL = "http://top10.service.example/ope/GenericXPlayer_v1.php?v=4&b=";
	private const string s_blobEncodeTable = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_-";
	
	private const string s_gameGGI = "YOUR_GAME_GGI";
	
	public delegate void Top10LoadedHandler(object sender, bool wasLoaded);
	/// <summary>
	/// Raised at most once per load, with false on a request or server error and with true after
	/// ItemIDs is filled.
	/// </summary>
	public event Top10LoadedHandler Top10LoadedEvent = null;
	
	private static GameObject s_gameObject = null;
	private static Top10Manager s_instance = null;
	
	private int[] m_itemIDs;
	
	private bool m_isDataLoaded = false;
		
	public static Top10Manager Instance
	{
		get
		{
			if(s_instance == null)
			{
				// Runs only while s_instance is null. An existing holder is reused when found by
				// its full path; otherwise a new object is created under _Persistent Objects and
				// given the same name, so later path lookups find it.
				GameObject persistentObjectHolder = GameObject.Find("/_Persistent Objects/Top10Manager_GameObject_Singleton");
				
				if (persistentObjectHolder == null) 
				{
					s_gameObject = new GameObject();
					s_gameObject.transform.parent = GameObject.Find("_Persistent Objects").transform;
					s_instance = s_gameObject.AddComponent<Top10Manager>();
					s_gameObject.name = "Top10Manager_GameObject_Singleton";
				}
				else 
				{
					s_instance = persistentObjectHolder.GetComponent<Top10Manager>();
				}
			}
			return s_instance;
		}
	}
	
	public int[] ItemIDs
	{
		get
		{
			return m_itemIDs;
		}
	}
	
	public bool IsDataLoaded
	{
		get
		{
			return m_isDataLoaded;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Transforms text into e-commerce blob format.
	/// </summary>
	/// <returns>
	/// The blob encoded string.
	/// </returns>
	/// <param name='source'>
	/// Text to be transformed as a string
	/// </param>
	public string EncodeBlob(string source)
	{
		if (source == null)
		{
			return null;
		}
		StringBuilder result = new StringBuilder();
		// Packs every three characters into four table characters of six bits each: the low 6 bits
		// of the first; bits 6 and 7 of the first with the low 4 of the second; the high 4 of the
		// second with the low 2 of the third; then bits 2 to 7 of the third. A 7-character string
		// gives packages 6, so two groups of four plus a two-character tail, 10 characters in all;
		// an empty string gives an empty result.
		int remainder = source.Length % 3;
		int packages = source.Length - remainder;
		char[] encoded = new char[4];
		for (int i = 0; i < packages; i += 3)
		{
			//swap bytes from the source string
			encoded[0] = s_blobEncodeTable[source[i] & 0x3f];
			encoded[1] = s_blobEncodeTable[(source[i] >> 6) + ((source[i+1] & 0x0f) << 2)];
			encoded[2] = s_blobEncodeTable[((source[i+1] & 0xf0) >> 4) | ((source[i+2] & 0x03) << 4)];
			encoded[3] = s_blobEncodeTable[(source[i+2] & 0xfc) >> 2];
			result.Append(encoded);
		}
		
		if (remainder != 0)
		{
			// A tail of one character becomes two output characters and a tail of two becomes
			// three; no padding is added.
			if (source.Length - packages == 1)
			{
				encoded = new char[2];
				//swap bytes from the source string
				encoded[0] = s_blobEncodeTable[source[packages] & 0x3f]; 
				encoded[1] = s_blobEncodeTable[source[packages] >> 6];
				result.Append(encoded);
			}
			else 
			{
				encoded = new char[3];
				//swap bytes from the source string
				encoded[0] = s_blobEncodeTable[source[packages] & 0x3f]; 
				encoded[1] = s_blobEncodeTable[(source[packages] >> 6) | ((source[packages+1] & 0x0f) << 2)];
				encoded[2] = s_blobEncodeTable[(source[packages+1] & 0xf0) >> 4];
				result.Append(encoded);
			}	
		}
		return result.ToString();
	}
	
	/// <summary>
	/// Loads the top10 from the server.
	/// </summary>
	public void LoadTop10()
	{
		StartCoroutine(loadTop10());
	}
	
	/// <summary>
	/// Loads the top10 list from the server and updates the UI.
	/// </summary>
	private IEnumerator loadTop10()
	{
		// The query joins the game id and app version with bars before encoding, and the encoded
		// text is appended to the URL.
		WWW productsRequest = new WWW(s_serverURL +	EncodeBlob("g|166|i|" + s_gameGGI + "|ver|" + VersionNumber.Instance.GetVersion()));
        yield return productsRequest;
		
        if (productsRequest.error != null)
		{
            Debug.LogError("Top 10 ERROR:" + productsRequest.error);
			if(Top10LoadedEvent != null)
				Top10LoadedEvent(this, false);
		}
		else if(productsRequest.text.Contains("error"))
		{
            // Any reply whose text contains "error" anywhere is treated as a server failure.
            Debug.LogError("Top 10 ERROR: The server returned an error.");
			if(Top10LoadedEvent != null)
				Top10LoadedEvent(this, false);
		}
		else
		{			
			const string startSectionTagBase64 = "g|166|r|s|v|";
			
			//search for the items tag in the product list
			int tagStart = productsRequest.text.IndexOf(startSectionTagBase64);
			// If the tag, or the bar closing the list, is missing, the coroutine ends without
			// raising the event and IsDataLoaded keeps its previous value.
			if(tagStart == -1) yield break;
			
			// Skips past the tag so the substring holds only the text up to the next bar, which is
			// the ID list.
			tagStart += startSectionTagBase64.Length;
			int tagEnd = productsRequest.text.IndexOf("|", tagStart);
			if(tagEnd == -1) yield break;
						
			string itemString = productsRequest.text.Substring(tagStart, tagEnd - tagStart);
			string[] items = itemString.Split(' ');
			
			
			m_itemIDs = new int[items.Length];
			
			int tmpItemID = 0;
			for(int i=0;i<items.Length;i++)
			{
				// int.TryParse sets tmpItemID to 0 when an entry does not parse, such as the empty
				// piece left by two adjacent spaces, so that slot holds 0.
				int.TryParse(items[i], out tmpItemID); 
				m_itemIDs[i] = tmpItemID;
			}
			
			
			// Set only after the array is complete, so code that checks IsDataLoaded reads a
			// filled ItemIDs.
			m_isDataLoaded = true;

			if(Top10LoadedEvent != null)
				Top10LoadedEvent(this, true);
		}
    }
			
	/// <summary>
	/// Maps the requested item IDs to an item list.
	/// </summary>
	public List<GridOfClothes.ItemEntry> GetTop10List()
	{
		List<GridOfClothes.ItemEntry> toReturn = new List<GridOfClothes.ItemEntry>();
		
		// Keeps the order of the IDs. For each one it takes the first shop-visible item with that
		// e-commerce ID; IDs with no such item are skipped, so the list can hold fewer entries
		// than ItemIDs.
		for(int i=0;i<m_itemIDs.Length;i++)
		{		
			foreach(Item item in Database.Instance.items)
			{
				if( ! item.m_IsItemNeedShowInShop)
					continue;
				
				if(item.e_commerce_ID == m_itemIDs[i])
				{
					GridOfClothes.ItemEntry entry = new GridOfClothes.ItemEntry();
					entry.item = item;
					toReturn.Add(entry);
					break;
				}
			}
		}
		
		return toReturn;
	}
}
