/*
 * Holds global input settings in static fields: long-touch limits, key bindings for zoom,
 * screenshots, debug and map movement, and which selection mode each pointer button gives. The
 * instance manages the cursor. setMouseCursor fetches the frames for a cursor type from UIManager,
 * and updateCursorImg shows them, moving to the next frame every 0.2 seconds through Invoke, in
 * the software cursor mode set on awake. Static helpers read the mouse position and movement, send
 * a click to an object, and format pointer data as text.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoSingleton<InputManager>
{
    public static float longTouchDuration = 0.66f;
    public static float longTouchMaxPositionDelta = 50f;

    // Zoom/Move Scrolls
    public static KeyCode keyShortcutZoomIn = KeyCode.Plus;
    public static KeyCode keyShortcutZoomOut = KeyCode.Minus;
    public static KeyCode keyShortcutZoomInAlt = KeyCode.KeypadPlus;
    public static KeyCode keyShortcutZoomOutAlt = KeyCode.KeypadMinus;

    // Screenshots
    public static KeyCode keyShortcutScreenshot = KeyCode.F11;
    public static KeyCode keyShortcutScreenshotHD = KeyCode.F12;

    // DEBUG
    public static KeyCode keyShortcutDebug = KeyCode.F1;
    public static KeyCode keyShortcutDebugRegionGradeSwitch = KeyCode.F2;
    public static KeyCode keyShortcutDebugRegionGradeUpdate = KeyCode.F3;
    public static KeyCode keyShortcutDebugUnitsGradeShow = KeyCode.F4;
    public static KeyCode keyShortcutDebugRegionStateShow = KeyCode.F5;
    public static KeyCode keyShortcutDebugAIPathConfig = KeyCode.F6;
    public static KeyCode keyShortcutDebugRegionGradeHide = KeyCode.F9;
    public static KeyCode keyShortcutDebugTimeScaleUp = KeyCode.P;
    public static KeyCode keyShortcutDebugTimeScaleDown = KeyCode.M;

    // Country Map (Game Scene - Movement & Zoom)
    public static KeyCode keyShortcutMoveMapLeft = KeyCode.Q;
    public static KeyCode keyShortcutMoveMapRight = KeyCode.D;
    public static KeyCode keyShortcutMoveMapUp = KeyCode.Z;
    public static KeyCode keyShortcutMoveMapDown = KeyCode.S;

    public static KeyCode keyShortcutMoveMapLeftAlt = KeyCode.LeftArrow;
    public static KeyCode keyShortcutMoveMapRightAlt = KeyCode.RightArrow;
    public static KeyCode keyShortcutMoveMapUpAlt = KeyCode.UpArrow;
    public static KeyCode keyShortcutMoveMapDownAlt = KeyCode.DownArrow;

    /// <summary>
    /// Map zoom uses the same keys as the general zoom shortcuts above.
    /// </summary>
    public static KeyCode keyShortcutZoomMapPlus = KeyCode.Plus;
    public static KeyCode keyShortcutZoomMapMinus = KeyCode.Minus;
    public static KeyCode keyShortcutZoomMapPlusAlt = KeyCode.KeypadPlus;
    public static KeyCode keyShortcutZoomMapMinusAlt = KeyCode.KeypadMinus;

    /// <summary>
    /// selectionMode reads these fields; they are static, so changing one affects every caller.
    /// </summary>
    public static SelectionModeType leftButton = SelectionModeType.Main;
    public static SelectionModeType rightButton = SelectionModeType.Alternative;
    public static SelectionModeType middleButton = SelectionModeType.SecondAlternative;

    protected CursorType pCurrentCursorType;
    protected Texture2D[] pCurrentCursors;
    protected int pCursorIndex;
    protected CursorMode pCursorMode;

    protected override void OnSingletonAwake()
    {
        base.OnSingletonAwake();

        // ForceSoftware makes Unity draw the cursor itself instead of using the hardware cursor.
        pCursorMode = CursorMode.ForceSoftware;
    }

    /// <summary>
    /// Buttons with no mapping give Undefined.
    /// </summary>
    public static SelectionModeType selectionMode(PointerEventData.InputButton b)
    {
        if (b == PointerEventData.InputButton.Left)
        {
            return leftButton;
        }
        if (b == PointerEventData.InputButton.Right)
        {
            return rightButton;
        }
        if (b == PointerEventData.InputButton.Middle)
        {
            return middleButton;
        }
        return SelectionModeType.Undefined;
    }

    /// <summary>
    /// A repeated request for the same type returns early, so a running animation is not restarted.
    /// Otherwise the pending frame of the old cursor is cancelled before the frames are swapped.
    /// </summary>
    public void setMouseCursor(CursorType cursor)
    {
        if (cursor == pCurrentCursorType)
        {
            return;
        }

        CancelInvoke("updateCursorImg");
        pCurrentCursorType = cursor;
        pCurrentCursors = MonoSingleton<UIManager>.Instance.getMouseCursors(pCurrentCursorType);
        pCursorIndex = 0;
        updateCursorImg();
    }

    /// <summary>
    /// Wraps the index if the frame array has changed size. With more than one frame it advances
    /// and schedules itself again; for example, 3 frames cycle 0, 1, 2, 0. A single frame is shown
    /// once and no call is scheduled.
    /// </summary>
    protected void updateCursorImg()
    {
        if (ListUtil.isNullOrEmpty(pCurrentCursors))
        {
            return;
        }

        if (pCursorIndex >= pCurrentCursors.Length)
        {
            pCursorIndex = 0;
        }

        setMouseCursor(pCurrentCursors[pCursorIndex]);

        if (pCurrentCursors.Length > 1)
        {
            pCursorIndex = (pCursorIndex + 1) % pCurrentCursors.Length;
            Invoke("updateCursorImg", 0.2f);
        }
    }

    protected void setMouseCursor(Texture2D tex)
    {
        if (tex == null)
        {
            return;
        }

        // The hotspot is the texture centre, using integer division; for example, a 33x33 texture
        // gives (16, 16).
        var cursorPosition = new Vector2(tex.width / 2, tex.height / 2);

        Cursor.SetCursor(tex, cursorPosition, pCursorMode);
    }

    /// <summary>
    /// Sends a pointer click to the object's click handlers, using fresh event data from the
    /// current EventSystem, without any real pointer input.
    /// </summary>
    public static void activateObject(GameObject o)
    {
        ExecuteEvents.Execute(o, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    public static Vector3 mousePosition
    {
		get { return Input.mousePosition; }
    }

    public static bool mouseMove
    {
        // True when either mouse axis reports movement this frame.
        get { return Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f; }
    }

    /// <summary>
    /// Distance between origin and the current mouse position; for example, origin (0, 0) and mouse
    /// (30, 40) give 50.
    /// </summary>
    public static float mouseDelta(Vector2 origin)
    {
        return (origin - (Vector2)mousePosition).magnitude;
    }

    /// <summary>
    /// Returns "No Data" for null. Object references are printed by name, or as "null", so a
    /// missing object does not throw.
    /// </summary>
    public static string pointerEventToString(PointerEventData data)
    {
        if (data == null)
        {
            return "No Data";
        }

        return string.Format("PointerEventData " +
                             "button={0} " +
                             "clickCount={1} " +
                             "clickTime={2} " +
                             "delta={3} " +
                             "dragging={4} " +
                             "lastPress={5} " +
                             "pointerDrag={6} " +
                             "pointerEnter={7} " +
                             "position={8} " +
                             "pressPosition={9} " +
                             "rawPointerPress={10} " +
                             "selectedObject={11}",
            data.button,
            data.clickCount,
            data.clickTime,
            data.delta,
            data.dragging,
            data.lastPress != null ? data.lastPress.name : "null",
            data.pointerDrag != null ? data.pointerDrag.name : "null",
            data.pointerEnter != null ? data.pointerEnter.name : "null",
            data.position,
            data.pressPosition,
            data.rawPointerPress != null ? data.rawPointerPress.name : "null",
            data.selectedObject != null ? data.selectedObject.name : "null");
    }
}
