using UnityEngine;

public class GUIScenarioDescriptionScene : GUIPDFScene
{
    void Start ()
	{
        // Without a viewer the scene closes straight away.
        if (viewer != null)
        {
            ScenarioModel curScenario = MonoSingleton<GlobalManager>.Instance.scenarioForDescription;
            // A null scenario returns here, before scenarioForDescription is cleared.
            if (curScenario == null) return;

            // get the pdf according to the current locale
            string pdfPath = curScenario.pathToScenarioDescription (L.currentLocale);

            // we did not get a pdf according to the current locale, so try the English
            if (TextUtil.isNullOrEmpty (pdfPath) || !SystemUtil.fileExists (pdfPath))
            {
                // English is the fallback when the locale path is empty or its file is missing.
                pdfPath = curScenario.pathToScenarioDescription (SystemLanguage.English);

                //we did not get a pdf according to the current locale, and to English we do nothing
                if (TextUtil.isNullOrEmpty(pdfPath) || !SystemUtil.fileExists (pdfPath))
                {
                    closeScene ();
                    return;
                }
            }

            viewer.LoadDocumentFromFile (pdfPath);

            // Map input is turned off while the PDF is shown.
            GSM.map?.setUserInteractions(false, false);
        }
        else
        {
            close ();
        }

        // Cleared so the next opening needs a freshly set scenario.
        MonoSingleton<GlobalManager>.Instance.scenarioForDescription = null;
    }
}
