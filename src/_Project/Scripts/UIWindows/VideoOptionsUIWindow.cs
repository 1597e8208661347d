/*
 * Shows the Video options tab, creating it the same way as the other option windows. On Open it
 * rebuilds the resolution dropdown from a fixed list and sets the dropdown and both toggles to the
 * stored options without notifying. Only then does it add the listeners, so setup does not save
 * anything. Each change writes its option field and saves. Back and the General and Sound tabs
 * replace this window in the same order as the sound tab does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Video tab of the options: resolution, full screen and v-sync. Each change is saved in the options and applied
/// (OptionsSaveLoad.SaveOptions applies them to Screen and QualitySettings).
/// </summary>
public class VideoOptionsUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/VideoOptionsWindow";

    /// <summary>
    /// This hides the base UIWindow.ActiveUIWindow and holds only the video window.
    /// </summary>
    public static VideoOptionsUIWindow ActiveUIWindow { get; private set; }

    private Button _backButton;
    private Button _generalOptions;
    private Button _soundOptions;

    private Dropdown _resolutions;
    private Toggle _fullScreen;
    private Toggle _vSync;

    /// <summary>
    /// The resolutions the options offer
    /// </summary>
    private static readonly Resolution[] Resolutions =
    {
        new Resolution { width = 1280, height = 720 },
        new Resolution { width = 1366, height = 768 },
        new Resolution { width = 1600, height = 900 },
        new Resolution { width = 1920, height = 1080 },
        new Resolution { width = 2560, height = 1440 },
        new Resolution { width = 3840, height = 2160 }
    };

    public static VideoOptionsUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<VideoOptionsUIWindow>(WindowLocation), canvasGameObject.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("Collector/BackButton").GetComponent<Button>();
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

        _soundOptions = transform.Find("Collector/OptionsTabs/SoundButton").GetComponent<Button>();
        _soundOptions.onClick.AddListener(OpenSoundOptions);
        _soundOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _resolutions = transform.Find("Collector/Video/ResolutionDropdown").GetComponent<Dropdown>();
        // The entries of the prefab are removed, so dropdown index i always matches
        // Resolutions[i].
        _resolutions.ClearOptions();
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        foreach (Resolution resolution in Resolutions)
        {
            // Each label is built from the size, for example "1920 x 1080".
            options.Add(new Dropdown.OptionData(resolution.width + " x " + resolution.height));
        }
        _resolutions.AddOptions(options);
        // This finds the stored resolution. If it is not in the list, for example 1440 x 900, no
        // index is set and the dropdown keeps the selection it already had.
        for (int i = 0; i < Resolutions.Length; i++)
        {
            if (Resolutions[i].width == OptionsSaveLoad.Options.ResolutionWidth && Resolutions[i].height == OptionsSaveLoad.Options.ResolutionHeight)
            {
                _resolutions.SetValueWithoutNotify(i);
            }
        }
        // The listener is added after the selection is set, so showing the stored resolution does
        // not trigger a save.
        _resolutions.onValueChanged.AddListener(ResolutionChanged);

        _fullScreen = transform.Find("Collector/Video/FullScreenToggle").GetComponent<Toggle>();
        _fullScreen.SetIsOnWithoutNotify(OptionsSaveLoad.Options.FullScreenMode);
        _fullScreen.onValueChanged.AddListener(FullScreenChanged);

        _vSync = transform.Find("Collector/Video/VSyncToggle").GetComponent<Toggle>();
        _vSync.SetIsOnWithoutNotify(OptionsSaveLoad.Options.VSync);
        _vSync.onValueChanged.AddListener(VSyncChanged);

        // The dropdown gets the controller focus.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_resolutions.gameObject);
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    void OpenGeneralOptions()
    {
        GeneralOptionsUIWindow.OpenWindow();
        Close();
    }

    void OpenSoundOptions()
    {
        SoundOptionsUIWindow.OpenWindow();
        Close();
    }

    public void ResolutionChanged(int value)
    {
        // The value is the dropdown index. For example, 3 stores 1920 x 1080 as width and height.
        OptionsSaveLoad.Options.ResolutionWidth = Resolutions[value].width;
        OptionsSaveLoad.Options.ResolutionHeight = Resolutions[value].height;
        OptionsSaveLoad.SaveOptions();
    }

    public void FullScreenChanged(bool value)
    {
        // This stores whether full screen is on.
        OptionsSaveLoad.Options.FullScreenMode = value;
        OptionsSaveLoad.SaveOptions();
    }

    public void VSyncChanged(bool value)
    {
        // This stores whether v-sync is on.
        OptionsSaveLoad.Options.VSync = value;
        OptionsSaveLoad.SaveOptions();
    }
}
