/*
 * Shows a confirmation window with buttons for the privacy policy, the end user license agreement
 * and continuing. OpenWindow replaces any existing instance and keeps the new one in
 * ActiveUIWindow. Open wires the three buttons and preselects Continue. Closing, whether through
 * Continue or any other caller, marks the privacy warning as shown and saves the options before
 * the window object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/DataPrivacyConfirmationWindow";

    private Button _privacyButton;
    private Button _eulaButton;
    private Button _continueButton;
    
    public static PrivacyPolicyUIWindow ActiveUIWindow { get; private set; }

    public static PrivacyPolicyUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }
        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<PrivacyPolicyUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }
    
    public override void Open()
    {
        base.Open();
        _privacyButton = transform.Find("Privacy_Btn").GetComponent<Button>();
        _privacyButton.onClick.AddListener(OpenPrivacy);
        _privacyButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _eulaButton = transform.Find("EULA_Btn").GetComponent<Button>();
        _eulaButton.onClick.AddListener(OpenEULA);
        _eulaButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _continueButton = transform.Find("Continue_Btn").GetComponent<Button>();
        _continueButton.onClick.AddListener(Close);
        _continueButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_continueButton.gameObject);
    }
    
    public override void Close()
    {
        // The flag is set and saved on every Close, even when ActiveUIWindow is already null and
        // nothing is destroyed.
        OptionsSaveLoad.Options.HasShownPrivacyWarning = true;
        OptionsSaveLoad.SaveOptions();
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
    
    private void OpenPrivacy()
    {
        // Hands the address to Application.OpenURL; the window itself stays open.
        Application.OpenURL("http://studio.example/privacy-policy/");
    }
    
    private void OpenEULA()
    {
        Application.OpenURL("http://studio.example/end-user-license-agreement/");
    }
}
