/*
 * Keeps a SpriteText showing the localized string for its key, in the font and material that suit
 * the active language. Awake stores the language and makes sure that language's static font assets
 * are loaded. Start localizes at once if LocalizationText has finished loading; otherwise Update
 * retries every frame until it has. OnEnable and each Update compare the stored language with
 * LocalizationText.Language and, on a change, reload fonts and reapply the text. The font
 * TextAssets are static, so all instances share them.
 */
using System;
using UnityEngine;
using System.Text;
using System.Globalization;

// Note: You must include the Localize script on each object that has text
[RequireComponent(typeof(SpriteText))]
public class LocalizeSpriteText : MonoBehaviour
{
    public enum Fonts
    {
        Ayita = 0,      //english
        PT_Sans,        //russian
        EunjinB,        //korean
        Matisse,        //japanese
        WenQuanYi       //chinese
    };

    public enum Size
    {
        Small = 0,
        Medium,
        Large,
        Max
    };

    public string key;
    public bool allCaps;
    public bool doNotLocalize;
	/// <summary>
	/// Prepended unchanged to the displayed text whenever a non-empty string is set.
	/// </summary>
	public string colour = string.Empty;
    public Fonts currentFont = Fonts.Ayita;
    public Size currentSize = Size.Medium;

    /// <summary>
    /// Only read for languages without their own font branch, and only when the small-screen rule
    /// does not apply.
    /// </summary>
    public bool big_font = false;

    public bool overrideSize;

    // english font
    public static TextAsset AyitaTextMedium;
    public static TextAsset AyitaTextSmall;
    public static TextAsset AyitaTextBig;

    // russian font
    public static TextAsset PT_SansTextMedium;
    public static TextAsset PT_SansTextSmall;

    // korean font
    public static TextAsset EunjinBTextMedium;
    public static TextAsset EunjinBTextSmall;

    // japanese font
    public static TextAsset MatisseTextMedium;
    public static TextAsset MatisseTextSmall;

    // chinese font
    public static TextAsset WenQuanYiTextMedium;
    public static TextAsset WenQuanYiTextSmall;

    /// <summary>
    /// Stays appended after the looked-up text on every later localization until
    /// ForceUpdateWithText replaces it.
    /// </summary>
    private string additionalText = string.Empty;

    private bool mInitialized;
    private Languages mCurrentLanguage;

    void Awake()
    {
        mCurrentLanguage = LocalizationText.Language;
        LoadFont();
    }

    void Start()
    {
        if (!LocalizationText.isLoading)
        {
            mInitialized = true;
            LocalizeText();
        }
    }

    void OnEnable()
    {
        CheckLocalization();
    }

    void Update()
    {
        if (!mInitialized && !LocalizationText.isLoading)
        {
            mInitialized = true;
            LocalizeText();
        }

        CheckLocalization();
    }

    public void ForceUpdateWithText(string addText)
    {
        // Localizes immediately, whether or not LocalizationText has finished loading.
        additionalText = addText;
        LocalizeText();
    }

    private void CheckLocalization()
    {
        if (mCurrentLanguage != LocalizationText.Language)
        {
            mCurrentLanguage = LocalizationText.Language;
            LoadFont();
            LocalizeText();
        }
    }

    public static string RemoveDiacriticsFromUpperOnly(string stIn)
    {
        // FormD splits each accented letter into a base letter plus combining marks. A mark is
        // kept only when the character before it is lowercase, and FormC then recombines: "É"
        // becomes "E" while "é" stays. On a letter with two marks the second mark follows a mark,
        // not a lowercase letter, so it is dropped.
        string stFormD = stIn.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new StringBuilder();

        for (int ich = 0; ich < stFormD.Length; ich++)
        {
            UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);

            if ((uc == UnicodeCategory.NonSpacingMark) || (uc == UnicodeCategory.SpacingCombiningMark) || (uc == UnicodeCategory.EnclosingMark))
            {
                if (char.IsLower(stFormD[ich - 1]))
                {
                    sb.Append(stFormD[ich]);
                }
            }
            else
            {
                sb.Append(stFormD[ich]);
            }

        }

        return (sb.ToString().Normalize(NormalizationForm.FormC));
    }

    public static string RemoveDiacritics(string stIn)
    {
        // Drops every combining mark whatever the case: "Élève" becomes "Eleve".
        string stFormD = stIn.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new StringBuilder();

        for (int ich = 0; ich < stFormD.Length; ich++)
        {
            UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
            if ((uc == UnicodeCategory.NonSpacingMark) || (uc == UnicodeCategory.SpacingCombiningMark) || (uc == UnicodeCategory.EnclosingMark))
            {

            }
            else
            {
                sb.Append(stFormD[ich]);
            }

        }

        return (sb.ToString().Normalize(NormalizationForm.FormC));
    }

    /// <summary>
    /// Loads a language's pair only when one of them is missing; the default branch also requires
    /// the big variant. Fonts loaded for other languages stay cached.
    /// </summary>
    void LoadFont()
    {
        if (LocalizationText.Language == Languages.JA)
        {
            if (MatisseTextMedium == null || MatisseTextSmall == null)
            {
                MatisseTextMedium = Resources.Load("Fonts/MatisseElegantPro") as TextAsset;
                MatisseTextSmall = Resources.Load("Fonts/MatisseElegantProS") as TextAsset;
            }
        }
        else if (LocalizationText.Language == Languages.KO)
        {
            if (EunjinBTextMedium == null || EunjinBTextSmall == null)
            {
                EunjinBTextMedium = Resources.Load("Fonts/EunjinB") as TextAsset;
                EunjinBTextSmall = Resources.Load("Fonts/EunjinSB") as TextAsset;
            }
        }
        else if (LocalizationText.Language == Languages.ZH)
        {
            if (WenQuanYiTextMedium == null || WenQuanYiTextSmall == null)
            {
                WenQuanYiTextMedium = Resources.Load("Fonts/WenQuanYi") as TextAsset;
                WenQuanYiTextSmall = Resources.Load("Fonts/WenQuanYiS") as TextAsset;
            }
        }
        else if (LocalizationText.Language == Languages.RU)
        {
            if (PT_SansTextMedium == null || PT_SansTextSmall == null)
            {
                PT_SansTextMedium = Resources.Load("Fonts/PT_Sans") as TextAsset;
                PT_SansTextSmall = Resources.Load("Fonts/PT_SansS") as TextAsset;
            }
        }
        else
        {
            if (AyitaTextMedium == null || AyitaTextSmall == null || AyitaTextBig == null)
            {
                AyitaTextMedium = Resources.Load("Fonts/QuicksandB") as TextAsset;
                AyitaTextSmall = Resources.Load("Fonts/QuicksandS") as TextAsset;
                AyitaTextBig = Resources.Load("Fonts/QuicksandB_Big") as TextAsset;
            }
        }

    }

    void LocalizeText()
    {
        // find the object info from the localizer
        SpriteText spriteTextComponent = GetComponent<SpriteText>();

        // set the text using the key
        string correctText = LocalizationText.GetText(key);

        correctText += additionalText;

        int numLines = 1;
        // Line height is characterSize times the length of the x/y world scale; characterSize 8 at
        // scale (1,1) gives 8 × 1.414 ≈ 11.3.
        float lineHeight = numLines * spriteTextComponent.characterSize * new Vector2(gameObject.transform.lossyScale.x, gameObject.transform.lossyScale.y).magnitude;

        // Hack: gui camera have bigger scale, so can have the 0 value
        if(lineHeight < 0.01)
        {
            // A near-zero height becomes 0.5, which also falls below the small-font threshold of
            // 13.
            lineHeight = 0.5f;
        }

        if (LocalizationText.Language == Languages.JA)
        {
            renderer.material = Resources.Load("Fonts/FontMat", typeof(Material)) as Material;
            // mipMapBias is set on the texture itself, so it applies to every material that uses
            // that texture.
            renderer.material.mainTexture.mipMapBias = -0.5f;

            spriteTextComponent.SetFont(MatisseTextMedium);
            currentFont = Fonts.Matisse;
            currentSize = Size.Medium;

            if (key != null)
            {
                // These two Japanese messages use the small material and font instead of the
                // medium ones.
                if (key.Equals("MAIN_SCREEN_LOADING") || key.Equals("SHOPPING_SEARCHING")) 
                {
                    renderer.material = Resources.Load("Fonts/FontMatSmall", typeof(Material)) as Material;
                    renderer.material.mainTexture.mipMapBias = -0.5f;

                    spriteTextComponent.SetFont(MatisseTextSmall);
                    currentFont = Fonts.Matisse;
                    currentSize = Size.Small;
                }
            }

        }
        else if (LocalizationText.Language == Languages.KO)
        {
            renderer.material = Resources.Load("Fonts/FontMat", typeof(Material)) as Material;
            renderer.material.mainTexture.mipMapBias = -0.5f;

            spriteTextComponent.SetFont(EunjinBTextMedium);
            currentFont = Fonts.EunjinB;
            currentSize = Size.Medium;
        }
        else if (LocalizationText.Language == Languages.ZH)
        {
            renderer.material = Resources.Load("Fonts/FontMat", typeof(Material)) as Material;
            renderer.material.mainTexture.mipMapBias = -0.5f;

            spriteTextComponent.SetFont(WenQuanYiTextMedium);
            currentFont = Fonts.WenQuanYi;
            currentSize = Size.Medium;
        }
        else if ( LocalizationText.Language == Languages.RU )
        {
            renderer.material = Resources.Load("Fonts/FontMat", typeof(Material)) as Material;
            renderer.material.mainTexture.mipMapBias = -0.5f;

            spriteTextComponent.SetFont(PT_SansTextMedium);
            currentFont = Fonts.PT_Sans;
            currentSize = Size.Medium;
        }
        else
        {
            // The small font is used only when the line is under 13 units and the screen is at
            // most 480×320; a height of 11.3 on a 480×320 screen uses it, while the same height on
            // 800×480 gets the big or medium font.
            if (lineHeight < 13 && Screen.height <= 320 && Screen.width <= 480)
            {
                renderer.material = Resources.Load("Fonts/FontMatSmall", typeof(Material)) as Material;
                renderer.material.mainTexture.mipMapBias = -0.5f;

                spriteTextComponent.SetFont(AyitaTextSmall);
                currentFont = Fonts.Ayita;
                currentSize = Size.Small;
            }
            else
            {
                if (big_font)
                {
                    renderer.material = Resources.Load("Fonts/FontMatBig", typeof(Material)) as Material;
                    renderer.material.mainTexture.mipMapBias = -0.5f;

                    spriteTextComponent.SetFont(AyitaTextBig);
                    currentFont = Fonts.Ayita;
                    currentSize = Size.Large;
                }
                else
                {
                    renderer.material = Resources.Load("Fonts/FontMat", typeof(Material)) as Material;
                    renderer.material.mainTexture.mipMapBias = -0.5f;

                    spriteTextComponent.SetFont(AyitaTextMedium);
                    currentFont = Fonts.Ayita;
                    currentSize = Size.Medium;
                }
            }
        }

        if (spriteTextComponent)
        {
            // Modify the SpriteText component
            if (correctText != string.Empty)
            {
                if (allCaps)
                {
                    correctText = correctText.ToUpper();

                    if (LocalizationText.Language == Languages.FR)
                    {
                        // ToUpper can create accented capitals that FindTextFromKey never saw, so
                        // all marks are removed here: "été" → "ÉTÉ" → "ETE".
                        correctText = RemoveDiacritics(correctText);
                    }
                }
                spriteTextComponent.Text = colour + correctText;
            }
            else
            {
                spriteTextComponent.Text = spriteTextComponent.Text;
            }
        }
    }
};
