/*
 * A button that toggles one RegionState for the path dialog's avoid list. It turns green when on
 * and labels itself with the state's name minus its Move or MoveSelected prefix.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ToggleStateToAvoid : MonoBehaviour
{
    public RegionState state;

    public Text title;

    public bool isOn{get;protected set;}
    protected Button pButton;
    protected ColorBlock bColors;

    void Start()
    {
        if(title != null)
        {
            string lCode = state.ToString();
            // MoveSelected is tested before Move because any name containing the first also
            // contains the second. For example, MoveSelectedPass loses its 12 leading characters
            // and becomes Pass.
            if(lCode.Contains("MoveSelected"))
            {
                lCode = lCode.Remove(0,12);
            }
            else if(lCode.Contains("Move"))
            {
                lCode = lCode.Remove(0,4);
            }
            title.text = lCode;
        }
        pButton = GetComponent<Button>();
        bColors = pButton.colors;
        isOn = false;
    }

    public void onClick()
    {
        isOn = !isOn;
        // ColorBlock is a struct, so the edited copy must be assigned back to the button. The
        // highlighted color matches the normal one so that hovering does not hide the on state.
        bColors.normalColor = isOn ? Color.green : Color.white;
        bColors.highlightedColor = bColors.normalColor;
        pButton.colors = bColors;
    }
}
