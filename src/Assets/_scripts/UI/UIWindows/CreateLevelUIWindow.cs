/// <summary>
/// The window for creating a level. Nothing in the game opens it; GameManager closes it when it is open.
/// </summary>
public class CreateLevelUIWindow : UIWindow
{
    public static CreateLevelUIWindow ActiveUIWindow { get; private set; }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
}
