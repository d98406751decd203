/*
 * Fetches in-app purchase products and promotions from a remote store and keeps the results in
 * static fields. Each retrieve coroutine first asks a configuration server for the store endpoint,
 * falling back to a built-in default. The lookup key is a client ID built from the product ID, the
 * native GGI string, the app version and "android". It then POSTs form parameters, built with
 * addToParamList and constructRequest, to that endpoint. A coarse state moves to REQUEST_SENT and
 * then RESPONSE_RECEIVED around each call; it is read through state and cleared with resetState.
 * The methods yield on WWW requests, so they must be run as Unity coroutines for those waits to
 * happen.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Static manager for in-app purchase products and promotions.

public static class EcommerceManager {

/* private string data. */
    private const string APP_ID = "YOUR_APP_ID";
    /// <summary>
    /// Sent as the "udid" parameter by both request builders.
    /// </summary>
    private const string PLATFORM_ID = "3126";
    private const string ECOMMERCE_VERSION = "1.0";
    private const string GGI = "YOUR_GGI";
    private const bool IS_GAME_GOLD = true;
    private const bool NOTIFY_ONLINE_SERVER = false;
    /// <summary>
    /// Base of the configuration lookup; the client ID is appended directly, with no separator
    /// added.
    /// </summary>
    private const string EVE_URL = "http://eve.example:20001/config/";

/* Public internal class for managing ecommerce products. */
     public class CECommerceProduct
     {
         /// <summary>
         /// Every field holds raw text taken from the comma-separated store reply; none is
         /// converted to a number.
         /// </summary>
         public string id;
         public string previewImageURL;
         /// <summary>
         /// consumableAmount takes the last "|"-separated amount and oldConsumableAmount the first,
         /// so a single amount fills both with the same value.
         /// </summary>
         public string consumableAmount;
         public string oldConsumableAmount;
         public string price;
         public string localizedPrice;

         public CECommerceProduct()
         {
         }
     };
     
/* Delegation and Event handling. */
    public delegate void PromosLoadedHandler(bool wasLoaded);
    /// <summary>
    /// retrievePromos raises this with true only when the promo reply parsed into an IAPInfo. It
    /// raises it with false on a request error, an empty body or a parse failure. With no
    /// subscribers the null checks skip it.
    /// </summary>
    public static event PromosLoadedHandler PromosLoadedEvent;

/* public data. */
    public static CECommerceProduct[] products;
    public static string downloadURL;
    /// <summary>
    /// Both register coroutines reset this to false.
    /// </summary>
    public static bool lastResponseError;
    
/* Private internal state enumerator. */
    public enum EcommerceManagerState {IDLE, REQUEST_SENT, RESPONSE_RECEIVED};
    /// <summary>
    /// Starts as IDLE, the enum's default. It becomes REQUEST_SENT before the config request and
    /// RESPONSE_RECEIVED at the end of each retrieve coroutine, whether or not the store call
    /// succeeded.
    /// </summary>
    private static EcommerceManagerState  m_eState;

    /// <summary>
    /// Set only by retrievePromos; it keeps its previous value when the promo request fails or any
    /// step of the JSON path is missing.
    /// </summary>
    public static string locPromoDescription;

    /// <summary>
    /// Null until retrievePromos gets a non-empty reply without error; a later reply that fails to
    /// parse overwrites it with null.
    /// </summary>
    public static IAPPricingXMLParser.IAPInfo IAPPromosInfo       
    {       
        get        
        {
            return m_IAPParser;        
        }
    }

    private static IAPPricingXMLParser.IAPInfo m_IAPParser = null;

    /// <summary>
    /// Native exports that each return a pointer to an ANSI C string; callers copy it into a
    /// managed string with Marshal.PtrToStringAnsi.
    /// </summary>
    [DllImport("androidcore")]
    private static extern IntPtr UnityOS_GetGGI();

    [DllImport("androidcore")]
    private static extern IntPtr UnityOS_GetGGICode();

    /*
     *  Ecommerce Manager specific functions
     */
	
	private static void Update() {
		
	}
	   
     /// <summary>
     /// Builds the consumable-list request, resolves the store endpoint through the config server,
     /// POSTs the request and parses the reply into products. The currency argument is sent as
     /// inc_prices. The reply is a leading count followed by four fields per product. products is
     /// replaced only when that count is non-negative and no transport error occurred; otherwise it
     /// keeps its previous contents.
     /// </summary>
     public static IEnumerator retrieveProductIDs(string currency)
     {
        ArrayList aryParamList = new ArrayList();
        addToParamList(aryParamList, "action", "consumablelist");

        IntPtr ggiCodePtr = UnityOS_GetGGICode();
        string appID = Marshal.PtrToStringAnsi(ggiCodePtr);        
        // One specific code returned by the native layer is swapped for another before being sent
        // as "app".
        if (appID.Equals("YOUR_APP_CODE"))
            appID = "YOUR_STORE_APP_CODE";            
        addToParamList(aryParamList, "app", appID);
        addToParamList(aryParamList, "type", "all");
        addToParamList(aryParamList, "udid", PLATFORM_ID);
        addToParamList(aryParamList, "getmode", "1");
        IntPtr ggiPtr = UnityOS_GetGGI();
        addToParamList(aryParamList, "ggi", Marshal.PtrToStringAnsi(ggiPtr));
        addToParamList(aryParamList, "inc_cash_amounts", "1");
        addToParamList(aryParamList, "inc_promo_amounts", "1");
        addToParamList(aryParamList, "inc_prices", currency);
		// Reads the current level from the PlayerStats singleton, so that instance must exist when
		// this coroutine runs.
		addToParamList(aryParamList, "plvl", PlayerStats.Instance.level.ToString());
        
        IntPtr stringPtr = UnityOS_GetGGI();
        // The client ID has the form productID:GGI:version:android and becomes the path after
        // EVE_URL.
        string         clientID = OfflinePricingManager.Instance.GetProductID() + ":" + Marshal.PtrToStringAnsi(stringPtr) + ":" + VersionNumber.Instance.GetVersion() + ":android";
        m_eState = EcommerceManagerState.REQUEST_SENT;
        WWW eveRequest = new WWW(EVE_URL + clientID);
        // A failed config request is not fatal; it only sets PremiumStoreScript.EveError and the
        // default endpoint is used.
        yield return eveRequest;
        
        // Default store endpoint, kept when the config request fails, returns no text, or lacks an
        // "apple_iap" string.
        string eCommerceURL = "http://iap.example/partners/igcontents_test/";
        if(eveRequest.error == null)
        {
//          Filling parser with response.
            if(!string.IsNullOrEmpty(eveRequest.text))
            {
                JSONSharp.JSONReader parser = new JSONSharp.JSONReader(eveRequest.text);    
                if(parser != null )
                {
                    // The cast expects the top-level JSON value to be an object; only its
                    // "apple_iap" entry is read.
                    JSONSharp.Values.JSONObjectValue fullString = (JSONSharp.Values.JSONObjectValue)parser.read();
                    if( fullString != null )
                    {
                        JSONSharp.Collections.JSONObjectCollection fullStringList = fullString.ToObjectCollection();
                        if (fullStringList != null)
                        {
                            JSONSharp.Values.JSONStringValue eCommerceJSONURL = fullStringList["apple_iap"] as JSONSharp.Values.JSONStringValue;						
                            // A missing or non-string "apple_iap" entry leaves the default
                            // endpoint in place.
                            eCommerceURL = ((eCommerceJSONURL != null) ? eCommerceJSONURL.Value : eCommerceURL);        
                        }
                    }
                }
            }
            PremiumStoreScript.EveError = false;
        }
        else
        {
            PremiumStoreScript.EveError = true;
            Debug.Log("Eve request had an ERROR:  " + eveRequest.error);
        }
        
        string strContentData = constructRequest(aryParamList);
        Debug.Log("!!!!!!!! ECOMMERCE REQUEST:  " + eCommerceURL + " DATA: " + strContentData);
        // sendRequest starts a POST; the yield below waits until it finishes.
        WWW wwwContentData = sendRequest(eCommerceURL, strContentData);
        yield return wwwContentData;

        string[] aryContentResponse = wwwContentData.text.Split(',');
        Debug.Log("!!!!!!!! ECOMMERCE RESPONSE:  " + wwwContentData.text);
        
        // A transport error or a negative leading count counts as failure and leaves products
        // unchanged.
        if (wwwContentData.error != null || aryContentResponse.Length == 0 || Convert.ToInt32(aryContentResponse[0]) < 0)
        {
            Debug.Log("ERROR in in-app purchasing");
        }
        else
        {
            // Example: "2,p1,img1,10|15,0.99,p2,img2,20,1.99" gives two products. Product 0 reads
            // fields 1 to 4 and product 1 fields 5 to 8. "10|15" gives old amount 10 and new 15,
            // and "20" gives 20 for both.
            int nContentCount = Convert.ToInt32(aryContentResponse[0]);
            products = new CECommerceProduct[nContentCount];
            for(int index = 0; index < nContentCount; index ++)
            {
                products[index] = new CECommerceProduct();
                products[index].id = aryContentResponse[index * 4 + 1];
                products[index].previewImageURL = aryContentResponse[index * 4 + 2];

                string[] amounts = aryContentResponse[index * 4 + 3].Split('|');

                products[index].consumableAmount = amounts[amounts.Length - 1];
                products[index].oldConsumableAmount = amounts[0];

                products[index].price = aryContentResponse[index * 4 + 4];
            }
        }

        // Reached on both the success and failure paths, so RESPONSE_RECEIVED means finished, not
        // succeeded.
        m_eState = EcommerceManagerState.RESPONSE_RECEIVED;
     }

     /// <summary>
     /// Replaces products with count empty entries whose fields are all null; a count of 0 gives an
     /// empty array.
     /// </summary>
     public static void initProductArray(int count)
     {
         products = new CECommerceProduct[count];
         for(int index = 0; index < count; index ++)
         {
             products[index] = new CECommerceProduct();
         }
     }

     /// <summary>
     /// Resolves the endpoint the same way as retrieveProductIDs but does not touch
     /// PremiumStoreScript.EveError. It then sends a get_promos request with v=2.0. The reply text
     /// goes to IAPPricingXMLParser to fill IAPPromosInfo, and the same text is read as JSON to
     /// extract a localized promo description.
     /// </summary>
     public static IEnumerator retrievePromos()
     {
         Debug.Log("Entering Retrieve Promos! &&&&&");
         ArrayList aryParamList = new ArrayList();
         addToParamList(aryParamList, "action", "get_promos");
         IntPtr stringPtr = UnityOS_GetGGICode();
         addToParamList(aryParamList, "app", Marshal.PtrToStringAnsi(stringPtr));
         addToParamList(aryParamList, "udid", PLATFORM_ID);
         addToParamList(aryParamList, "v", "2.0");
         
         stringPtr = UnityOS_GetGGI();
         string clientID = OfflinePricingManager.Instance.GetProductID() + ":" + Marshal.PtrToStringAnsi(stringPtr) + ":" + VersionNumber.Instance.GetVersion() + ":android";
         m_eState = EcommerceManagerState.REQUEST_SENT;
         
         WWW eveRequest = new WWW(EVE_URL + clientID);
         yield return eveRequest;
         
         string eCommerceURL = "http://iap.example/partners/igcontents_test/";
         // Here an error and empty text both skip parsing, and the default endpoint is used.
         if(eveRequest.error == null && !string.IsNullOrEmpty(eveRequest.text))
         {
// Parsing with JSON!

             JSONSharp.JSONReader parser = new JSONSharp.JSONReader(eveRequest.text);    
             if(parser != null )
             {
                 JSONSharp.Values.JSONObjectValue fullString = (JSONSharp.Values.JSONObjectValue)parser.read();
                 if( fullString != null )
                 {
                     JSONSharp.Collections.JSONObjectCollection fullStringList = fullString.ToObjectCollection();
                     if (fullStringList != null)
                     {
                         JSONSharp.Values.JSONStringValue eCommerceJSONURL = fullStringList["apple_iap"] as JSONSharp.Values.JSONStringValue;						
                         eCommerceURL = ((eCommerceJSONURL != null) ? eCommerceJSONURL.Value : eCommerceURL);        
                     }
                 }     
             }
         }

         string strContentData = constructRequest(aryParamList);

         WWW wwwContentData = sendRequest(eCommerceURL, strContentData);
         yield return wwwContentData;
         
         // On failure the event is raised with false, and IAPPromosInfo and locPromoDescription
         // keep their previous values.
         if (wwwContentData.error != null || wwwContentData.text.Length == 0)
         {
             Debug.Log("ERROR in fetching IAP promos");
             if( PromosLoadedEvent != null )
                PromosLoadedEvent(false);
         }
         else
         {
             IAPPricingXMLParser parser = new IAPPricingXMLParser();
             m_IAPParser = parser.ParseString( wwwContentData.text );
             
             if( m_IAPParser != null )
             {
                // The event fires before locPromoDescription is updated below, so a handler
                // reading GetLocalizedString here still sees the previous description.
                if( PromosLoadedEvent != null )
                    PromosLoadedEvent(true);
             }
             else
             {
                Debug.LogError("IAP Promo ERROR: There was an error parsing the XML response.");

                if( PromosLoadedEvent != null )
                    PromosLoadedEvent(false);
             }

//   Extract the localized promo description
             JSONSharp.JSONReader parsing = new JSONSharp.JSONReader(wwwContentData.text);

             // The path read is promo_tags[0].promo_descriptions.<language code>. It runs even
             // when the parse above failed, and any missing or wrongly typed step leaves
             // locPromoDescription unchanged.
             JSONSharp.Values.JSONObjectValue completeString = null;
             JSONSharp.Collections.JSONObjectCollection fullDict = null;
             JSONSharp.Collections.JSONArrayCollection promoTags = null;
             JSONSharp.Values.JSONObjectValue promoTagsDictObject = null;
             JSONSharp.Collections.JSONObjectCollection promoTagsDict = null;
             JSONSharp.Values.JSONObjectValue promoDescriptionsDictObject = null;
             JSONSharp.Collections.JSONObjectCollection promoDescriptionsDict = null;

             JSONSharp.Values.JSONStringValue saleTag = null;
             if( parsing != null )
             {
                    completeString = parsing.read() as JSONSharp.Values.JSONObjectValue;
                    if( completeString != null )
                    {
                        fullDict = completeString.ToObjectCollection();
                        if( fullDict != null )
                        {
                            promoTags = fullDict["promo_tags"] as JSONSharp.Collections.JSONArrayCollection;
                            // Only the first entry of promo_tags is used.
                            if( promoTags != null && promoTags.Length > 0 )
                            {
                                promoTagsDictObject = promoTags[0] as JSONSharp.Values.JSONObjectValue;
                                if( promoTagsDictObject != null )
                                {
                                    promoTagsDict = promoTagsDictObject.ToObjectCollection();
                                    if( promoTagsDict != null )
                                    {
                                        promoDescriptionsDictObject = promoTagsDict["promo_descriptions"] as JSONSharp.Values.JSONObjectValue;
                                        if( promoDescriptionsDictObject != null )
                                        {
                                            promoDescriptionsDict = promoDescriptionsDictObject.ToObjectCollection();
                                            if( promoDescriptionsDict != null )
                                            {
                                                // A font is chosen only for EN, JA, KO and ZH; for
                                                // the other languages fontFile stays null and no
                                                // glyph check is done. A language outside this
                                                // switch leaves saleTag null.
                                                SpriteFont fontFile = null;
                                                switch( LocalizationText.Language )
                                                {
                                                case Languages.EN:
                                                    saleTag = promoDescriptionsDict["en"] as JSONSharp.Values.JSONStringValue;
                                                    fontFile = FontStore.GetFont(LocalizeSpriteText.AyitaTextMedium);
                                                    break;
                                                case Languages.FR:
                                                    saleTag = promoDescriptionsDict["fr"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                case Languages.DE:
                                                    saleTag = promoDescriptionsDict["de"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                case Languages.IT:
                                                    saleTag = promoDescriptionsDict["it"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                case Languages.ES:
                                                    saleTag = promoDescriptionsDict["es"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                case Languages.JA:
                                                    saleTag = promoDescriptionsDict["ja"] as JSONSharp.Values.JSONStringValue;
                                                    fontFile = FontStore.GetFont(LocalizeSpriteText.MatisseTextMedium);
                                                    break;
                                                case Languages.KO:
                                                    saleTag = promoDescriptionsDict["ko"] as JSONSharp.Values.JSONStringValue;
                                                    fontFile = FontStore.GetFont(LocalizeSpriteText.EunjinBTextMedium);
                                                    break;
                                                case Languages.ZH:
                                                    saleTag = promoDescriptionsDict["zh"] as JSONSharp.Values.JSONStringValue;
                                                    fontFile = FontStore.GetFont(LocalizeSpriteText.WenQuanYiTextMedium);
                                                    break;
                                                case Languages.PT:
                                                    saleTag = promoDescriptionsDict["pt"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                case Languages.RU:
                                                    saleTag = promoDescriptionsDict["ru"] as JSONSharp.Values.JSONStringValue;
                                                    break;
                                                }
                                                if( saleTag != null )
                                                {
                                                    locPromoDescription = saleTag.Value;
                                                    
                                                    bool notInFontFile = false;
                                                    // Each character is looked up in the font, and an id
                                                    // of 0 marks a missing glyph; the first such
                                                    // character stops the scan.
                                                    for( int i = 0; i < locPromoDescription.Length; i++ )
                                                    {
                                                        char c = locPromoDescription[i];
                                                        if( fontFile != null )
                                                        {
                                                            SpriteChar sc = fontFile.GetSpriteChar(c);
                                                            if( sc.id == 0 )
                                                            {
                                                                notInFontFile = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if( notInFontFile )
                                                    {
                                                        // Replaces the description with the localized
                                                        // generic on-sale text rather than show characters
                                                        // the chosen font cannot draw.
                                                        locPromoDescription = LocalizationText.GetText("PREMIUMSTORE_TOPIC_NOWONSALE");
                                                    }
                                                }
                                                else
                                                {
                                                    // Used when the current language's entry is missing
                                                    // or not a string; this text is fixed, not
                                                    // localized.
                                                    locPromoDescription = "No promo description available!";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
             }
         }
         
         // Set whether or not any promo data or description was found.
         m_eState = EcommerceManagerState.RESPONSE_RECEIVED;
     }

     /// <summary>
     /// Encodes the string as UTF-8 and then Base64; for example "hi" becomes "aGk=".
     /// </summary>
     public static string encodeToBase64(string source)
     {
         Encoding utf8Encoding = Encoding.UTF8;
         byte[] utf8Bytes = utf8Encoding.GetBytes(source);
         string enc = Convert.ToBase64String(utf8Bytes);
         return enc;
     }

     /// <summary>
     /// Sends nothing. It marks success at once by clearing lastResponseError and setting
     /// RESPONSE_RECEIVED, then yields "1" once and ends.
     /// </summary>
     public static IEnumerator registerTransaction(string strProductID, string strTransactionReceipt)
     {
         lastResponseError = false;
         m_eState = EcommerceManagerState.RESPONSE_RECEIVED;

		 yield return "1";
     }

     /// <summary>
     /// Behaves the same as registerTransaction: success is recorded immediately and a single "1"
     /// is yielded.
     /// </summary>
     public static IEnumerator registerConsumableTransaction(string strProductID, string strTransactionReceipt, string strLanvoNoID)
     {
         lastResponseError = false;
         m_eState = EcommerceManagerState.RESPONSE_RECEIVED;

		 yield return "1";
     }
     
     /*
      * Utility functions 
      */

     static private void addToParamList(ArrayList aryParamList, string strParamName, string strParamValue)
     {
         // Names and values are stored as alternating entries, which constructRequest relies on by
         // stepping two at a time.
         aryParamList.Add(strParamName);
         aryParamList.Add(strParamValue);
     }

     
     /// <summary>
     /// Example: ["action","get_promos","v","2.0"] becomes "action=get_promos&amp;v=2.0". Names and
     /// values are joined exactly as given.
     /// </summary>
     static private string constructRequest(ArrayList aryParamList)
     {
         string strContentData = string.Empty;
         for(int index = 0; index < aryParamList.Count; index += 2)
         {
             strContentData += (string)aryParamList[index];
             strContentData += "=";
             strContentData += (string)aryParamList[index + 1];
             strContentData += "&";
         }
         // Drops the trailing "&" left by the loop; both callers add parameters first, so the
         // string is not empty here.
         strContentData = strContentData.Substring(0, strContentData.Length - 1);

         return strContentData;
     }

     /// <summary>
     /// Encodes the form string as UTF-8 and passes it as the body, which makes WWW issue a POST.
     /// The request starts immediately, and the caller yields on the returned object.
     /// </summary>
     static private WWW sendRequest(string strUrl, string strData)
     {
         byte[] bytedata = System.Text.Encoding.UTF8.GetBytes(strData);
         WWW request = new WWW(strUrl, bytedata);
         return request;

     }

     /*
      * fucntions for getting and setting Ecommerece manager state
      */

     static public EcommerceManagerState state
     {
         get{ return m_eState;}
     }
     /// <summary>
     /// The only way back to IDLE in this class; the coroutines never set it.
     /// </summary>
     static public void resetState()
     {
         m_eState = EcommerceManagerState.IDLE;
     }
	 
	 static public string GetGGI()
     {
         IntPtr stringPtr = UnityOS_GetGGI();
         return Marshal.PtrToStringAnsi(stringPtr);
     }

     /// <summary>
     /// Returns null until retrievePromos has set a description.
     /// </summary>
     static public string GetLocalizedString()
     {
         return locPromoDescription;
     }
}
