/*
 * Username entry window. Open closes the main menu, sets GameManager.IsInMenu and wires the OK
 * button to CompleteSignin; Close clears that flag. CompleteSignin shows the same error window for
 * every rejected name and closes this window only when the name passes all checks. Releasing the
 * OpenMenu action closes the window and returns to the main menu instead.
 */
using Crosstales.BWF.Manager;
using UnityEngine;
using UnityEngine.UI;

public class IOSUsernameSignupUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/IOSUsernameSignupUIWindow";
    
    public static IOSUsernameSignupUIWindow ActiveUIWindow { get; private set; }

    private Button _okButton;
    private InputField _usernameInputField;

    public static IOSUsernameSignupUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<IOSUsernameSignupUIWindow>(WindowLocation), canvasGameObject.transform);

        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        if (MainMenuUIWindow.ActiveUIWindow)
        {
            MainMenuUIWindow.ActiveUIWindow.Close();
        }

        GameManager.IsInMenu = true;
        _usernameInputField = transform.Find("Username").GetComponent<InputField>();
        _okButton = transform.Find("OkButton").GetComponent<Button>();
        _okButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        _okButton.onClick.AddListener(() =>
        {
            CompleteSignin();
        });

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_okButton.gameObject);
    }

    private void Update()
    {
        // GetButtonUp means this fires on release, not on press.
        if (GameManager.Instance.RewiredPlayer.GetButtonUp("OpenMenu"))
        {
            Close();
            MainMenuUIWindow.OpenWindow();
        }
    }

    public override void Close()
    {
        GameManager.IsInMenu = false;
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public void CompleteSignin()
    {
        // Checks run in order and stop at the first failure. The empty case comes first so the
        // character indexing below can't go out of range.
        if (_usernameInputField.text == "")
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        // A leading or trailing space is rejected, so " name" and "name " both fail.
        if (_usernameInputField.text[0] == ' ' ||
            _usernameInputField.text[_usernameInputField.text.Length - 1] == ' ')
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        // Any name the bad-word filter flags is rejected.
        if (BadWordManager.Contains(_usernameInputField.text))
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        // The length must be from 5 to 25 characters inclusive, so "abcd" fails and "abcde"
        // passes, provided it has no illegal characters.
        if (StaticFunctions.ContainsIllegalCharacters(_usernameInputField.text) ||
            _usernameInputField.text.Length < 5 ||
            _usernameInputField.text.Length > 25)
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }

        // On success the window simply closes; nothing else is done with the name in this method.
        Close();
    }
}
