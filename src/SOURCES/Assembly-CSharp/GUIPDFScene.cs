/*
 * Scene that loads the PDF at the path stored on GlobalManager into the viewer and turns map
 * interaction off while open; closeScene turns it back on. Without a viewer or a path, the scene
 * closes at once.
 */
using Paroxe.PdfRenderer;
using UnityEngine;

public class GUIPDFScene : GUIScene
{
    public PDFViewer viewer;
    public GameObject closeButton;

    public override void AwakeGui()
    {
        isPhaseScene = false;

        base.AwakeGui();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (viewer != null && !TextUtil.isNullOrEmpty(MonoSingleton<GlobalManager>.Instance.pathTOPDFToLoad))
        {
            viewer.LoadDocumentFromFile(MonoSingleton<GlobalManager>.Instance.pathTOPDFToLoad, "");

            if (GSM.map != null)
                GSM.map.setUserInteractions(false);
        }
        else
        {
            // Map interaction was not turned off on this path, so it is left as is.
            close();
        }
    }

    public void closeScene()
    {
        if (GSM.map != null)
            GSM.map.setUserInteractions(true);

        close();
    }
}
