/*
 * Shows the credits. OpenWindow destroys any open credits window and creates a new one from its
 * prefab under the canvas. Unity's Start then calls Open, which wires the Back button and gives it
 * controller focus. Close destroys the window and always opens the main menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The credits. Closing them (the Back button or the back action) returns to the main menu.
/// </summary>
public class CreditsUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/CreditsWindow";

    private Button _backButton;

    public static CreditsUIWindow ActiveUIWindow { get; private set; }

    public static CreditsUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            // Because Close also opens the main menu, replacing an open credits window opens the
            // main menu before the new credits appear.
            ActiveUIWindow.Close();
        }

        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<CreditsUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("BackButton").GetComponent<Button>();
        // Close is called directly, so a click also brings back the main menu; the click sound is
        // played after that.
        _backButton.onClick.AddListener(Close);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        EventSystem.current.SetSelectedGameObject(_backButton.gameObject);
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
        MainMenuUIWindow.OpenWindow();
    }
}
