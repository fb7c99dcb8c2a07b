/// <summary>
/// Sets the mouse cursor through InputManager, but only when an instance exists.
/// </summary>
public static class IM
{
    public static void setMouseCursor(CursorType cursor)
    {
        if (InputManager.Instance != null)
        {
            InputManager.Instance.setMouseCursor(cursor);
        }
    }
}
