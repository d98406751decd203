/*
 * A lazily created Unity singleton that fetches offline item pricing over HTTP and exposes the
 * parsed result. LoadPricingData attaches a one-shot logging handler and starts the
 * loadProductInfo coroutine. That coroutine first asks a config service for an alternate pricing
 * base URL, then requests the price list and hands the body to OfflinePricingXMLParser. Listeners
 * learn the outcome through PricingLoadedEvent, and IsDataLoaded and OfflineInfo hold the result
 * afterwards. Separately, Update waits for connectivity and then checks once for on-sale clothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JSONSharp;
using JSONSharp.Values;
using JSONSharp.Collections;

public class OfflinePricingManager : MonoBehaviour
{
	private OfflinePricingManager()
	{
		
	}

	private static OfflinePricingManager s_instance = null;
	/// <summary>
	/// The first access creates a GameObject, parents it under the object named _Persistent Objects
	/// and adds this component to it. Later accesses return the same instance.
	/// </summary>
	public static OfflinePricingManager Instance
	{
		get 
		{ 
			if (s_instance == null)
			{
				s_gameObject = new GameObject ();
				s_gameObject.transform.parent = GameObject.Find("_Persistent Objects").transform;
				s_instance = s_gameObject.AddComponent<OfflinePricingManager>();
				s_gameObject.name = "OfflinePricingManager_GameObject_Singleton";
			}
			
			return s_instance; 
		}
	}

	void Start()
	{
		Debug.Log ("AWAKENING OFFLINE PRICING MANAGER!");
	}
	
	public bool IsDataLoaded 
	{
		get { return m_isDataLoaded; }
	}
	
	public OfflinePricingXMLParser.OfflineInfo OfflineInfo
	{
		get { return m_offlineInfo; }
	}
	
	public void LoadPricingData()
	{
		// The handler removes itself after its first call, so each LoadPricingData call adds one
		// subscription that the next load result consumes.
		this.PricingLoadedEvent += new OfflinePricingLoadedHandler(OnOfflinePricingLoaded);
		
		StartCoroutine(loadProductInfo());
	}
	
	IEnumerator loadProductInfo()
	{
		Debug.LogWarning("Enter to loadProductInfo");
		
		// The client identifier is product, GGI, version and platform joined by colons, then
		// appended to the config URL path.
		string clientID = PRODUCT_ID + ":" + EcommerceManager.GetGGI () + ":" + VersionNumber.Instance.GetVersion () + ":" + PLATFORM;
		WWW eveRequest = new WWW(EVE_URL + clientID);
		yield return eveRequest;
		
		string offlinePricingURL = OFFLINE_PRICING_URL + GLUE;
		
		Debug.LogWarning ("the first URL: " + offlinePricingURL);
		
		// Only a successful config response can change the URL. On a request error, empty text or
		// a missing offline_items string the default base is kept, and GLUE is appended in either
		// case.
		if (eveRequest.error == null)
		{
			Debug.LogWarning ("Eve error");
			
			if (!string.IsNullOrEmpty (eveRequest.text))
			{
				Debug.LogWarning ("Eve error: " + eveRequest.text);
				
				JSONReader parser = new JSONReader(eveRequest.text);
                if (parser != null)
                {
					JSONObjectValue JSONValue = (JSONObjectValue)parser.read();
                    if (JSONValue != null)
                    {
                        JSONObjectCollection values = JSONValue.ToObjectCollection();
                        if (values != null)
                        {
                            JSONStringValue test = values["offline_items"] as JSONStringValue;
                            offlinePricingURL = test != null ? test.Value + GLUE : offlinePricingURL;
                        }
                    }
				}
			}
		}
		
		// With the default base, the query becomes ?product=1279&platform=android&st=1.
		WWW productsRequest = new WWW(offlinePricingURL + PRODUCT_ID + PLATFORM_CODE + GET_SERVER_TIME);
		
		Debug.LogWarning("Final URL: " + offlinePricingURL + PRODUCT_ID + PLATFORM_CODE + GET_SERVER_TIME);
		
		yield return productsRequest;

		Debug.Log(productsRequest.text);
		
		// Each branch raises PricingLoadedEvent once: false for a transport error or an unparsed
		// response, and true only when the parser produced an OfflineInfo.
		if (productsRequest.error != null)
		{
			Debug.LogError(productsRequest.error);
			
			if (PricingLoadedEvent != null)
			{
				PricingLoadedEvent(this, false);
			}
		}
		else
		{
			OfflinePricingXMLParser parser = new OfflinePricingXMLParser();
			parser.ParseString(productsRequest.text);
			
			Debug.LogWarning("XML: " + productsRequest.text);
			
			m_offlineInfo = parser.productInfo;
			
			if (m_offlineInfo != null)
			{
				// Nothing in this class sets the flag back to false, so it stays true even if a
				// later load leaves m_offlineInfo null.
				m_isDataLoaded = true;
				
				if (PricingLoadedEvent != null)
				{
					PricingLoadedEvent(this, true);
				}
			}
			else
			{
				Debug.LogError("Offlini Pricing ERROR: There was and error parsing the XML response.");
				
				if (PricingLoadedEvent != null)
				{
					PricingLoadedEvent(this, false);
				}
			}
		}
	}
	
	void OnOfflinePricingLoaded (object sender, bool wasLoaded)
	{
		this.PricingLoadedEvent -= new OfflinePricingLoadedHandler(OnOfflinePricingLoaded);
		
		Debug.Log("The data was loaded: " + wasLoaded.ToString());
	}
	
	public string GetProductID()
	{
		return ECOMMERCE_OFFLINE_PRODUCT_ID;
	}
	
	public delegate void OfflinePricingLoadedHandler(object sender, bool wasLoaded);
	public event OfflinePricingLoadedHandler PricingLoadedEvent;
	
	private static GameObject s_gameObject;
	
	private const string ECOMMERCE_OFFLINE_PRODUCT_ID = "1279";
	private const string PRODUCT_ID = "1279";
	
	private const string PLATFORM = "android";
	private const string PLATFORM_CODE = "&platform=android";
	private const string GET_SERVER_TIME = "&st=1";
	
	private const string EVE_URL = "http://eve.config.example:20001/config/";
	private const string OFFLINE_PRICING_URL = "http://confirmation.pricing.example/partners/offline_ingame/item_list.php";
	private const string GLUE = "?product=";

	/// <summary>
	/// Update state: the seconds accumulated before the sale check, and whether the check has run.
	/// </summary>
	private float firstCheckTimeLimit = 30.0f;
	private float firstCheckTimer = 0.0f;
	private bool firstCheckMade = false;
	
	public static bool clothingSaleOn = false;
	
	/// <summary>
	/// Counts frame time up to 30 seconds. While offline, or before ClothingInfo exists, the timer
	/// restarts. After one successful check it never runs again, so this is the only place
	/// clothingSaleOn is set, and only ever to true.
	/// </summary>
	void Update()
	{
		if (!firstCheckMade)
		{
			firstCheckTimer += Time.deltaTime;
			
			if (firstCheckTimer >= firstCheckTimeLimit)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					firstCheckTimer = 0.0f;
				}
				else
				{
					if (ClothingInfo.Instance != null)
					{
						List<GridOfClothes.ItemEntry> costumes = ClothingInfo.Instance.GetOnSaleItems();
						
						if (costumes != null)
						{
							if (costumes.Count > 0)
							{
								clothingSaleOn = true;
							}
						}
						
						firstCheckMade = true;
					}
					else
					{
						firstCheckTimer = 0.0f;
					}
				}
			}
		}
	}
	
	private bool m_isDataLoaded = false;
	private OfflinePricingXMLParser.OfflineInfo m_offlineInfo;
}
