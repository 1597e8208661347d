using Crosstales.BWF.Manager;
using UnityEngine;
using UnityEngine.UI;

public class IOSUsernameSignupUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/IOSUsernameSignupUIWindow";
    
    public static IOSUsernameSignupUIWindow ActiveUIWindow { get; private set; }

    private Button _okButton;
    private InputField _mapNameInputField;

    public static IOSUsernameSignupUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = (IOSUsernameSignupUIWindow)Instantiate(Resources.Load<IOSUsernameSignupUIWindow>(WindowLocation), canvasGameObject.transform);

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
        _mapNameInputField = transform.Find("Username").GetComponent<InputField>();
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
        if (_mapNameInputField.text == "")
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        if (_mapNameInputField.text[0] == ' ' ||
            _mapNameInputField.text[_mapNameInputField.text.Length - 1] == ' ')
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        if (BadWordManager.Contains(_mapNameInputField.text))
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }
        if (StaticFunctions.ContainsIllegalCharacters(_mapNameInputField.text) ||
            _mapNameInputField.text.Length < 5 ||
            _mapNameInputField.text.Length > 25)
        {
            GameManager.CreateErrorWindow(() => { }, "INVALID_USERNAME_TEXT", "INVALID_USERNAME");
            return;
        }

        Close();
    }
}
