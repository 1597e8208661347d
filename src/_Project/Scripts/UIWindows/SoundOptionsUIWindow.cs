/*
 * Shows the Sound options tab and creates a new one on each OpenWindow, destroying any open copy
 * first. On Open, each toggle and slider is set to the stored option before its listener is added,
 * so displaying the values saves nothing. From then on, every change writes one option field and
 * saves. Back returns to the main menu or the pause window. The General and Video tabs replace
 * this window with theirs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The Sound tab of the options: master, ambient and music sound, each on or off and its volume (0 to 100).
/// Each change is saved in the options and applied (OptionsSaveLoad.SaveOptions updates the SoundManager's volume).
/// </summary>
public class SoundOptionsUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/SoundOptionsWindow";

    /// <summary>
    /// This hides the base UIWindow.ActiveUIWindow and holds only the sound window; base.Open still
    /// sets the base one to this window.
    /// </summary>
    public static SoundOptionsUIWindow ActiveUIWindow { get; private set; }

    private Button _backButton;
    private Button _generalOptions;
    private Button _videoOptions;

    private Toggle _masterSoundEnabled;

    public static SoundOptionsUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<SoundOptionsUIWindow>(WindowLocation), canvasGameObject.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("Collector/BackButton").GetComponent<Button>();
        // The next window depends on where the options were opened from. It is opened before this
        // one is closed.
        _backButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayButtonClickSound();
            if (GameManager.IsInMainMenu)
            {
                MainMenuUIWindow.OpenWindow();
            }
            else
            {
                IngamePauseUIWindow.OpenWindow();
            }
            Close();
        });

        _generalOptions = transform.Find("Collector/OptionsTabs/GeneralButton").GetComponent<Button>();
        _generalOptions.onClick.AddListener(OpenGeneralOptions);
        _generalOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _videoOptions = transform.Find("Collector/OptionsTabs/VideoButton").GetComponent<Button>();
        _videoOptions.onClick.AddListener(OpenVideoOptions);
        _videoOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        // Only the master toggle is kept, because it gets the controller focus at the end of Open.
        _masterSoundEnabled = SetUpToggle("Collector/Sound/MasterSoundToggle", OptionsSaveLoad.Options.MasterSoundEnabled,
            value => OptionsSaveLoad.Options.MasterSoundEnabled = value);
        SetUpSlider("Collector/Sound/MasterSoundSlider", OptionsSaveLoad.Options.MasterSoundVolume,
            value => OptionsSaveLoad.Options.MasterSoundVolume = value);

        SetUpToggle("Collector/Sound/AmbientSoundToggle", OptionsSaveLoad.Options.AmbientSoundEnabled,
            value => OptionsSaveLoad.Options.AmbientSoundEnabled = value);
        SetUpSlider("Collector/Sound/AmbientSoundSlider", OptionsSaveLoad.Options.AmbientSoundVolume,
            value => OptionsSaveLoad.Options.AmbientSoundVolume = value);

        SetUpToggle("Collector/Sound/MusicToggle", OptionsSaveLoad.Options.MusicEnabled,
            value => OptionsSaveLoad.Options.MusicEnabled = value);
        SetUpSlider("Collector/Sound/MusicSlider", OptionsSaveLoad.Options.MusicVolume,
            value => OptionsSaveLoad.Options.MusicVolume = value);

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_masterSoundEnabled.gameObject);
    }

    /// <summary>
    /// Shows an on/off option in its toggle; a change is stored in the options and saved
    /// </summary>
    private Toggle SetUpToggle(string path, bool isOn, UnityAction<bool> setOption)
    {
        Toggle toggle = transform.Find(path).GetComponent<Toggle>();
        // Setting the toggle without notifying keeps the stored value from firing a save; the
        // listener is added only afterwards.
        toggle.SetIsOnWithoutNotify(isOn);
        toggle.onValueChanged.AddListener(value =>
        {
            // The caller's lambda chooses which option field to set, so one helper serves all
            // three toggles.
            setOption(value);
            OptionsSaveLoad.SaveOptions();
        });
        return toggle;
    }

    /// <summary>
    /// Shows a volume option in its slider; a change is stored in the options and saved
    /// </summary>
    private void SetUpSlider(string path, int volume, UnityAction<int> setOption)
    {
        Slider slider = transform.Find(path).GetComponent<Slider>();
        // Assigning the value would notify the slider's listeners, but none is registered yet, so
        // the stored volume is shown without saving.
        slider.value = volume;
        slider.onValueChanged.AddListener(value =>
        {
            // The cast drops any fraction, so a slider value of 42.7 is saved as 42.
            setOption((int)value);
            OptionsSaveLoad.SaveOptions();
        });
    }

    public override void Close()
    {
        // This destroys the window held in ActiveUIWindow, which is this one while it is open.
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    void OpenGeneralOptions()
    {
        // The other tab opens first, then this window is destroyed.
        GeneralOptionsUIWindow.OpenWindow();
        Close();
    }

    void OpenVideoOptions()
    {
        VideoOptionsUIWindow.OpenWindow();
        Close();
    }
}
