/*
 * Keeps a Text or TextMeshPro label in step with the current locale and theme. update rewrites the
 * localized string plus any suffix and applies the themed font, style and size again. Awake
 * records the component's original font settings and subscribes update to locale changes; Start,
 * setSuffix and each locale change call update, and OnDestroy unsubscribes it. Each update starts
 * from the recorded originals or the theme size, so repeated calls do not stack size corrections.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * This monobehaviour controls the process of loading texts from a dictionary and apply a proper font to them.
 */
public class GUITextConfigurator : MonoBehaviour
{
    /// <summary>
    /// When false, update leaves the text content alone and only adjusts fonts.
    /// </summary>
    public bool localize = true;
    public string localizeKey;         // Localize key
    public bool forceUpper;
    /// <summary>
    /// keepFontStyle skips the themed style. keepFontSize keeps the original sizes and skips the
    /// size correction.
    /// </summary>
    public bool keepFontStyle;
    public bool keepFontSize;
    public bool changeFontSettings = true;
    public ThemeTextStyle themeTextStyle = ThemeTextStyle.Standard;

    /// <summary>
    /// Appended after the localized string, for example " (3)" from tab buttons.
    /// </summary>
    protected string pSuffix;
    protected Text pText;      // Text component attached to this object
    protected TextMeshProUGUI pTMP;

    protected Font pInitialFont;
    protected FontStyle pInitialFontStyle;
    protected int pInitialFontSize;
    protected int pInitialMaxFontSize;
    protected int pInitialMinFontSize;

    protected TMP_FontAsset pInitialFontTMP;
    protected FontStyles pInitialFontStyleTMP;
    protected float pInitialFontSizeTMP;
    protected float pInitialMaxFontSizeTMP;
    protected float pInitialMinFontSizeTMP;

    public bool debug;

    void Awake()
    {
        // Register event
        MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent += update;
        // A legacy Text takes precedence. TextMeshPro is looked up only when there is no Text, so
        // at most one of pText and pTMP is set.
        pText = GetComponent<Text>();
        if (pText != null)
        {
            // The originals are captured once so that update can restore them whenever the theme
            // gives no font or size.
            pInitialFont = pText.font;
            pInitialFontSize = pText.fontSize;
            pInitialMinFontSize = pText.resizeTextMinSize;
            pInitialMaxFontSize = pText.resizeTextMaxSize;
            pInitialFontStyle = pText.fontStyle;
        }
        else
        {
            pTMP = GetComponent<TextMeshProUGUI>();
            if (pTMP != null)
            {
                pInitialFontTMP = pTMP.font;
                pInitialFontSizeTMP = pTMP.fontSize;
                pInitialMinFontSizeTMP = pTMP.fontSizeMin;
                pInitialMaxFontSizeTMP = pTMP.fontSizeMax;
                pInitialFontStyleTMP = pTMP.fontStyle;
            }
        }
    }

    void Start()
    {
        update();
    }

    public void setSuffix(string s)
    {
        pSuffix = s;
        update();
    }

    public void update()
    {
        // Update auto localized text
        if (localize)
        {
            string s = L.str(localizeKey);
            // A result equal to a non-empty key counts as a missing translation and is logged, but
            // the key is still displayed.
            if(localizeKey == s && s.isNotEmpty())
            {
                Debug.LogWarning("[GUITextConfigurator] Key not translated: " + localizeKey);
            }

            // For example, "Victories" with the suffix " (3)" gives "Victories (3)", or "VICTORIES
            // (3)" when forceUpper is set.
            string textValue = !pSuffix.isNullOrEmpty() ? s + pSuffix : s;

            if (forceUpper)
                textValue = textValue.ToUpper();

            if (pText != null)
            {
                pText.text = textValue;
            }
            else if (pTMP != null)
            {
                pTMP.text = textValue;
            }
        }

        // Change the font and size based on the current locale
        if (pText != null && changeFontSettings)
        {           
            // The theme entry for themeTextStyle supplies the font, style, fixed size and size
            // correction.
            ThemedFont themeInformation = MonoSingleton<UIManager>.Instance.getUITextFontForStyle(themeTextStyle);
            Font newFont = themeInformation.font;
            if (newFont != null)
            {
                pText.font = newFont;
                if (!keepFontStyle)
                    pText.fontStyle = themeInformation.style;

                // A positive theme size sets the size, minimum and maximum all to that value,
                // which fixes best fit at that one size. Otherwise the originals are restored.
                if (!keepFontSize && themeInformation.size > 0)
                {
                    pText.fontSize = themeInformation.size;
                    pText.resizeTextMinSize = themeInformation.size;
                    pText.resizeTextMaxSize = themeInformation.size;
                }
                else
                {
                    pText.fontSize = pInitialFontSize;
                    pText.resizeTextMinSize = pInitialMinFontSize;
                    pText.resizeTextMaxSize = pInitialMaxFontSize;
                }

                // keepFontSize leaves update here, so the correction below is never applied;
                // nothing else follows in the method.
                if (keepFontSize)
                    return;

                // The correction shifts the best-fit range when best fit is on, or the font size
                // when it is off. For example, with theme size 0, original size 20, correction -2
                // and no best fit, the size is restored to 20 and then becomes 18.
                if (pText.resizeTextForBestFit)
                {
                    pText.resizeTextMinSize += themeInformation.sizeCorrection;
                    pText.resizeTextMaxSize += themeInformation.sizeCorrection;
                }
                else
                {
                    pText.fontSize += themeInformation.sizeCorrection;
                }
            }
            else
            {
                // Without a themed font, every setting reverts to the captured originals.
                pText.font = pInitialFont;
                pText.fontStyle = pInitialFontStyle;
                pText.fontSize = pInitialFontSize;
                pText.resizeTextMinSize = pInitialMinFontSize;
                pText.resizeTextMaxSize = pInitialMaxFontSize;
            }

        }
        else if (pTMP != null && changeFontSettings)
        {
            // The same rules apply to TextMeshPro, with auto-sizing in place of best fit and float
            // sizes.
            ThemedTMPFont themeInformation = MonoSingleton<UIManager>.Instance.getTMPFontForStyle(themeTextStyle);
            TMP_FontAsset newFont = themeInformation.font;
            
            if (newFont != null)
            {
                pTMP.font = newFont;

                if (!keepFontStyle)
                    pTMP.fontStyle = themeInformation.style;

                if (!keepFontSize && themeInformation.size > 0)
                {
                    pTMP.fontSize = themeInformation.size;
                    pTMP.fontSizeMin = themeInformation.size;
                    pTMP.fontSizeMax = themeInformation.size;
                }
                else
                {
                    pTMP.fontSize = pInitialFontSizeTMP;
                    pTMP.fontSizeMin = pInitialMinFontSizeTMP;
                    pTMP.fontSizeMax = pInitialMaxFontSizeTMP;
                }

                if (keepFontSize)
                    return;

                if (pTMP.enableAutoSizing)
                {
                    pTMP.fontSizeMin += themeInformation.sizeCorrection;
                    pTMP.fontSizeMax += themeInformation.sizeCorrection;
                }
                else
                {
                    pTMP.fontSize += themeInformation.sizeCorrection;
                }
            }
            else
            {
                pTMP.font = pInitialFontTMP;
                pTMP.fontStyle = pInitialFontStyleTMP;
                pTMP.fontSize = pInitialFontSizeTMP;
                pTMP.fontSizeMin = pInitialMinFontSizeTMP;
                pTMP.fontSizeMax = pInitialMaxFontSizeTMP;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("{0}: key:{1}", gameObject.name, localizeKey);
    }

    void OnDestroy()
    {
        // Checks that the manager still exists at teardown before unsubscribing.
        if(MonoSingleton<LocalizeManager>.Instance != null)
        {
            MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent -= update;
        }
    }
}
