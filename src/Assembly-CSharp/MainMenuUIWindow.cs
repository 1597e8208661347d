/*
 * Builds and runs the main menu window. The static OpenWindow spawns the menu prefab from
 * Resources under the shared spawn object and records it as the single active instance. Open then
 * finds each menu button under CenterPanelTransform by child path and wires its action, click
 * sound and hover highlighting. Hovering a button swaps its label material and moves two arrow
 * markers to its height. Each action that leads to another window opens that window first and then
 * calls Close, which unsubscribes from the GameManager online-state event and destroys the active
 * instance.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuUIWindow : UIWindow
{
    Button _startGameButton;

    Button _editorButton;

    Button _onlineMapsButton;

    Button _optionsButton;

    Button _creditsButton;

    Button _quitButton;

    Button _changeAppletButton;

    /// <summary>
    /// Holds the one live menu instance. OpenWindow closes the previous one before replacing it, so
    /// at most one menu is kept here at a time.
    /// </summary>
    public static MainMenuUIWindow ActiveUIWindow { get; private set; }

    /// <summary>
    /// Path inside a Resources folder, passed to Resources.Load in OpenWindow.
    /// </summary>
    public const string WindowLocation = "UI/UIWindows/MainMenuWindow";

    GameObject _leftArrow;

    GameObject _rightArrow;

    /// <summary>
    /// Public fields are serialized, so both materials come from the prefab. PointerEntered and
    /// PointerExited swap a button label between them.
    /// </summary>
    public Material NormalMaterial;

    public Material HighlightMaterial;

    TextMeshProUGUI _versionText;

    Image _psImage;

    public Transform CenterPanelTransform;

    /// <summary>
    /// SpawnLocation is inherited from UIWindow and names the GameObject found with
    /// GameObject.Find. The clone becomes its child. Instantiate on a component returns the
    /// matching component on the clone, which is stored as ActiveUIWindow.
    /// </summary>
    public static MainMenuUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawnLocaton = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<MainMenuUIWindow>(WindowLocation), spawnLocaton.transform);

        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        // Marks the game as being in the main menu before any button is wired.
        GameManager.IsInMenu = true;
        GameManager.CurrentMode = CurrentState.MainMenu;

        // Unity's bool conversion is false when the GameManager instance is missing or destroyed.
        // It is checked once here and reused for every click-sound and coroutine hookup below.
        bool hasGameManager = GameManager.Instance;

        // Discord Button
        Transform discordButton = CenterPanelTransform.Find("DiscordButton");
        // The button is deactivated while its listeners are added and is active again at the end
        // of this block.
        if (discordButton)
        {
            discordButton.gameObject.SetActive(false);
            discordButton.GetComponent<Button>()?.onClick.AddListener(OpenDiscord);

            if (GameManager.Instance)
            {
                discordButton.GetComponent<Button>()?.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
            discordButton.gameObject.SetActive(true);
        }

        Transform startGameButton = CenterPanelTransform.Find("LayoutGroup/StartGameButton");
        // Each menu button is found by its path under LayoutGroup. A missing child or missing
        // component skips that button, leaving its field unset. The optional ButtonHighlight feeds
        // pointer enter and exit into the shared arrow and material handlers.
        if (startGameButton)
        {
            _startGameButton = startGameButton.GetComponent<Button>();
            if (_startGameButton)
            {
                ButtonHighlight startButtonHilight = _startGameButton.GetComponent<ButtonHighlight>();
                if (startButtonHilight)
                {
                    startButtonHilight.OnPointerEntered += PointerEntered;
                    startButtonHilight.OnPointerExited += PointerExited;
                }

                _startGameButton.onClick.AddListener(StartGame);

                if (hasGameManager)
                    _startGameButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }

        Transform editorButton = CenterPanelTransform.Find("LayoutGroup/EditorButton");
        if (editorButton)
        {
            _editorButton = editorButton.GetComponent<Button>();
            if (_editorButton)
            {
                ButtonHighlight editorButtonHilight = _editorButton.GetComponent<ButtonHighlight>();
                if (editorButtonHilight)
                {
                    editorButtonHilight.OnPointerEntered += PointerEntered;
                    editorButtonHilight.OnPointerExited += PointerExited;
                }

                _editorButton.onClick.AddListener(StartEditor);

                if (hasGameManager)
                    _editorButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }

        Transform onlineMapsButton = CenterPanelTransform.Find("LayoutGroup/OnlineMaps");
        if (onlineMapsButton)
        {
            _onlineMapsButton = onlineMapsButton.GetComponent<Button>();
            if (_onlineMapsButton)
            {
                ButtonHighlight onlineMapsButtonHilight = _onlineMapsButton.GetComponent<ButtonHighlight>();
                if (onlineMapsButtonHilight)
                {
                    onlineMapsButtonHilight.OnPointerEntered += PointerEntered;
                    onlineMapsButtonHilight.OnPointerExited += PointerExited;
                }

                // Both listeners depend on GameManager. The coroutine runs on GameManager rather
                // than on this window, so it keeps running independently of this window's
                // lifetime. Without a GameManager the button gets no click action.
                if (hasGameManager)
                {
                    _onlineMapsButton.onClick.AddListener(() => GameManager.Instance.StartCoroutine(OpenOnlineMapSelection()));
                    _onlineMapsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
                }
            }
        }

        Transform optionsButton = CenterPanelTransform.Find("LayoutGroup/OptionsButton");
        if (optionsButton)
        {
            _optionsButton = optionsButton.GetComponent<Button>();
            if (_optionsButton)
            {
                ButtonHighlight optionsButtonHilight = _optionsButton.GetComponent<ButtonHighlight>();
                if (optionsButtonHilight)
                {
                    optionsButtonHilight.OnPointerEntered += PointerEntered;
                    optionsButtonHilight.OnPointerExited += PointerExited;
                }

                _optionsButton.onClick.AddListener(OpenOptions);

                if (hasGameManager)
                    _optionsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }

        Transform creditsButton = CenterPanelTransform.Find("LayoutGroup/CreditsButton");
        if (creditsButton)
        {
            _creditsButton = creditsButton.GetComponent<Button>();
            if (_creditsButton)
            {
                ButtonHighlight creditsButtonHilight = _creditsButton.GetComponent<ButtonHighlight>();
                if (creditsButtonHilight)
                {
                    creditsButtonHilight.OnPointerEntered += PointerEntered;
                    creditsButtonHilight.OnPointerExited += PointerExited;
                }

                _creditsButton.onClick.AddListener(OpenCredits);

                if (hasGameManager)
                    _creditsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }

        Transform quitButton = CenterPanelTransform.Find("LayoutGroup/QuitButton");
        if (quitButton)
        {
            _quitButton = quitButton.GetComponent<Button>();
            if (_quitButton)
            {
                ButtonHighlight quitButtonHilight = _quitButton.GetComponent<ButtonHighlight>();
                if (quitButtonHilight)
                {
                    quitButtonHilight.OnPointerEntered += PointerEntered;
                    quitButtonHilight.OnPointerExited += PointerExited;
                }

                _quitButton.onClick.AddListener(QuitGame);

                if (hasGameManager)
                    _quitButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }

        // The arrows start hidden and appear only while a button is hovered.
        Transform arrowL = CenterPanelTransform.Find("ArrowL");
        if (arrowL)
        {
            _leftArrow = arrowL.gameObject;
            if (_leftArrow)
            {
                _leftArrow.SetActive(false);
            }
        }

        Transform arrowR = CenterPanelTransform.Find("ArrowR");
        if (arrowR)
        {
            _rightArrow = arrowR.gameObject;
            if (_rightArrow)
            {
                _rightArrow.SetActive(false);
            }
        }

        Transform psImage = CenterPanelTransform.Find("PsImage");
        _psImage = psImage.GetComponent<Image>();
        if (_psImage)
        {
            _psImage.enabled = false;
        }

        // FindDeepChild is called with the panel and a child name, whereas Transform.Find uses a
        // direct relative path. The label shows the application's version string.
        Transform versionText = StaticFunctions.FindDeepChild(CenterPanelTransform, "VersionText");
        if (versionText)
        {
            _versionText = versionText.GetComponent<TextMeshProUGUI>();

            if (_versionText)
            {
                _versionText.text = Application.version;
            }
        }

        // Selecting the start button gives keyboard and gamepad navigation an initial focus.
        StartCoroutine(delayedSelection());

        if (hasGameManager)
        {
            GameManager.Instance.OnOnlineStateChanged += OnlineModeChanged;
        }

        Transform changeAppletButton = StaticFunctions.FindDeepChild(ActiveUIWindow?.CenterPanelTransform, "AppletButton");
        if (changeAppletButton)
        {
            _changeAppletButton = changeAppletButton.GetComponent<Button>();
            if (_changeAppletButton)
            {
                // The applet button is kept hidden in the main menu.
                _changeAppletButton.gameObject.SetActive(false);
            }
        }

        if (hasGameManager)
        {
            GameManager.Instance.IsSavingRemote = false;
        }

        // Opening the main menu also closes any open online menu window.
        if (OnlineMenuUIWindow.ActiveUIWindow)
        {
            OnlineMenuUIWindow.ActiveUIWindow.Close();
        }
    }

    IEnumerator delayedSelection()
    {
        // Selection waits until the end of the current frame, after Open has finished.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(_startGameButton.gameObject);
    }

    /// <summary>
    /// Receives the hovered button's GameObject, whose child named Text carries the label. The
    /// arrows keep their own x and take the button's y. For example, a button at y = 120 moves
    /// arrows at x = -300 and x = 300 to (-300, 120) and (300, 120).
    /// </summary>
    void PointerEntered(GameObject obj)
    {
        obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().fontSharedMaterial = HighlightMaterial;
        _leftArrow.SetActive(true);
        _rightArrow.SetActive(true);
        _rightArrow.transform.position = new Vector2(_rightArrow.transform.position.x, obj.transform.position.y);
        _leftArrow.transform.position = new Vector2(_leftArrow.transform.position.x, obj.transform.position.y);
    }

    void PointerExited(GameObject obj)
    {
        obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().fontSharedMaterial = NormalMaterial;
        _leftArrow.SetActive(false);
        _rightArrow.SetActive(false);
    }

    /// <summary>
    /// Destroys whichever instance ActiveUIWindow refers to, and unsubscribes this window's handler
    /// that Open added to OnOnlineStateChanged.
    /// </summary>
    public override void Close()
    {
        GameManager.Instance.OnOnlineStateChanged -= OnlineModeChanged;
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public void StartGame()
    {
        // The next window is opened before this one closes, so the menu is replaced rather than
        // briefly leaving no window.
        StorySelectionUIWindow.OpenWindow();
        Close();
    }

    public void StartEditor()
    {
        LevelEditorMenuWindow.OpenWindow();
        Close();
    }

    public IEnumerator OpenOnlineMapSelection()
    {
        // Yields on ConnectOnline(true) before any window changes.
        yield return GameManager.Instance.ConnectOnline(true);
        // The online menu opens whether or not the connection succeeded. Any loading screen is
        // then closed.
        OnlineMenuUIWindow.OpenWindow();
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }
        // After waiting one frame, the online state is checked. If it is Offline, an error window
        // with an empty callback is shown on top of the online menu.
        yield return null;
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            GameManager.CreateErrorWindow(() => { }, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE", false, true);
        }

        Close();
    }

    public void OpenOptions()
    {
        GeneralOptionsUIWindow.OpenWindow();
        Close();
    }

    public void OpenCredits()
    {
        CreditsUIWindow.OpenWindow();
        Close();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Opens an external invite link in the system browser. The menu stays open.
    /// </summary>
    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    private void OnlineModeChanged(bool online)
    {

    }
}
