using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Should be attached to a GameObjects that has a Button - designed for a back button.
/// If the escape key is pressed then the button will execute its on click event.
/// </summary>
[RequireComponent(typeof(Button))]
public class EscapeKeyButton : MonoBehaviour
{
    [SerializeField]
    private bool disableIfOverlay;
    private Button button;
    private bool keyDownRegistered;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        keyDownRegistered = false;
    }

    private void OnDisable()
    {
        keyDownRegistered = false;
    }

    private void Update()
    {
        // Fires on key release, and only after a press seen while enabled, so a release whose
        // press came before OnEnable is ignored.
        if (Input.GetKeyDown(KeyCode.Escape))
            keyDownRegistered = true;
        else if (keyDownRegistered && Input.GetKeyUp(KeyCode.Escape))
        {
            keyDownRegistered = false;
            // With disableIfOverlay set, Escape is swallowed while the game scene shows an
            // overlay.
            if (!(disableIfOverlay && GM.gameScene != null && GM.gameScene.HasOverlay))
            {
                var pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerClickHandler);
                GM.gameScene?.OnPopUpOrOverlayClosing();
            }
        }
    }
}
