/*
 * Parses the offline pricing XML response into product, item and promo data using System.Xml.
 * ParseString stores its outcome in a private field read through productInfo, and leaves that
 * field null when the text contains error_message or a required element is missing. It also writes
 * server_time into the static m_ServerTime, which is shared by all instances. Items and promos
 * become dictionaries keyed by id text, and bracketed promo item lists are split by
 * GetListFromString. Each call replaces the previous result.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class OfflinePricingXMLParser
{
	public class OfflineProductInfo
	{
		public int m_productID;
		public string m_productName;
	}

	/// <summary>
	/// One priced item. m_StartTime and m_EndTime keep the raw date text and are null when the
	/// element is absent.
	/// </summary>
	public class OfflineItemInfo
	{
		public int m_itemID;
		public OfflineCurrencyType m_currencyType;
		public int m_priceValue;
		public int m_previousPriceValue;
		public string m_StartTime;
		public string m_EndTime;
	}

	public class OfflinePromoInfo
	{
		public int m_promoID;
		public string m_description;
		public DateTime m_startDate;
		public DateTime m_endDate;
		public int m_rebate;
		public string[] m_items;
	}
	
	/// <summary>
	/// m_items or m_promos is null, not empty, when no entries were parsed.
	/// </summary>
	public class OfflineInfo
	{
		public OfflineProductInfo m_productInfo;
		public Dictionary<string, OfflineItemInfo> m_items;
		public Dictionary<string, OfflinePromoInfo> m_promos;
	}
	
	public enum OfflineCurrencyType{
		Cash = 0,
		Coin = 1
	}

	public OfflinePricingXMLParser()
	{
		
	}
	
	public OfflineInfo productInfo
	{
		get { return m_productInfo; }
	}
	
	public void ParseString(string XMLString)
	{
		// Any occurrence of error_message in the text clears the result without parsing.
		if (XMLString.Contains("error_message"))
		{	
			m_productInfo = null;
		}
		else
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver stops LoadXml from fetching external DTDs or entities. Malformed XML
			// makes LoadXml throw XmlException.
			doc.XmlResolver = null;
			
			doc.LoadXml(XMLString);
			
			OfflineProductInfo productInfo = new OfflineProductInfo();

			XmlNode productID = doc.SelectSingleNode("/offline_item_prices/product_id");
			if (productID != null)
			{
				productInfo.m_productID = int.Parse(productID.InnerText);
			}
			else 
			{
				m_productInfo = null;
				return;
			}

			XmlNode productName = doc.SelectSingleNode("/offline_item_prices/product_name");
			if (productName != null)
			{
				productInfo.m_productName = productName.InnerText;
			}
			else 
			{
				m_productInfo = null;
				return;
			}
			
			XmlNode xmlServerTime = doc.SelectSingleNode("/offline_item_prices/server_time");
			if (xmlServerTime != null)
			{
				// The field is static, so it outlives this parser and is overwritten by each parse
				// that reaches this point. It stays set if a later step fails.
				m_ServerTime = xmlServerTime.InnerText;
			}
			else 
			{
				m_productInfo = null;
				m_ServerTime = null;
				return;
			}
			
			XmlNode items = doc.SelectSingleNode("/offline_item_prices/items");
			XmlNode promos = doc.SelectSingleNode("/offline_item_prices/promos");
			
			XmlNodeList itemNodes = items != null ? items.SelectNodes("item") : null;
			
			if (items == null || promos == null || itemNodes == null)
			{
				m_productInfo = null;
				return;
			}
			
			Dictionary<string, OfflineItemInfo> itemsCollection = new Dictionary<string, OfflineItemInfo>();
			
			foreach(XmlNode node in itemNodes)
			{
				OfflineItemInfo itemInfo = new OfflineItemInfo();
				
				XmlNode itemID = node.SelectSingleNode("item_id");
				XmlNode priceType = node.SelectSingleNode("price_type");
				XmlNode priceValue = node.SelectSingleNode("price_value");
				XmlNode previousPriceValue = node.SelectSingleNode("previous_price_value");
				XmlNode startDate = node.SelectSingleNode("start_date");
				XmlNode endDate = node.SelectSingleNode("end_date");
				
				// An item missing any of these four children is skipped and the loop moves on.
				// start_date and end_date are optional.
				if (itemID == null || priceType == null || priceValue == null || previousPriceValue == null)
				{
					m_productInfo = null;
					continue;
				}
				
				itemInfo.m_itemID = int.Parse(itemID.InnerText);
				itemInfo.m_priceValue = int.Parse(priceValue.InnerText);
				itemInfo.m_previousPriceValue = int.Parse(previousPriceValue.InnerText);
				
				if(startDate != null)
				{
					itemInfo.m_StartTime = startDate.InnerText;
				}
				else
				{
					itemInfo.m_StartTime = null;
				}
				
				if(endDate != null)
				{
					itemInfo.m_EndTime = endDate.InnerText;
				}
				else
				{
					itemInfo.m_EndTime = null;
				}
				
				// The key is the text of the parsed integer, so item_id 007 is stored as "7", and
				// a repeated id replaces the earlier entry. The currency is set after insertion,
				// on the same object.
				itemsCollection[itemInfo.m_itemID.ToString()] = itemInfo;
				
				// This is an exact, case-sensitive match: any other price_type, including "Cash",
				// maps to Coin.
				if (priceType.InnerText == "cash")
				{
					itemInfo.m_currencyType = OfflineCurrencyType.Cash;
				}
				else
				{
					itemInfo.m_currencyType = OfflineCurrencyType.Coin;
				}
			}
			
			Dictionary<string, OfflinePromoInfo> promosCollection = new Dictionary<string, OfflinePromoInfo>();
			
			XmlNodeList promoNodes = promos.SelectNodes("promo");
			
			foreach(XmlNode node in promoNodes)
			{
				OfflinePromoInfo promoInfo = new OfflinePromoInfo();
				
				XmlNode promoID = node.SelectSingleNode("promo_id");
				XmlNode promoDescription = node.SelectSingleNode("description");
				XmlNode promoStart = node.SelectSingleNode("promo_start");
				XmlNode promoEnd = node.SelectSingleNode("expiration");
				XmlNode promoRebate = node.SelectSingleNode("rebate");
				XmlNode promoItems = node.SelectSingleNode("items_list");
				
				// Unlike an incomplete item, one incomplete promo discards the whole result.
				if (promoID == null || promoDescription == null || promoStart == null || promoEnd == null || promoRebate == null || promoItems == null)
				{
					m_productInfo = null;
					return;
				}
				
				promoInfo.m_promoID = int.Parse(promoID.InnerText);
				promoInfo.m_description = promoDescription.InnerText;
				promoInfo.m_startDate = DateTime.Parse(promoStart.InnerText);
				promoInfo.m_endDate = DateTime.Parse(promoEnd.InnerText);
				promoInfo.m_rebate = int.Parse(promoRebate.InnerText);
				if (promoItems.InnerText == "ALL")
				{
					promoInfo.m_items = new string[]{"ALL"};
				}
				else
				{
					// Bracketed text such as [12][15] becomes {"12","15"}, and text with no
					// brackets gives null.
					promoInfo.m_items = this.GetListFromString("[", "]", promoItems.InnerText);
				}
				
				// Keyed by the raw promo_id text rather than the parsed number, so 007 stays
				// "007".
				promosCollection[promoID.InnerText] = promoInfo;
			}
			
			if (itemsCollection.Count == 0)
			{
				itemsCollection = null;
			}
			
			if (promosCollection.Count == 0)
			{
				promosCollection = null;
			}
			
			m_productInfo = new OfflineInfo();
			m_productInfo.m_productInfo = productInfo;
			m_productInfo.m_items = itemsCollection;
			m_productInfo.m_promos = promosCollection;
		}
	}
	
	public static string m_ServerTime;
	
	/// <summary>
	/// Pairs each left delimiter with the next right delimiter, searching from the end of the
	/// previous pair. Returns null rather than an empty array when no pair is found.
	/// </summary>
	private string[] GetListFromString(string leftDelimiter, string rightDelimiter, string container)
	{
		List<string> elements = new List<string>();
		
		int pos1 = 0;
		int pos2 = 0;
		
		while(true)
		{
			pos1 = container.IndexOf(leftDelimiter, pos2);
			pos2 = container.IndexOf(rightDelimiter, pos2);
			
			if (pos1 == -1 || pos2 == -1) break;
			
			pos1 += leftDelimiter.Length;
			
			elements.Add(container.Substring(pos1, pos2 - pos1));
			
			pos2 += rightDelimiter.Length;
		}
		
		if (elements.Count == 0) return null;
		else return elements.ToArray();
	}
	
	private string GetCDATA(string str)
	{
		int pos = 0;
		pos = str.IndexOf("<![CDATA[");
		pos += "![CDATA[".Length;
		int pos2 = str.IndexOf("]]>");
		
		if (pos == -1 || pos2 == -1) return null;
		else return str.Substring(pos, pos2 - pos);
	}
	
	private OfflineInfo m_productInfo;
}
