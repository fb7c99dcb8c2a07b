/*
 * Holds references to the Text labels of the options menu for scene wiring. Nothing here assigns
 * them text, and Start is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOptionsStrings : MonoBehaviour
{
    public Text title;
    public Text abandonLabel;
    public Text achievementsLabel;
    public Text mainMenuLabel;
    public Text rulesLabel;
    public Text saveLabel;
    public Text statsLabel;
    public Text autosaveLabel;
    public Text tutorialLabel;
    public Text soundLabel;
    public Text musicLabel;
    public Text animationsLabel;
    public Text aiAnimationsLabel;
    public Text creditsLabel;
    public Text languageLabel;
    public Text scoreLabel;

    // Use this for initialization
    void Start()
    {

    }
}
