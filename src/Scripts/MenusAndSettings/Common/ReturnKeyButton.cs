/*
 * Lets Return or keypad Enter press the Button on this object. A key press is recorded on key
 * down, and a pointer click is sent to the Button through the event system when the key is
 * released.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ReturnKeyButton: MonoBehaviour
{
    #region Private
    private Button button;
    private bool keyDownRegistered;
    #endregion

    #region Unity callbacks
    void Awake()
    {
        button = GetComponent<Button>();
    }

    void OnEnable()
    {
        // Cleared on enable and disable so a press begun while the object was inactive cannot
        // trigger a click.
        keyDownRegistered = false;
    }

    void OnDisable()
    {
        keyDownRegistered = false;

    }

    void Update()
    {
        // A key-down frame only records the press and returns, so the click fires on a later
        // frame's key up; a release with no recorded press is ignored.
        if (Input.GetKeyDown(KeyCode.Return) ||
            Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            keyDownRegistered = true;
            return;
        }

        if (keyDownRegistered)
        {
            if (Input.GetKeyUp(KeyCode.KeypadEnter) ||
            Input.GetKeyUp(KeyCode.Return))
            {
                keyDownRegistered = false;
                // trigger actual button press
                UnityEngine.EventSystems.PointerEventData click = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                UnityEngine.EventSystems.ExecuteEvents.Execute<UnityEngine.EventSystems.IPointerClickHandler>(this.button.gameObject, click, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            }
        }
    }
        #endregion
}
