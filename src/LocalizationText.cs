/*
 * Holds the active language and its key-to-text table, parsed from tab-separated resource files,
 * and formats numbers and strings per language. A lazily built singleton chooses the language from
 * the saved PlayerPrefs value or else the device language. ChangeLanguage records and persists
 * that choice, refreshes LevelUpUI resizers, then LoadText parses the file, swaps the shared font
 * textures and marks loading done. The static accessors go through Instance, so the first call to
 * any of them runs this setup. An English table can be loaded on demand alongside the active one.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationText
{
    private static LocalizationText mInstance = null;
    
    private Languages mLanguage;
    private bool mUnknownLanguage = true;
    /// <summary>
    /// Set only by a successful LoadText; isLoading reports its inverse, so a missing language file
    /// keeps isLoading true.
    /// </summary>
    private bool mInitialized;
    private Languages mNextLanguage;

    /// <summary>
    /// GetLanguage and SetLanguage(SystemLanguage) cast the array index to Languages, so the order
    /// here must match the order of the Languages values.
    /// </summary>
    public static SystemLanguage[] systemLanguages = {
        SystemLanguage.English,
        SystemLanguage.French,
        SystemLanguage.German,
        SystemLanguage.Italian,
        SystemLanguage.Spanish,
        SystemLanguage.Japanese,
        SystemLanguage.Korean,
        SystemLanguage.Chinese,
        SystemLanguage.Portuguese,
        SystemLanguage.Russian
    };

    // Properties
    public static Languages Language
    {
        get { return Instance.mLanguage; }
    }

    public static Languages NextLanguage
    {
        get { return Instance.mNextLanguage; }
        private set { Instance.mNextLanguage = value; }
    }

    public static bool isLoading
    {
        get { return !Instance.mInitialized; }
    }

    public static bool unknownLanguage
    {
        get { return Instance.mUnknownLanguage; }
    }

    private Dictionary<string, string> mMessages;
    /// <summary>
    /// Null until GetText(key, true) is called while the active language is not English.
    /// </summary>
    private Dictionary<string, string> mEnglishMessages;

    public static LocalizationText Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created on first access; the constructor already loads the language file, so the
                // first read of any static property does that work.
                mInstance = new LocalizationText();
            }
            return mInstance;
        }
    }

    private Dictionary<string, string> LoadText(Languages _Language)
    {
        // Load the string resources file
        string path = "Files/" + _Language.ToString().ToLower() + "/Localization";

        TextAsset textAsset = Resources.Load(path) as TextAsset;

        if (textAsset == null)
        {
            UnityEngine.Debug.LogError("Localization not available: " + _Language);
            // Returns without changing fonts or mInitialized; lookups treat a null table as having
            // no text.
            return null;
        }
        
        // Splitting on both CR and LF leaves empty entries between CRLF pairs; they hold no tab
        // and are skipped below.
        string[] lines = textAsset.text.Split(new char[]{'\n', '\r'});
        Dictionary<string, string> retDictionary = new Dictionary<string, string>();
        foreach (string line in lines)
        {
            if (line != null && line.Contains("\t"))
            {
                // A line that contains a tab always splits into at least two parts, so texts[1]
                // exists; anything after a second tab is ignored.
                string[] texts = line.Split('\t');
                
                if (texts != null)
                {
                    string tempKey = texts[0].Trim();

                    for (int i = 0; i < texts[1].Length; i++)
                    {
                        char currentChar = texts[1][i];

                        if (Char.IsPunctuation(currentChar))
                        {
                            if (currentChar == '{')
                                continue;

                            if (i > 0)
                            {
                                char previousChar = texts[1][i-1];

                                if (Char.IsWhiteSpace(previousChar))
                                {
                                    string original = (previousChar.ToString() + currentChar.ToString());
                                    string replace = ( '\u00A0' + currentChar.ToString() );

                                    texts[1] = texts[1].Replace(original, replace);
                                }
                            }
                        }
                    }

                    // A '*' in the file marks a line break.
                    texts[1] = texts[1].Replace("*", "\n");

                    string tempText = texts[1];

                    // A repeated key keeps the text from its last line; the key is trimmed but the
                    // text is not.
                    retDictionary[tempKey] = tempText;                      
                }
            }    

        }

        // SetFont reads mLanguage, not _Language, so loading the English side table still applies
        // the current language's fonts.
        SetFont();
        mInitialized = true;
        return retDictionary;
    }
    
    public static void SetLanguage(Languages lang)
    {       
        Instance.ChangeLanguage(lang);

        // The language is applied first, then the profile is saved.
        Profile.Instance.Save();
    }

    public static void ReloadTexts()
    {
        // Rereads the current language's file and also reapplies its fonts.
        Instance.mMessages = Instance.LoadText(Instance.mLanguage);
    }

    // Setup
    public LocalizationText()
    {
        // init to EN (if all else fails)
        Languages lang = Languages.EN;

        // A stored "Language" value takes priority over the device setting and is cast directly to
        // Languages.
        if (PlayerPrefs.HasKey("Language"))
        {// user already set a language

            mUnknownLanguage = false;
            lang = (Languages)PlayerPrefs.GetInt("Language");
        }
        else
        {// user has not picked a language, so we check
            // their phone settings if the language is
            // supported.

            SystemLanguage deviceLang = Application.systemLanguage;

            bool supported_language = false;

            // check if the device language is supported
            foreach (SystemLanguage supportedLanguage in systemLanguages)
            {
                // An unlisted device language leaves lang at EN.
                if (deviceLang == supportedLanguage)
                {
                    mUnknownLanguage = false;
                    supported_language = true;

                    lang = GetLanguage(deviceLang);
                    break;
                }
            }

            mUnknownLanguage = false;
            supported_language = true;
        }
        
        // ChangeLanguage writes the choice to PlayerPrefs, so the stored key exists from then on.
        ChangeLanguage( lang );
    }

    private void ChangeLanguage(Languages lang)
    {
        // Japanese, Korean and Chinese set the shared SpriteText.asianLanguage flag; every other
        // language clears it.
        if (lang == Languages.JA || lang == Languages.KO || lang == Languages.ZH)
        {
            SpriteText.asianLanguage = true;
        }
        else
        {
            SpriteText.asianLanguage = false;
        }

        PlayerPrefs.SetInt("Language", (int)lang);
        SocialPlugin.SNS_SetLanguage((int)lang);
        // This must happen before LoadText below, because LoadText calls SetFont, which reads
        // mLanguage.
        mLanguage = lang;

        LevelUpUI levelUpUI = LevelUpUI.Instance;
        if (levelUpUI != null)
        {
            // GetComponentsInChildren with true also finds inactive resizers. If any resizer
            // targets the new language, only those update. If none match, all of them update. With
            // no resizers, nothing is done.
            bool noMatchingLanguage = true;
            ResizeTextByLanguage[] resizers = levelUpUI.gameObject.GetComponentsInChildren<ResizeTextByLanguage>(true);

            foreach (ResizeTextByLanguage resizer in resizers)
            {
                if (lang == resizer.languageToLocalize)
                {
                    resizer.updateSizing();
                    noMatchingLanguage = false;
                }
            }

            if (noMatchingLanguage && resizers.Length != 0)
            {
                foreach (ResizeTextByLanguage resizer in resizers)
                {
                    resizer.updateSizing();
                }
            }
        }

        // If the file is missing, mMessages becomes null and every lookup returns an empty string.
        mMessages = LoadText(mLanguage);
    }

    public static void SetNextLanguage(Languages lang)
    {
        // Only records the language and informs the social plugin; the active language, loaded
        // texts and PlayerPrefs stay unchanged.
        SocialPlugin.SNS_SetLanguage((int)lang);
        NextLanguage = lang;
    }
    
    public static void SetLanguage(SystemLanguage lang)
    {
        // An unlisted language is only logged, and the current language stays as it is.
        for (int i = 0; i < systemLanguages.Length; i++)
        {
            if (systemLanguages[i] == lang)
            {
                SetLanguage((Languages)i);
                return;
            }
        }

        Debug.Log("Did you forget to add this language to systemLanguages[]: " + lang);
    }
    
    public static Languages GetLanguage(SystemLanguage lang)
    {
        for (int i = 0; i < systemLanguages.Length; i++)
        {
            if (systemLanguages[i] == lang)
            {
                return (Languages)i;
            }
        }
        
        Debug.Log("Did you forget to add this language to systemLanguages[]: " + lang);
        
        // Unlike SetLanguage, an unlisted language falls back to EN here.
        return Languages.EN;
    }
    
    public static bool IsLanguageSupported(SystemLanguage lang)
    {
        for (int i = 0; i < systemLanguages.Length; i++)
        {
            if (systemLanguages[i] == lang)
            {
                return true;
            }
        }

        return false;
    }
    
    // Using the localization system
    public static string GetText(string key)
    {
        return Instance.FindTextFromKey(key);
    }

    public static string GetText(string key, bool _FromEnglish)
    {
        // A normal lookup is used when the active language is English or English was not
        // requested; otherwise the English table is read, and a missing key gives an empty string.
        if((Instance.mLanguage == Languages.EN) || (!_FromEnglish))
        {
            return GetText(key);
        }
        else
        {
            if(Instance.mEnglishMessages == null)
            {
                // If the English file fails to load, this stays null and the load is retried on
                // the next call.
                Instance.mEnglishMessages = Instance.LoadText(Languages.EN);
            }
            
            string _Value;
            if(Instance.mEnglishMessages != null && Instance.mEnglishMessages.TryGetValue(key, out _Value))
            {
                return _Value;
            }
        }
        
        return string.Empty;
    }

    public static string TryGetText(string key)
    {
        string text = Instance.FindTextFromKey(key);

        // Falls back to the key itself when no text is found, so an unknown key "FOO" returns
        // "FOO" rather than an empty string.
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(key))
        {
            return key;
        }

        return text;
    }
    
    private string FindTextFromKey(string key)
    {
		string _Text;
		if(mMessages != null && mMessages.TryGetValue(key, out _Text))
        {
            // French text loses accents on capitals only: "ÉTÉ été" becomes "ETE été".
            if (Language == Languages.FR)
            {
                _Text = LocalizeSpriteText.RemoveDiacriticsFromUpperOnly(_Text);
            }

            return _Text;
		}
        return string.Empty;
    }
    
    public static string FindTextKey(string val)
    {
        return string.Empty;
    }

    // Helper functions
    void SetFont()
    {
        // Each branch loads a medium and a small atlas texture; every language other than JA, KO,
        // ZH and RU shares the last pair.
        if (mLanguage == Languages.JA)
        {
            Texture2D medTex = Resources.Load("Fonts/MatisseElegantPro_0") as Texture2D;
            Texture2D smallTex = Resources.Load("Fonts/MatisseElegantProS_0") as Texture2D;
            AssignTextures(medTex, smallTex);
        }
        else if (mLanguage == Languages.KO)
        {
            Texture2D medTex = Resources.Load("Fonts/EunjinB_0") as Texture2D;
            Texture2D smallTex = Resources.Load("Fonts/EunjinSB_0") as Texture2D;
            AssignTextures(medTex, smallTex);
        }
        else if (mLanguage == Languages.ZH)
        {
            Texture2D medTex = Resources.Load("Fonts/WenQuanYi_0") as Texture2D;
            Texture2D smallTex = Resources.Load("Fonts/WenQuanYiS_0") as Texture2D;
            AssignTextures(medTex, smallTex);
        }
        else if (mLanguage == Languages.RU)
        {
            Texture2D medTex = Resources.Load("Fonts/PT_Sans_0") as Texture2D;
            Texture2D smallTex = Resources.Load("Fonts/PT_SansS_0") as Texture2D;
            AssignTextures(medTex, smallTex);
        }
        else
        {
            Texture2D medTex = Resources.Load("Fonts/QuicksandB_0") as Texture2D;
            Texture2D smallTex = Resources.Load("Fonts/QuicksandS_0") as Texture2D;
            AssignTextures(medTex, smallTex);
        }
    }

    void AssignTextures(Texture2D mediumTexture, Texture2D smallTexture)
    {
        // The textures are set on the shared FontMat and FontMatSmall assets, so every renderer
        // using those materials changes font together.
        Material medMat = Resources.Load("Fonts/FontMat") as Material;
        medMat.mainTexture = mediumTexture;

        Material smallMat = Resources.Load("Fonts/FontMatSmall") as Material;
        smallMat.mainTexture = smallTexture;
    }

    public static string GetFormattedNumber(float number, bool isCurrency = false, bool hasDecimal = false)
    {
        // Zero skips the custom format, which would print an empty string for "#,###,###", and
        // gives "0" instead.
        if (number == 0)
        {
            return number.ToString();
        }

        string result = string.Empty;
        string formatString = string.Empty;
        string currencySymbol = GetText("CURRENCY_SYMBOL");

        #region SET_FORMAT_STRING
        // "#" digits are optional and "," inserts the culture's group separator: 1234567 prints
        // "1,234,567" in en-US and "1.234.567" in de-DE. Without hasDecimal the value is rounded,
        // so 1234.6 prints "1,235"; with it, 0.5 prints "0.5".
        if (hasDecimal)
        {
            formatString = "#,###,##0.##";
        }
        else
        {
            formatString = "#,###,###";
        }

        switch (Language)
        {
            case Languages.EN:
                if (isCurrency)
                {
                    // The symbol becomes part of the format string, so it appears literally only
                    // if it holds no format characters such as '#', '0', ',' or '.'.
                    formatString = currencySymbol + formatString;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("en-US"));
                break;
            case Languages.JA:
                if (isCurrency)
                {
                    formatString = currencySymbol + formatString;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("ja-JP"));
                break;
            case Languages.KO:
                if (isCurrency)
                {
                    formatString = currencySymbol + formatString;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("ko-KR"));
                break;
            case Languages.FR:
                // Values below 10000, negatives included, drop grouping: 1234 prints "1234"
                // instead of a grouped form.
                if (number < 10000)
                {
                    if (hasDecimal)
                    {
                        formatString = "####.##";
                    }
                    else
                    {
                        formatString = "####";
                    }
                }

                if (isCurrency)
                {
                    // The symbol follows the number after a space; for example, 1234.5 with
                    // hasDecimal prints "1234,5", then the space and the symbol.
                    formatString = formatString + " " + currencySymbol;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("fr-FR"));
                break;
            case Languages.DE:
                if (isCurrency)
                {
                    formatString = formatString + " " + currencySymbol;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("de-DE"));
                break;
            case Languages.IT:
                if (isCurrency)
                {
                    formatString = formatString + " " + currencySymbol;
                }
                
                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("it-IT"));
                break;
            case Languages.ES:
                if (number < 10000)
                {
                    if (hasDecimal)
                    {
                        formatString = "####.##";
                    }
                    else
                    {
                        formatString = "####";
                    }
                }

                if (isCurrency)
                {
                    formatString = currencySymbol + formatString;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("fr-FR"));
                break;
            case Languages.PT:
                if (isCurrency)
                {
                    formatString = currencySymbol + formatString;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("pt-BR"));
                break;
			case Languages.ZH:
				if (isCurrency)
				{
					formatString = currencySymbol + " " + formatString;
				}
				
				result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("zh-CN"));
				break;
            case Languages.RU:
                if (number < 10000)
                {
                    if (hasDecimal)
                    {
                        formatString = "####.##";
                    }
                    else
                    {
                        formatString = "####";
                    }
                }

                if (isCurrency)
                {
                    formatString = formatString + " " + currencySymbol;
                }

                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("ru-RU"));
                break;
            default:
                // Any other language uses en-US formatting and never adds a currency symbol.
                result = number.ToString(formatString, CultureInfo.CreateSpecificCulture("en-US"));
                break;
        }
        #endregion

        return result;
    }

    /// <summary>
    /// Each '|' becomes the two characters backslash and n, an escaped line feed rather than a real
    /// one, so "Got {0}|coins" becomes "Got %@\ncoins" with a literal backslash.
    /// </summary>
    public static string ConvertStringForIOS(string unityString)
    {
        //Format Specifiers (%d, %f, %@)
        string iOSString = ConvertFormatSpecifiersForIOS( unityString );

        // Line Feed Replacements (\n, \r\n)
        iOSString = ReplaceAutoLineFeedCharacters(iOSString, "\\n");

        return iOSString;
    }

    private static string ConvertFormatSpecifiersForIOS(string unityString)
    {
        // Only "{0}" is converted; other numbered placeholders pass through unchanged.
        string iOSString = unityString.Replace("{0}", "%@");

        return iOSString;
    }

    #region AUTO_LINE_FEED_METHODS

    public static string ReplaceAutoLineFeedCharacters(string textToRemoveCharsFrom, string replaceText)
    {
        // Every '|' in the text is replaced by replaceText.
        string result = textToRemoveCharsFrom.Replace("|", replaceText);

        return result;
    }

    public static string ReplaceAutoLineFeedCharacters(string textToRemoveCharsFrom)
    {
        // Turns each '|' into a real newline.
        string result = ReplaceAutoLineFeedCharacters(textToRemoveCharsFrom, "\n");

        return result;
    }

    public static string RemoveAutoLineFeedCharacters(string textToRemoveCharsFrom)
    {
        // Removes each '|' without adding a break.
        string result = ReplaceAutoLineFeedCharacters(textToRemoveCharsFrom, string.Empty);

        return result;
    }
    #endregion
}
