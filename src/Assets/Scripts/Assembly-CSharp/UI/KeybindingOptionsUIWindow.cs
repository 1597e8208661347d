/*
 * Shows the Rewired ControlMapper keybinding screen as a single static instance. While it is open,
 * it listens for controller changes and closes itself with an error dialog if a controller comes
 * into use. Closing unsubscribes, closes the ControlMapper, reopens the general options window and
 * destroys the instance.
 */
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keybinding Menu
/// </summary>
public class KeybindingOptionsUIWindow : UIWindow 
{
    public const string WindowLocation = "UI/UIWindows/ControlMapper";

    private Button _backButton = null;

    public static KeybindingOptionsUIWindow ActiveUIWindow { get; private set; }

    public static KeybindingOptionsUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawn = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<KeybindingOptionsUIWindow>(WindowLocation));
        return ActiveUIWindow;
    }

    /// <summary>
    /// The subscription is made in Start, not Open, and Close removes it.
    /// </summary>
    public override void Start()
    {
        base.Start();
        PlayerInput input = GameManager.Instance.PlayerInputComponent;
        input.ControllerChanged += this.ControllerChangedBehavior;
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("Canvas/BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(Close);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
    }

    /// <summary>
    /// Removes the handler first, so a later controller change cannot call back into a destroyed
    /// window.
    /// </summary>
    public override void Close()
    {
        PlayerInput input = GameManager.Instance.PlayerInputComponent;
        input.ControllerChanged -= this.ControllerChangedBehavior;

        GetComponentInChildren<ControlMapper>().Close(true);
        GeneralOptionsUIWindow.OpenWindow();
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    /// <summary>
    /// Only a switch to a controller closes the window; other changes are ignored.
    /// </summary>
    public void ControllerChangedBehavior()
    {
        if (PlayerInput.UsingController)
        {
            this.Close();
            GameManager.CreateErrorWindow(delegate ()
            {
            }, "CANNOT_USE_CONTROLLER_IN_OPTIONS_TEXT", "ERROR_TITLE_TEXT", false, true);
        }
    }
}
