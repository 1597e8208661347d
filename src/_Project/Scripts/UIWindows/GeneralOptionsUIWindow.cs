/*
 * Builds the general options screen. Open finds each control by its hierarchy path. It wires the
 * tab buttons and settings to handlers that persist through OptionsSaveLoad, fills the language
 * dropdown from the localization manager and subscribes to controller changes. Each way out of the
 * window opens the next window and then calls Close. Close destroys the active instance and
 * removes the ControllerChanged subscription that Open added. Update switches the back button
 * between mouse and controller behaviour every frame.
 */
using System.Collections.Generic;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GeneralOptionsUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/GeneralOptionsWindow";

    public Font RussianFont;

    public Font NormalFont;

    public static GeneralOptionsUIWindow ActiveUIWindow { get; private set; }

    private Button _keybindingOptions;
    private Button _videoOptions;
    private Button _soundOptions;

    private Button _backButton;

    private Toggle _enableAutoSave;
    private Button _clearAllProgress;
    private Button _restoreTransactions;

    private Toggle _EnableXConfirmation;

    private Dropdown _languages;

    public static void OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<GeneralOptionsUIWindow>(WindowLocation),
            canvasGameObject.transform);
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("Collector/BackButton").GetComponent<Button>();
        if (_backButton)
        {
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
        }

        // The null-conditional keeps a missing child from throwing; the field is then left null
        // and no listeners are added.
        _keybindingOptions = transform.Find("Collector/General/Scroll View/Viewport/Content/Keybinds/KeybindingsButton")?.GetComponent<Button>();
        if (_keybindingOptions)
        {
            _keybindingOptions.onClick.AddListener(OpenKeybindingOptions);
            _keybindingOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        }

        _videoOptions = transform.Find("Collector/OptionsTabs/VideoButton")?.GetComponent<Button>();
        if (_videoOptions)
        {
            _videoOptions.onClick.AddListener(OpenVideoOptions);
            _videoOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        }
        
        // ControllerChangedBehavior reads _keybindingOptions, so it has to run after that button
        // is found; it sets the keybinding label to match the current input device.
        ControllerChangedBehavior();

        _soundOptions = transform.Find("Collector/OptionsTabs/SoundButton")?.GetComponent<Button>();
        if (_soundOptions)
        {
            _soundOptions.onClick.AddListener(OpenSoundOptions);
            _soundOptions.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        }

        _languages = transform.Find("Collector/General/Scroll View/Viewport/Content/Languages/LanguagesDropDown")?.GetComponent<Dropdown>();

        if (_languages)
        {
            _languages.ClearOptions();
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

            BuildTypeData buildType = Resources.Load<BuildTypeData>("Data/BuildTypeData");

            // Dropdown options follow the order returned here, so an option index is mapped back
            // to a language by its text, which LanguageChanged matches again.
            foreach (var language in LocalizationManager.GetAllLanguages(true))
            {
                options.Add(new Dropdown.OptionData(language));
            }

            _languages.AddOptions(options);
            _languages.onValueChanged.AddListener(LanguageChanged);
            // The saved language is selected with SetValueWithoutNotify after the listener is
            // attached, so restoring the selection doesn't call LanguageChanged and save the
            // options again.
            for (int i = 0; i < _languages.options.Count; i++)
            {
                if (_languages.options[i].text == LocalizationManager.CurrentLanguage)
                {
                    _languages.SetValueWithoutNotify(i);
                }
            }

            // This second listener runs after LanguageChanged on every change. It sets RussianFont
            // when the label contains the Russian language name, and NormalFont otherwise. It
            // doesn't fire for the initial selection made above.
            _languages.onValueChanged.AddListener((a) =>
            {
                Text dropDownText = _languages.transform.Find("Label").GetComponent<Text>();
                if (dropDownText.text.Contains("русский"))
                {
                    dropDownText.font = RussianFont;
                }
                else
                {
                    dropDownText.font = NormalFont;
                }
            });

            // Initial focus goes to the language dropdown, so controller navigation starts there.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_languages.gameObject);
        }

        _enableAutoSave = transform.Find("Collector/General/Scroll View/Viewport/Content/Settings/EnableAutoSave")
            ?.GetComponent<Toggle>();
        if (_enableAutoSave)
        {
            // The toggle shows the saved value without firing EnableAutoSave.
            _enableAutoSave.SetIsOnWithoutNotify(OptionsSaveLoad.Options.EnableAutoSave);
            _enableAutoSave.onValueChanged.AddListener(EnableAutoSave);
        }

        _clearAllProgress = transform.Find("Collector/General/Scroll View/Viewport/Content/Settings/ClearAllProgress")
            ?.GetComponent<Button>();
        // The clear-progress, restore-transactions and X-confirmation controls are hidden whenever
        // they are found.
        _clearAllProgress?.gameObject.SetActive(false);

        _restoreTransactions =
            transform.Find("Collector/General/Scroll View/Viewport/Content/Settings/RestoreTransactions")
                ?.GetComponent<Button>();
        _restoreTransactions?.gameObject.SetActive(false);

        _EnableXConfirmation =
            transform.Find("Collector/General/Scroll View/Viewport/Content/Settings/XControllerConfirmation")?.GetComponent<Toggle>();
        _EnableXConfirmation?.gameObject.SetActive(false);

        // Navigation is a struct, so it is copied, edited and assigned back; up leads to the
        // language dropdown and down to the keybinding button.
        var navigation = _enableAutoSave.navigation;
        navigation.selectOnUp = _languages;
        navigation.selectOnDown = _keybindingOptions;
        _enableAutoSave.navigation = navigation;

        PlayerInput ip = GameManager.Instance.PlayerInputComponent;
        // Close removes this same handler, so the subscription made here and the removal there
        // must stay paired.
        ip.ControllerChanged += ControllerChangedBehavior;
    }

    private void Update()
    {
        // All input is ignored while a loading screen is active.
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            return;
        }
        
        // With a controller the back button can't be clicked and shows the Xbox glyph; Deselect
        // opens the main menu or the pause window, like the click handler, but without the sound.
        // With mouse input all glyphs are hidden and the button is clickable again.
        if (PlayerInput.UsingController)
        {
            _backButton.interactable = false;
            _backButton.transform.Find("XBOX").gameObject.SetActive(true);
            _backButton.transform.Find("PS4").gameObject.SetActive(false);
            _backButton.transform.Find("Switch").gameObject.SetActive(false);
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
            {
                if (GameManager.IsInMainMenu)
                {
                    MainMenuUIWindow.OpenWindow();
                }
                else
                {
                    IngamePauseUIWindow.OpenWindow();
                }

                Close();
            }
        }
        else
        {
            _backButton.interactable = true;
            _backButton.transform.Find("XBOX").gameObject.SetActive(false);
            _backButton.transform.Find("PS4").gameObject.SetActive(false);
            _backButton.transform.Find("Switch").gameObject.SetActive(false);
        }
    }

    private void EnableAutoSave(bool enable)
    {
        // Each toggle change is persisted immediately rather than when the window closes.
        OptionsSaveLoad.Options.EnableAutoSave = enable;
        OptionsSaveLoad.SaveOptions();
    }

    private void DoClearProgress()
    {
        // Asks for confirmation first. On yes, ClearLocalProgress runs as a coroutine on
        // GameManager, so it keeps running after this window is destroyed. Its completion callback
        // empties LastPlayedInLevelData and saves the options. Choosing no does nothing.
        GameManager.CreateConfirmationWindow(() =>
        {
            GameManager.Instance.StartCoroutine(ObjectivesSaveLoad.ClearLocalProgress(null, () =>
            {
                OptionsSaveLoad.Options.LastPlayedInLevelData.Clear();
                OptionsSaveLoad.SaveOptions();
            }, true));
        }, () =>
        {
            
        }, "CLEAR_ALL_LOCAL_PROGRESS", "CLEAR_PROGRESS_TITLE", false, "YES", "NO", true);
    }
    
    void OpenKeybindingOptions()
    {
        // Controller users get the controller layout page instead of the keybinding window.
        if (PlayerInput.UsingController)
        {
            GeneralControllerUIWindow.OpenWindow();

        }
        else
        {
            KeybindingOptionsUIWindow.OpenWindow();
        }

        
        Close();
    }

    void OpenVideoOptions()
    {
        VideoOptionsUIWindow.OpenWindow();
        Close();
    }
    
    void OpenSoundOptions()
    {
        SoundOptionsUIWindow.OpenWindow();
        Close();
    }

    public override void Close()
    {
        // The handler removal below runs even when there is no active instance.
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
        
        PlayerInput ip = GameManager.Instance.PlayerInputComponent;
        ip.ControllerChanged -= ControllerChangedBehavior;
    }

    /// <summary>
    /// Maps the dropdown index to a language index by matching text. For example, if option 2 reads
    /// the same as entry 4 of GetAllLanguages(false), Language becomes 4. The first match wins. If
    /// nothing matches, Language keeps its old value but the options are still saved.
    /// </summary>
    public void LanguageChanged(int value)
    {
        for (int i = 0; i < LocalizationManager.GetAllLanguages(false).Count; i++)
        {
            if (LocalizationManager.GetAllLanguages(false)[i] == _languages.options[value].text)
            {
                OptionsSaveLoad.Options.Language = i;
                break;
            }
        }

        OptionsSaveLoad.SaveOptions();
    }

    public void ShowMinimapToggle(bool value)
    {
        OptionsSaveLoad.Options.ShowMinimap = value;
        OptionsSaveLoad.SaveOptions();
    }

    public void ControllerChangedBehavior()
    {
        if (PlayerInput.UsingController)
        {
            // The Localize term on the child label sets the button text: the show term for
            // controllers, the edit term for keyboard and mouse.
            _keybindingOptions.GetComponentInChildren<I2.Loc.Localize>().Term = "InGame/SHOW_KEYBINDS";
            
        }
        else
        {
            _keybindingOptions.GetComponentInChildren<I2.Loc.Localize>().Term = "InGame/EDIT_KEYBINDS";
            
        }
    }


    public void ChangeEnterButton(bool useX)
    {
        OptionsSaveLoad.SaveOptions();
    }
}
