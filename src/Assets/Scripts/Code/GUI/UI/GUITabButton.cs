/*
 * Tab button wrapper that exposes its required Button, so callers can switch it on and off, and
 * passes a label suffix to its GUITextConfigurator.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GUITabButton : MonoBehaviour
{
    public GUITextConfigurator textLocalize;

    protected Button pButton;

    // PROPERTIES

    public Button button
    {
        get { return pButton; }
    }

    // MONOBEHAVIOUR

    void Awake()
    {
        // button stays null until Awake has run.
        pButton = GetComponent<Button>();
    }

    public void setSuffix(string s)
    {
        if (textLocalize != null)
        {
            textLocalize.setSuffix(s);
        }
    }
}
