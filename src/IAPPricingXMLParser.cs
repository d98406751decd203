/*
 * Parses an IAP promotion response by plain string search rather than an XML parser, returning the
 * server time and a table of promos keyed by promo_id text. ParseString drives the work: it pulls
 * single tag bodies with GetTagContents, splits the price_promos block into promo bodies with
 * GetTagInstances (which delegates to GetListFromString), and unwraps per-language descriptions
 * with GetCDATA. A missing required tag anywhere makes the whole call return null, so callers
 * never get a partly filled result. The parser keeps no state between calls.
 */
using System;
using System.Collections;
using UnityEngine;

public class IAPPricingXMLParser
{
    /// <summary>
    /// One promo. m_description holds one entry per Languages value, indexed by the enum's integer
    /// value, and m_items holds the raw comma-separated item tokens.
    /// </summary>
    public class IAPPromoInfo
    {
        public int m_promoID;

        public string[] m_description;

        public DateTime m_startDate;

        public DateTime m_endDate;

        public int m_rebate;

        public string[] m_items;
    }

    /// <summary>
    /// Result of ParseString. m_promos maps promo_id text to IAPPromoInfo and is null when the
    /// price_promos block has no child tags.
    /// </summary>
    public class IAPInfo
    {
        public DateTime m_serverTime;

        public Hashtable m_promos;
    }

    public IAPPricingXMLParser()
    {
    }

    public IAPPricingXMLParser.IAPInfo ParseString(string XMLString)
    {
        string tagContents;
        // Any occurrence of error_code, even inside other text, takes this path: the text between
        // <error_code> and </error_code> is logged and null is returned.
        if (XMLString.Contains("error_code"))
        {
            Debug.Log(string.Concat("IAP PROMO ERROR: ", XMLString.Substring(XMLString.IndexOf("<error_code>") + "<error_code>".Length, XMLString.IndexOf("</error_code>") - (XMLString.IndexOf("<error_code>") + "<error_code>".Length))));
            return null;
        }
        Hashtable hashtables = null;
        tagContents = this.GetTagContents("server_time", XMLString);
        if (tagContents == null)
        {
            Debug.Log("server_time was null");
            return null;
        }
        // DateTime.Parse throws FormatException on an unparseable value instead of returning null.
        DateTime d = DateTime.Parse(tagContents);
        tagContents = this.GetTagContents("price_promos", XMLString);
        if (tagContents == null)
        {
            return null;
        }
        // An empty block such as <price_promos></price_promos> contains no '<', so the result
        // keeps a null m_promos rather than an empty table.
        if (tagContents.Contains("<"))
        {
            hashtables = new Hashtable();
            string[] tagInstances = this.GetTagInstances("promo", tagContents);
            if (tagInstances == null)
            {
                return null;
            }
            string[] strArrays = tagInstances;
            for (int i = 0; i < strArrays.Length; i++)
            {
                string str = strArrays[i];
                IAPPricingXMLParser.IAPPromoInfo iAPPromoInfo = new IAPPricingXMLParser.IAPPromoInfo();
                tagContents = this.GetTagContents("promo_id", str);
                if (tagContents == null)
                {
                    Debug.Log("promo_id was null");
                    return null;
                }
                iAPPromoInfo.m_promoID = int.Parse(tagContents);
                // The entry is added before its other fields are filled, and the same object is
                // then completed in place. Hashtable.Add throws ArgumentException when two promos
                // share the same promo_id text.
                hashtables.Add(tagContents, iAPPromoInfo);
                tagContents = this.GetTagContents("promo_descriptions", str);
                if (tagContents == null)
                {
                    Debug.Log("promo_descriptions was null");
                    return null;
                }
                // Indexing by (int)value needs the Languages values to run from 0 to count minus
                // 1. Each language is looked up under its lower-cased enum name inside
                // promo_descriptions. A missing language tag aborts the whole parse, while a tag
                // without CDATA yields an empty description.
                iAPPromoInfo.m_description = new string[Enum.GetValues(typeof(Languages)).Length];
                foreach (Languages value in Enum.GetValues(typeof(Languages)))
                {
                    string languageContents = this.GetTagContents(value.ToString().ToLower(), tagContents);
                    if (languageContents == null)
                    {
                        Debug.Log(string.Concat("description for language ", value.ToString(), " was null"));
                        return null;
                    }
                    string cDATA = this.GetCDATA(languageContents);
                    if (cDATA == null)
                    {
                        cDATA = string.Empty;
                    }
                    iAPPromoInfo.m_description[(int)value] = string.Copy(cDATA);
                }
                tagContents = this.GetTagContents("promo_start", str);
                if (tagContents == null)
                {
                    Debug.Log("promo_start was null");
                    return null;
                }
                iAPPromoInfo.m_startDate = DateTime.Parse(tagContents);
                tagContents = this.GetTagContents("promo_end", str);
                if (tagContents == null)
                {
                    Debug.Log("promo_end was null");
                    return null;
                }
                iAPPromoInfo.m_endDate = DateTime.Parse(tagContents);
                tagContents = this.GetTagContents("reduction_percentage", str);
                if (tagContents == null)
                {
                    Debug.Log("reduction_percentage was null");
                    return null;
                }
                iAPPromoInfo.m_rebate = int.Parse(tagContents);
                tagContents = this.GetTagContents("items_list", str);
                if (tagContents == null)
                {
                    Debug.Log("items_list was null");
                    return null;
                }
                // Split keeps empty and space-padded tokens, so "3, 7" gives "3" and " 7".
                iAPPromoInfo.m_items = tagContents.Split(new char[] { ',' });
            }
        }
        return new IAPPricingXMLParser.IAPInfo()
        {
            m_promos = hashtables,
            m_serverTime = d
        };
    }

    /// <summary>
    /// Returns the text between the first &lt;![CDATA[ and the first ]]&gt;, or null for null input
    /// or when ]]&gt; is absent.
    /// </summary>
    private string GetCDATA(string str)
    {
        if (str == null)
        {
            return null;
        }
        int num = str.IndexOf("<![CDATA[");
        num += "<![CDATA[".Length;
        int num1 = str.IndexOf("]]>");
        if (num == -1 || num1 == -1)
        {
            return null;
        }
        return str.Substring(num, num1 - num);
    }

    /// <summary>
    /// Returns the body between the first opening tag and the first closing tag of that name, or
    /// null if either is absent. For "&lt;a&gt;5&lt;/a&gt;" and tag a, the start is 0+3=3 and the
    /// end is 4, giving "5". When a tag repeats, only the first body is returned.
    /// </summary>
    private string GetTagContents(string tag, string container)
    {
        int num = container.IndexOf(string.Concat("<", tag, ">"));
        int num1 = container.IndexOf(string.Concat("</", tag, ">"));
        if (num == -1 || num1 == -1)
        {
            return null;
        }
        num += string.Concat("<", tag, ">").Length;
        return container.Substring(num, num1 - num);
    }

    /// <summary>
    /// Returns null unless both an opening and a closing tag exist. Otherwise it returns every body
    /// between successive tag pairs.
    /// </summary>
    private string[] GetTagInstances(string tag, string container)
    {
        if (!container.Contains(string.Concat("<", tag, ">")) || !container.Contains(string.Concat("</", tag, ">")))
        {
            return null;
        }
        return this.GetListFromString(string.Concat("<", tag, ">"), string.Concat("</", tag, ">"), container);
    }

    /// <summary>
    /// Walks the container and pairs each left delimiter with the next right delimiter. For
    /// "&lt;promo&gt;A&lt;/promo&gt;&lt;promo&gt;B&lt;/promo&gt;" it yields {"A","B"}, and it
    /// returns null rather than an empty array when no pair is found.
    /// </summary>
    private string[] GetListFromString(string leftDelimiter, string rightDelimiter, string container)
    {
        ArrayList arrayLists = new ArrayList();
        int length = 0;
        int num = 0;
        while (true)
        {
            length = container.IndexOf(leftDelimiter, num);
            num = container.IndexOf(rightDelimiter, num);
            if (length == -1 || num == -1)
            {
                break;
            }
            length += leftDelimiter.Length;
            arrayLists.Add(container.Substring(length, num - length));
            num += rightDelimiter.Length;
        }
        if (arrayLists.Count == 0)
        {
            return null;
        }
        return arrayLists.ToArray(typeof(string)) as string[];
    }
}
