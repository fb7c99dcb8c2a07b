/*
 * Shows the game rules in an embedded PDF viewer, using the file for the current locale, then the
 * English file, and otherwise opening RulesURL externally. docLoaded prevents the viewer from
 * reloading on each show. A locale change, which the component hears only while enabled, clears
 * that flag so the next show loads the file for the new language.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRules : MonoBehaviour
{
    public Paroxe.PdfRenderer.PDFViewer viewer;
    public string RulesURL;

    protected bool docLoaded;
    void OnEnable()
    { 
        MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent += OnLocaleChanged;
    }

    void OnDisable()
    { 
        // The null check lets disabling run during teardown, when the manager may be gone.
        if (MonoSingleton<LocalizeManager>.Instance != null)
        {
            MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent -= OnLocaleChanged;
        }
    }

    void OnLocaleChanged()
    {
        docLoaded = false;
    }


    public void show()
    {
        var rulesFile = PathGameData.FullNameToRulesFile(L.currentLocale);

        if(!SystemUtil.fileExists(rulesFile))
        {
            rulesFile = PathGameData.FullNameToRulesFile(SystemLanguage.English);
        }

        if (!SystemUtil.fileExists(rulesFile))
        {
            Application.OpenURL(RulesURL);
            return;
        }

        viewer.gameObject.SetActive(true);

        if (!docLoaded)
        {
            // The flag is set only when the viewer reports the document as loaded, not when
            // loading starts.
            viewer.OnDocumentLoaded += (ev, doc) => docLoaded = true;
            viewer.LoadDocumentFromFile(rulesFile);
        }
    }

    public void hide()
    {
        viewer.gameObject.SetActive(false);
    }
}
