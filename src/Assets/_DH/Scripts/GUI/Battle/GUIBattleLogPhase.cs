using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Phase header row in the battle log. The text is left unchanged when no Text is wired.
/// </summary>
public class GUIBattleLogPhase : MonoBehaviour
{
    //Exposed elements.
    public Text message;

    //Set this battle log phase with the specified message.
    public void set(string text)
    {
        if (message != null) message.text = text;
    }
}
