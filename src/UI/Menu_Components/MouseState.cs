/// <summary>The cursor's look: none yet, dragging an object, clicking, or pointing.</summary>
public enum MouseState
{
    nothing,
    drag,
    Click,
    point
}
