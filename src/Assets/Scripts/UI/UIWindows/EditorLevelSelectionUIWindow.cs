/*
 * Runs a paged map browser: a fixed pool of twenty list buttons is filled with maps fetched
 * through DBManager when online, or read from locally downloaded maps when offline, and the user
 * can filter, sort, search, favorite, download and launch them. Open wires every control, restores
 * the saved sort and filter from PlayerPrefs and starts the first fetch. The public GetAllLevels
 * overloads take results, fill _mapButtons and call CreateNewButtons, which binds entry i to
 * pooled button i. Filter, sort, search and page changes all end in RecollectAllLevels, which
 * refetches with the current mode, search terms and page index. After each change to which buttons
 * are visible, ReLinkButtons rebuilds controller navigation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Open must run before any other member, because it looks up every control and spawns the button
/// pool that CreateNewButtons and ReLinkButtons index into.
/// </summary>
public class EditorLevelSelectionUIWindow : UIWindow
{
    /// <summary>
    /// Pool of AMOUNT_OF_BUTTONS_PER_PAGE clones of the hidden template, created once by
    /// SpawnButtons and reused for every page. CreateNewButtons indexes it from 0 to 19 with no
    /// bounds check, so it must be filled before any data is bound.
    /// </summary>
    private List<GameObject> _listOfButtonObjects = new List<GameObject>();
    /// <summary>
    /// Entries for the current view; entry i is bound to pooled button i. In the Downloaded and
    /// Favorite modes, and offline, it can hold more than twenty entries, and only the first twenty
    /// get a button.
    /// </summary>
    private List<MapInfo> _mapButtons = new List<MapInfo>();
    /// <summary>
    /// Subsets of _mapButtons matched by MapId against the saved favorite and downloaded lists.
    /// UpdateMapLists rebuilds them and OrderByValueChanged re-sorts them.
    /// </summary>
    private List<MapInfo> _favoriteMaps = new List<MapInfo>();
    private List<MapInfo> _downloadedMaps = new List<MapInfo>();
    /// <summary>
    /// Index into _mapButtons of the highlighted map, or -1 for none. StartGame and
    /// DisablePlayButton check it against _mapButtons.Count before indexing, because the list can
    /// be rebuilt or shrink while the index is held.
    /// </summary>
    private int _selectedMap = -1;
    /// <summary>
    /// Scroll content height is ButtonSize per shown button plus this margin, so twenty buttons
    /// give 80 * 20 + 20 = 1620 units.
    /// </summary>
    private float TopBottomMarginCombined = 20;
    private float ButtonSize = 80;
    /// <summary>
    /// Search terms sent with every fetch. The input change handlers also write them to
    /// PlayerPrefs.
    /// </summary>
    private string _currentplayerSearchName = "";
    private string _currentmapSearchName = "";
    /// <summary>
    /// Star sprites that AddAsFavorite and CreateNewButtons swap on each list button's
    /// FavoriteMapButton.
    /// </summary>
    public Sprite NotHighlightedStar;
    public Sprite HighlightedStar;
    /// <summary>
    /// HighlightedColor fills every state of the active filter tab and of the selected map.
    /// SelectedColor is the hover, pressed and selected tint of buttons that are not highlighted.
    /// </summary>
    public Color HighlightedColor;
    public Color SelectedColor;
    /// <summary>
    /// Resources path of the prefab that OpenWindow instantiates.
    /// </summary>
    public const string WindowLocation = "UI/UIWindows/EditorLevelSelectionUIWindow";

    /// <summary>
    /// Zero-based page number sent with each fetch. ResetPage sets it back to 0, and NextPage
    /// raises it with no upper bound; the flag at the end of the next result array decides whether
    /// the next button stays enabled.
    /// </summary>
    private int _currentPageIndex = 0;

    /// <summary>
    /// After its fill animation, StartDownload waits up to this many seconds for the map to appear
    /// in the downloaded list.
    /// </summary>
    private const float TIME_TO_CONSIDER_DOWNLOAD_FAILED = 10.0f;
    /// <summary>
    /// Size of the button pool and the page size passed to DBManager. SpawnButtons and
    /// CreateNewButtons both loop to this value, so the pool and the binding stay in step.
    /// </summary>
    private const int AMOUNT_OF_BUTTONS_PER_PAGE          = 20;

    GameObject _exampleButton;
    /// <summary>
    /// Time.time until which a second click on the same map counts as a double click. MapSelected
    /// sets it to the current time plus EXPIRE_TIME.
    /// </summary>
    float _timeUntilDoubleClickExpires;
    const float EXPIRE_TIME = 0.3f;

    /// <summary>
    /// The one open instance. OpenWindow closes any existing one before instantiating, and Close
    /// destroys whatever this field refers to.
    /// </summary>
    public static EditorLevelSelectionUIWindow ActiveUIWindow { get; private set; }

    public static EditorLevelSelectionUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        // The window is parented under the object found by the SpawnLocation name. GameObject.Find
        // returns null when no active object has that name, and then parent.transform throws.
        var parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<EditorLevelSelectionUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    /// <summary>
    /// Content transform of the scroll view. SpawnButtons parents the pooled buttons here, and
    /// CreateNewButtons resizes its height.
    /// </summary>
    Transform Parent;

    InputField _searchPlayer;
    InputField _searchMap;

    Button _allMapButton;
    Button _playedLevelsButton;
    Button _downloadedMapButton;
    Button _favoriteMapButton;
    Button _notPlayedButton;
    Button _clearedButton;

    Button _playButton;
    Button _playRandomButton;
    Button _backButton;

    Dropdown _dropdownOrder;

    Button _prevPageBtn;
    Button _nextPageBtn;

    private SortingMode _currentSortingMode = SortingMode.Likes;
    private VisualMode _currentvisualMode = VisualMode.All;

    /// <summary>
    /// These flags gate the controller page shortcuts in Update. GetAllLevels(string[]) sets them
    /// together with the interactable state of the page buttons.
    /// </summary>
    bool _canUseLeftPage = false;
    bool _canUseRightPage = false;

    public override void Open()
    {
        base.Open();
        // Must be found before SpawnButtons, which instantiates the pool under Parent.
        Parent = transform.Find("SelectionGroup/Scroll View/Viewport/Content");

        // The loading screen stays up until one of the GetAllLevels overloads closes it, and
        // Update ignores all input while it is open.
        LoadingScreenUIWindow.OpenWindow(I2.Loc.LocalizationManager.GetTermTranslation("InGame/LOADING_AVAILABLE_ONLINE_MAPS"), false);

        _playRandomButton = transform.Find("StartRandomLevel").GetComponent<Button>();
        
        // The random-level button gets listeners only when online. Offline, it is also made
        // non-interactable at the end of Open.
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Online)
        {
            _playRandomButton.onClick.AddListener(StartRandomLevel);
            _playRandomButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        }

        _backButton = transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(ReturnToMainMenu);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _playButton = transform.Find("PlayButton").GetComponent<Button>();
        _playButton.onClick.AddListener(StartGame);
        _playButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        // Stays disabled until a map is selected. In mouse mode, Update then keeps it in step with
        // _selectedMap.
        _playButton.interactable = false;

        _dropdownOrder = transform.Find("SelectionGroup/RightTopBar/OrderByDropdown").GetComponent<Dropdown>();
        // Options are added in the same order as the SortingMode values, so the dropdown index
        // equals the enum value that OrderByValueChanged handles and that PlayerPrefs stores.
        _dropdownOrder.ClearOptions();
        List<Dropdown.OptionData> items = new List<Dropdown.OptionData>();
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/BEST_LIKE_PERCENTAGE")));
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/MOST_PLAYED")));
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/MOST_CLEARED")));
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/CLEARED_PERCENTAGE")));
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/MOST_RECENT")));
        items.Add(new Dropdown.OptionData(I2.Loc.LocalizationManager.GetTermTranslation("InGame/OLDEST")));

        _dropdownOrder.AddOptions(items);

        _currentSortingMode = (SortingMode)PlayerPrefs.GetInt("SortingMode", (int)_currentSortingMode);
        // The saved value is applied before the listener is attached, so restoring it does not run
        // OrderByValueChanged and trigger an extra refetch.
        _dropdownOrder.value = (int)_currentSortingMode;
        _dropdownOrder.onValueChanged.AddListener(OrderByValueChanged);

        _allMapButton = transform.Find("SelectionGroup/RightTopBar/AllMapsButton").GetComponent<Button>();
        _allMapButton.onClick.AddListener(ShowAllMaps);
        _allMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _playedLevelsButton = transform.Find("SelectionGroup/RightTopBar/PlayedLevelsButton").GetComponent<Button>();
        _playedLevelsButton.onClick.AddListener(ShowPlayedMaps);
        _playedLevelsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _notPlayedButton = transform.Find("SelectionGroup/RightTopBar/NotPlayedButton").GetComponent<Button>();
        _notPlayedButton.onClick.AddListener(ShowNotPlayedMaps);
        _notPlayedButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _clearedButton = transform.Find("SelectionGroup/RightTopBar/ClearedButton").GetComponent<Button>();
        _clearedButton.onClick.AddListener(ShowClearedMaps);
        _clearedButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _downloadedMapButton = transform.Find("SelectionGroup/RightTopBar/DownloadedMapsButton").GetComponent<Button>();
        _downloadedMapButton.onClick.AddListener(ShowDownloadedMaps);
        _downloadedMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _favoriteMapButton = transform.Find("SelectionGroup/RightTopBar/FavoriteMapsButton").GetComponent<Button>();
        _favoriteMapButton.onClick.AddListener(ShowFavoriteMaps);
        _favoriteMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        // Restores the saved filter: the matching tab is highlighted and made the EventSystem
        // selection, so controller focus starts on it. A saved value outside the enum matches no
        // case and leaves every tab uncolored.
        _currentvisualMode = (VisualMode)PlayerPrefs.GetInt("CurrentVisualMode", (int)VisualMode.All);
        switch (_currentvisualMode)
        {
            case VisualMode.All:
                SetButtonHighlightColor(_allMapButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_allMapButton.gameObject);
                break;
            case VisualMode.Played:
                SetButtonHighlightColor(_playedLevelsButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_playedLevelsButton.gameObject);
                break;
            case VisualMode.NotPlayed:
                SetButtonHighlightColor(_notPlayedButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_notPlayedButton.gameObject);
                break;
            case VisualMode.Cleared:
                SetButtonHighlightColor(_clearedButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_clearedButton.gameObject);
                break;
            case VisualMode.Downloaded:
                SetButtonHighlightColor(_downloadedMapButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_downloadedMapButton.gameObject);
                break;
            case VisualMode.Favorite:
                SetButtonHighlightColor(_favoriteMapButton);
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_favoriteMapButton.gameObject);
                break;
        }

        // Each change to either search box resets to page 0 and refetches through
        // HandleSearchCode.
        _searchPlayer = transform.Find("SelectionGroup/TopBar/SearchPlayer/SearchPlayerInput").GetComponent<InputField>();
        _searchPlayer.onValueChanged.AddListener(SearchPlayerInputChanged);

        _searchMap = transform.Find("SelectionGroup/TopBar/SearchMap/SearchMapInput").GetComponent<InputField>();
        _searchMap.onValueChanged.AddListener(SearchMapInputChanged);
        


        _prevPageBtn = transform.Find("SelectionGroup/PreviousButton").GetComponent<Button>();
        _prevPageBtn.onClick.AddListener(PreviousPage);
        _prevPageBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        
        
        _nextPageBtn = transform.Find("SelectionGroup/NextButton").GetComponent<Button>();
        _nextPageBtn.onClick.AddListener(NextPage);
        _nextPageBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);


        // The pool must exist before any data arrives, because both GetAllLevels overloads end in
        // CreateNewButtons.
        SpawnButtons();

        // Favorites are collected by a coroutine on GameManager, so it keeps running if this
        // window is destroyed. Downloaded maps are collected by a direct call before
        // DownloadedMaps is read below.
        GameManager.Instance.StartCoroutine(OnlineMapDataSaveLoad.CollectFavoriteMaps());

        OnlineMapDataSaveLoad.CollectDownloadedMaps();
        // When the network state is Offline, the list is built from the downloaded maps with no
        // fetch. Otherwise the first page is requested with the restored filter and sort mode.
        if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
        {
            GetAllLevels(OnlineMapDataSaveLoad.DownloadedMaps);
        }
        else
        {
            StartCoroutine(DBManager.GetAllRemoteLevels((int)_currentvisualMode, _currentplayerSearchName, _currentmapSearchName, AMOUNT_OF_BUTTONS_PER_PAGE, _currentPageIndex, (int)_currentSortingMode));
        }

        // Offline, the filter tabs, search boxes, sort dropdown and random button are disabled, so
        // the view stays on the downloaded maps.
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            _playRandomButton.interactable = false;
            _allMapButton.interactable = false;
            _playedLevelsButton.interactable = false;
            _notPlayedButton.interactable = false;
            _favoriteMapButton.interactable = false;
            _clearedButton.interactable = false;
            _searchMap.interactable = false;
            _searchPlayer.interactable = false;
            _dropdownOrder.interactable = false;
        }
    }

    /// <summary>
    /// Passes the five bottom and page buttons to the base class DisableButtons. In mouse mode,
    /// Update calls this every frame.
    /// </summary>
    void DisableAll()
    {
        DisableButtons(_backButton);
        DisableButtons(_playButton);
        DisableButtons(_playRandomButton);
        DisableButtons(_nextPageBtn);
        DisableButtons(_prevPageBtn);
    }

    /// <summary>
    /// Update calls this when it switches to controller mode, for the same five buttons DisableAll
    /// handles.
    /// </summary>
    void EnableXboxButtons()
    {
        EnableXboxButton(_backButton);
        EnableXboxButton(_playButton);
        EnableXboxButton(_playRandomButton);
        EnableXboxButton(_nextPageBtn);
        EnableXboxButton(_prevPageBtn);
    }

    void EnablePSButtons()
    {
        EnablePSButton(_backButton);
        EnablePSButton(_playButton);
        EnablePSButton(_playRandomButton);
        EnablePSButton(_nextPageBtn);
        EnablePSButton(_prevPageBtn);
    }

    void EnableSwitchButtons()
    {
        EnableSwitchButton(_backButton);
        EnableSwitchButton(_playButton);
        EnableSwitchButton(_playRandomButton);
        EnableSwitchButton(_nextPageBtn);
        EnableSwitchButton(_prevPageBtn);
    }

    /// <summary>
    /// Polls input every frame, but does nothing while an error, confirmation or loading window is
    /// open. The interactable flag of _backButton doubles as the input-mode marker: mouse mode sets
    /// it true every frame, and the first controller frame that finds it true switches the buttons
    /// over once.
    /// </summary>
    void Update()
    {
        if (GameManager.ErrorWindow || GameManager.ConfirmationWindow || LoadingScreenUIWindow.ActiveUIWindow)
        {
            return;
        }

        if (PlayerInput.UsingController)
        {
            if (_backButton.interactable)
            {
                _backButton.interactable = false;
                _playButton.interactable = false;
                _playRandomButton.interactable = false;
                EnableXboxButtons();
            }

            // Page shortcuts obey _canUseRightPage and _canUseLeftPage rather than the button
            // states. PreviousPage also clears the left flag when already on page 0.
            if(GameManager.Instance.RewiredPlayer.GetButtonDown("NextPage") && _canUseRightPage)
            {
                NextPage();
            }

            if (GameManager.Instance.RewiredPlayer.GetButtonDown("PreviousPage") && _canUseLeftPage)
            {
                PreviousPage();
            }

            // This action starts the selected map. StartGame does nothing when _selectedMap is -1
            // or out of range.
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("ClickAndDrag"))
            {
                StartGame();
            }

            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
            {
                if (GameManager.ErrorWindow)
                {
                    Destroy(GameManager.ErrorWindow);
                }
                else if (GameManager.ConfirmationWindow)
                {
                    Destroy(GameManager.ConfirmationWindow);
                }
                else
                {
                    ReturnToMainMenu();
                }
            }

            // A random level requires the online state, the same condition Open uses before wiring
            // the random button.
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
            {
                if(GameManager.Instance.CurrentOnlineState == OnlineState.Online)
                    StartRandomLevel();
            }
        }
        else
        {
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("OpenMenu"))
            {
                if (GameManager.ErrorWindow)
                {
                    Destroy(GameManager.ErrorWindow);
                }
                else if (GameManager.ConfirmationWindow)
                {
                    Destroy(GameManager.ConfirmationWindow);
                }
                else
                {
                    ReturnToMainMenu();
                }
            }

            // Mouse mode recomputes the bottom buttons every frame: play is enabled exactly when a
            // map index is held, then all five buttons are passed to DisableAll.
            _backButton.interactable = true;
            _playButton.interactable = _selectedMap >= 0;
            if (GameManager.Instance.CurrentOnlineState == OnlineState.Online)
            {
                _playRandomButton.interactable = true;
            }

            DisableAll();
        }
    }

    /// <summary>
    /// Rebuilds both subsets by checking each entry of _mapButtons against the saved lists by
    /// MapId. Saved maps that are not in _mapButtons are never included.
    /// </summary>
    public void UpdateMapLists()
    {
        _favoriteMaps.Clear();
        _downloadedMaps.Clear();
        foreach (MapInfo mi in _mapButtons)
        {
            if (OnlineMapDataSaveLoad.FavoriteMaps.Any(mapInfo => mapInfo.MapId == mi.MapId)) { _favoriteMaps.Add(mi); }
            if (OnlineMapDataSaveLoad.DownloadedMaps.Any(mapInfo => mapInfo.MapId == mi.MapId)) { _downloadedMaps.Add(mi); }
        }
    }

    /// <summary>
    /// Every filter, search and list rebuild goes through here, so the view restarts at page 0
    /// before refetching.
    /// </summary>
    void ResetPage()
    {
        _currentPageIndex = 0;
        RecollectAllLevels();
    }

    /// <summary>
    /// Steps back one page and refetches, for example from page 2 to page 1. At page 0 it only
    /// disables the previous-page controls and keeps the index at 0.
    /// </summary>
    void PreviousPage()
    {
        if (_currentPageIndex > 0)
        {
            _currentPageIndex--;
            RecollectAllLevels();
        }
        else
        {
            _canUseLeftPage = false;
            _prevPageBtn.interactable = false;
            _currentPageIndex = 0;
        }

    }

    /// <summary>
    /// Moving forward always makes backward paging possible again. Whether the next button stays
    /// usable is decided when the new page's data arrives.
    /// </summary>
    void NextPage()
    {
        _prevPageBtn.interactable = true;
        _canUseLeftPage = true;
        _currentPageIndex++;
        RecollectAllLevels();
    }

    /// <summary>
    /// Open calls this once. A second call would append another twenty clones to the pool, and
    /// CreateNewButtons binds only the first twenty.
    /// </summary>
    private void SpawnButtons()
    {
        _exampleButton = transform.Find("SelectionGroup/Scroll View/Viewport/Content/ExampleButton").gameObject;
        _exampleButton.SetActive(false);

        for (int j = 0; j < AMOUNT_OF_BUTTONS_PER_PAGE; j++)
        {
            _listOfButtonObjects.Add(Instantiate(_exampleButton, this.Parent));
        }
    }

    /// <summary>
    /// ColorBlock is a struct, so each color helper copies it, edits the copy and assigns it back.
    /// Assigning to btn.colors.normalColor directly would not compile.
    /// </summary>
    void SetButtonNormalColor(Button btn)
    {
        ColorBlock colorblock = btn.colors;
        colorblock.normalColor          = Color.white;
        colorblock.highlightedColor     = SelectedColor;
        colorblock.pressedColor         = SelectedColor;
        colorblock.selectedColor        = SelectedColor;
        btn.colors                      = colorblock;
    }

    void SetButtonCompletedColor(Button btn)
    {
        ColorBlock colorblock = btn.colors;
        colorblock.normalColor          = Color.green;
        colorblock.highlightedColor     = SelectedColor;
        colorblock.pressedColor         = SelectedColor;
        colorblock.selectedColor        = SelectedColor;
        btn.colors                      = colorblock;
    }

    void SetButtonPlayedColor(Button btn)
    {
        ColorBlock colorblock = btn.colors;
        colorblock.normalColor          = Color.yellow;
        colorblock.highlightedColor     = SelectedColor;
        colorblock.pressedColor         = SelectedColor;
        colorblock.selectedColor        = SelectedColor;
        btn.colors                      = colorblock;
    }

    /// <summary>
    /// All four states get the same color, so the tab or map stays visibly marked while hovered,
    /// pressed or deselected.
    /// </summary>
    void SetButtonHighlightColor(Button btn)
    {
        ColorBlock colorblock = btn.colors;
        colorblock.normalColor = HighlightedColor;
        colorblock.highlightedColor = HighlightedColor;
        colorblock.pressedColor = HighlightedColor;
        colorblock.selectedColor = HighlightedColor;
        btn.colors = colorblock;
    }

    /// <summary>
    /// Each change is saved, the old selection is un-highlighted, and the view goes back to page 0
    /// with a new fetch.
    /// </summary>
    private void SearchPlayerInputChanged(string value)
    {
        _currentplayerSearchName = value;
        PlayerPrefs.SetString("SearchPlayerName", _currentplayerSearchName);
        HandleSearchCode();
    }

    private void SearchMapInputChanged(string value)
    {
        _currentmapSearchName = value;
        PlayerPrefs.SetString("SearchMapName", _currentmapSearchName);
        HandleSearchCode();
    }

    /// <summary>
    /// Un-highlights the selected map but keeps _selectedMap. In mouse mode, Update therefore makes
    /// the play button interactable again on the next frame while the index is still set.
    /// </summary>
    void DisablePlayButton()
    {
        if (_playButton)
        {
            _playButton.interactable = false;
        }

        if (_selectedMap != -1)
        {
            // The bounds check matters because the list may have been rebuilt smaller since the
            // index was set.
            if (_mapButtons.Count > _selectedMap)
            {
                SetButtonNormalColor(_mapButtons[_selectedMap]?.LinkedButton?.GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// The order is: un-highlight the old selection, return to page 0 and refetch, then rebuild
    /// navigation for the buttons visible now.
    /// </summary>
    void HandleSearchCode()
    {
        DisablePlayButton();
        ResetPage();
        ReLinkButtons();
    }
    /// <summary>
    /// UpdateMapLists runs first so the subsets match the current entries. Then the tab is marked,
    /// the search boxes are cleared, and page 0 is refetched in the new mode.
    /// </summary>
    public void ShowDownloadedMaps()
    {
        UpdateMapLists();
        _currentvisualMode = VisualMode.Downloaded;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        SetButtonNormalColor(_allMapButton);
        SetButtonNormalColor(_favoriteMapButton);
        SetButtonNormalColor(_playedLevelsButton);
        SetButtonNormalColor(_notPlayedButton);
        SetButtonNormalColor(_clearedButton);
        SetButtonHighlightColor(_downloadedMapButton);
        HandleUpdate();
        ReLinkButtons();
    }

    public void ShowPlayedMaps()
    {
        _currentvisualMode = VisualMode.Played;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        SetButtonNormalColor(_downloadedMapButton);
        SetButtonNormalColor(_favoriteMapButton);
        SetButtonNormalColor(_allMapButton);
        SetButtonNormalColor(_notPlayedButton);
        SetButtonNormalColor(_clearedButton);
        SetButtonHighlightColor(_playedLevelsButton);
        HandleUpdate();
        ReLinkButtons();
    }

    public void ShowNotPlayedMaps()
    {
        _currentvisualMode = VisualMode.NotPlayed;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        if (_downloadedMapButton)
        {
            SetButtonNormalColor(_downloadedMapButton);
        }
        if (_favoriteMapButton)
        {
            SetButtonNormalColor(_favoriteMapButton);
        }
        if (_allMapButton)
        {
            SetButtonNormalColor(_allMapButton);
        }
        if (_clearedButton)
        {
            SetButtonNormalColor(_clearedButton);
        }
        if (_playedLevelsButton)
        {
            SetButtonNormalColor(_playedLevelsButton);
        }
        if (_notPlayedButton)
        {
            SetButtonHighlightColor(_notPlayedButton);
        }
        HandleUpdate();
        ReLinkButtons();
    }

    public void ShowClearedMaps()
    {
        _currentvisualMode = VisualMode.Cleared;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        SetButtonNormalColor(_downloadedMapButton);
        SetButtonNormalColor(_favoriteMapButton);
        SetButtonNormalColor(_allMapButton);
        SetButtonNormalColor(_playedLevelsButton);
        SetButtonNormalColor(_notPlayedButton);
        SetButtonHighlightColor(_clearedButton);
        HandleUpdate();
        ReLinkButtons();
    }

    public void ShowAllMaps()
    {
        _currentvisualMode = VisualMode.All;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        SetButtonNormalColor(_downloadedMapButton);
        SetButtonNormalColor(_favoriteMapButton);
        SetButtonNormalColor(_notPlayedButton);
        SetButtonNormalColor(_clearedButton);
        SetButtonNormalColor(_playedLevelsButton);
        SetButtonHighlightColor(_allMapButton);
        HandleUpdate();
        ReLinkButtons();
    }

    public void ShowFavoriteMaps()
    {
        UpdateMapLists();
        _currentvisualMode = VisualMode.Favorite;
        PlayerPrefs.SetInt("CurrentVisualMode", (int)_currentvisualMode);
        SetButtonNormalColor(_downloadedMapButton);
        SetButtonNormalColor(_allMapButton);
        SetButtonNormalColor(_notPlayedButton);
        SetButtonNormalColor(_clearedButton);
        SetButtonNormalColor(_playedLevelsButton);
        SetButtonHighlightColor(_favoriteMapButton);
        HandleUpdate();
        ReLinkButtons();
    }

    /// <summary>
    /// If the boxes held text, clearing them also runs their onValueChanged listeners, which save
    /// empty terms and call HandleSearchCode. One tab change can thus start several fetches, but
    /// each RecollectAllLevels stops the earlier one first.
    /// </summary>
    void HandleUpdate()
    {
        DisablePlayButton();
        _searchPlayer.text = "";
        _searchMap.text = "";
        ResetPage();
    }

    /// <summary>
    /// The index follows the dropdown option order from Open. The two local subsets are sorted here
    /// with the matching comparer, and the remote list is requested again with the new mode. An
    /// index outside 0 to 5 changes nothing but still clears the search and refetches.
    /// </summary>
    void OrderByValueChanged(int i)
    {
        switch (i)
        {
            case 0:
                _currentSortingMode = SortingMode.Likes;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByLikes);
                _downloadedMaps.Sort(SortByLikes);
                break;
            case 1:
                _currentSortingMode = SortingMode.AmountPlayed;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByAmountPlayed);
                _downloadedMaps.Sort(SortByAmountPlayed);
                break;
            case 2:
                _currentSortingMode = SortingMode.AmountCleared;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByClearedAmount);
                _downloadedMaps.Sort(SortByClearedAmount);
                break;
            case 3:
                _currentSortingMode = SortingMode.ClearedPercentage;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByClearedPercentage);
                _downloadedMaps.Sort(SortByClearedPercentage);
                break;
            case 4:
                _currentSortingMode = SortingMode.Mostrecent;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByMostRecent);
                _downloadedMaps.Sort(SortByMostRecent);
                break;
            case 5:
                _currentSortingMode = SortingMode.Oldest;
                PlayerPrefs.SetInt("SortingMode", (int)_currentSortingMode);
                _favoriteMaps.Sort(SortByOldest);
                _downloadedMaps.Sort(SortByOldest);
                break;
        }

        _searchMap.text = "";
        _searchPlayer.text = "";
        RecollectAllLevels();
        ReLinkButtons();
    }

    /// <summary>
    /// StopAllCoroutines halts any fetch, parse or fill animation running on this window, so only
    /// the newest request can fill the list; coroutines started on GameManager.Instance are not
    /// affected. Offline, this only stops coroutines. CreateNewButtons later swaps the loading
    /// indicator and scroll view back.
    /// </summary>
    public void RecollectAllLevels()
    {
        StopAllCoroutines();
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Online)
        {
            transform.Find("SelectionGroup/Loading").gameObject.SetActive(true);
            transform.Find("SelectionGroup/Scroll View").gameObject.SetActive(false);
            StartCoroutine(DBManager.GetAllRemoteMapsNoLoadingWindow((int)_currentvisualMode, _currentplayerSearchName, _currentmapSearchName, AMOUNT_OF_BUTTONS_PER_PAGE, _currentPageIndex, (int)_currentSortingMode));
        }
    }

    /// <summary>
    /// Destroys the GameObject of the instance held in ActiveUIWindow, which also ends every
    /// coroutine started on it. Work that must outlive the window is therefore started on
    /// GameManager.Instance.
    /// </summary>
    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    /// <summary>
    /// A map already in CompletedMaps needs confirmation: accepting clears its remote progress and
    /// then loads it, and cancelling does nothing. Any other map loads at once.
    /// </summary>
    void StartGame()
    {
        if (_mapButtons.Count > _selectedMap && _selectedMap >= 0)
        {
            if (OnlineMapDataSaveLoad.CompletedMaps.Contains(_mapButtons[_selectedMap].MapId))
            {
                GameManager.CreateConfirmationWindow(() =>
                {
                    StartCoroutine(OpenMapDelayed());
                }, () =>
                {
                }, "COMPLETED_TEXT", "COMPLETED_TITLE", false, "CLEAR_AND_PLAY", "CANCEL");
            }
            else
            {
                CreateLevel(_mapButtons[_selectedMap]);
            }
        }
    }

    /// <summary>
    /// Runs on this window, so destroying the window before it finishes ends the load. After the
    /// clear completes it waits 15 more frames, then reads _selectedMap again, so the map loaded is
    /// the one selected at that moment.
    /// </summary>
    IEnumerator OpenMapDelayed()
    {
        yield return ObjectivesSaveLoad.ClearSpecificRemoteProgress(_mapButtons[_selectedMap].LevelName, _mapButtons[_selectedMap].MapId);

        for (int i = 0; i < 15; i++)
        {
            yield return null;
        }

        CreateLevel(_mapButtons[_selectedMap]);
    }

    /// <summary>
    /// Controller mode only records the index. In mouse mode, a second click on the same index
    /// within EXPIRE_TIME starts the map: clicks at 5.0 s and 5.2 s on map 3 start it, while clicks
    /// at 5.0 s and 5.4 s only reselect it.
    /// </summary>
    void MapSelected(int i)
    {
        if (PlayerInput.UsingController)
        {
            _selectedMap = i;
        }
        else
        {
            if (_timeUntilDoubleClickExpires > Time.time && i == _selectedMap)
            {
                StartGame();
            }

            // The previous map is reset to the normal colors before the new one gets the highlight
            // colors.
            if (_selectedMap != -1)
            {
                if (_mapButtons.Count > _selectedMap)
                {
                    SetButtonNormalColor(_mapButtons[_selectedMap].LinkedButton.GetComponent<Button>());
                }
            }

            _selectedMap = i;
            SetButtonHighlightColor(_mapButtons[_selectedMap].LinkedButton.GetComponent<Button>());
            _playButton.interactable = true;
            _timeUntilDoubleClickExpires = Time.time + EXPIRE_TIME;
        }
    }

    /// <summary>
    /// Toggles the map's membership in the saved favorites by MapId. The star sprite changes at
    /// once, and the add or remove coroutine runs on GameManager so it finishes even if the window
    /// closes.
    /// </summary>
    void AddAsFavorite(int i)
    {
        if (!OnlineMapDataSaveLoad.FavoriteMaps.Any(mapInfo => mapInfo.MapId == _mapButtons[i].MapId))
        {
            _mapButtons[i].LinkedButton.transform.Find("FavoriteMapButton").GetComponent<Button>().image.sprite = HighlightedStar;
            GameManager.Instance.StartCoroutine(OnlineMapDataSaveLoad.AddFavoriteMap(_mapButtons[i]));
        }
        else
        {
            _mapButtons[i].LinkedButton.transform.Find("FavoriteMapButton").GetComponent<Button>().image.sprite = NotHighlightedStar;
            GameManager.Instance.StartCoroutine(OnlineMapDataSaveLoad.RemoveAsFavorite(_mapButtons[i].MapId));
        }
        DisablePlayButton();
    }

    /// <summary>
    /// Acts as a toggle: a map already in DownloadedMaps is removed and its icons are reset,
    /// otherwise a download starts. The button is disabled on entry and re-enabled after the
    /// removal or when StartDownload ends.
    /// </summary>
    void DownloadMap(int i)
    {
        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton").GetComponent<Button>().interactable = false;
        foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mi in OnlineMapDataSaveLoad.DownloadedMaps)
        {
            if (mi.MapId == _mapButtons[i].MapId)
            {
                OnlineMapDataSaveLoad.RemoveDownloadedMap(_mapButtons[i]);
                _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/Download").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = 0;
                _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/Remove").gameObject.SetActive(false);
                _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton").GetComponent<Button>().interactable = true;
                // Offline, the list holds only downloaded maps, so the removed map's entry is also
                // dropped from _mapButtons.
                if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
                {
                    _mapButtons.RemoveAt(i);
                }
                return;
            }
        }
        // Checks the size of the saved list. With 11 or more stored maps an error window opens
        // instead; with 10 the download goes ahead, so at most 11 maps can be stored this way.
        if (OnlineMapDataSaveLoad.DownloadedMaps.Count > 10)
        {
            GameManager.CreateErrorWindow(() =>
            {
                
            }, "DOWNLOAD_ERROR_TEXT", "DOWNLOAD_ERROR_TITLE", false, true);
        }
        else
        {
            StartCoroutine(StartDownload(i));
            DisablePlayButton();
        }
    }

    /// <summary>
    /// The fill bar does not follow the download: it grows by 0.5 per second and so takes about two
    /// seconds. After that, the coroutine checks each frame, for up to
    /// TIME_TO_CONSIDER_DOWNLOAD_FAILED seconds, whether the MapId has appeared in DownloadedMaps.
    /// </summary>
    IEnumerator StartDownload(int i)
    {
        OnlineMapDataSaveLoad.DownloadRemoteLevel(_mapButtons[i]);
        float amount = 0;
        while (amount < 1)
        {
            amount += 0.5f * Time.deltaTime;
            _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = amount;
            yield return null;
        }

        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = amount;

        bool found = false;
        var downloadDeadline = Time.time + TIME_TO_CONSIDER_DOWNLOAD_FAILED;
        while (!found && downloadDeadline > Time.time)
        {
            yield return null;
            foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mi in OnlineMapDataSaveLoad.DownloadedMaps)
            {
                if (mi.MapId == _mapButtons[i].MapId)
                {
                    found = true;
                    break;
                }
            }
        }
        // If the map was found, the download arrow becomes transparent and Remove is shown. If
        // not, the arrow returns and Remove stays hidden. Either way the fill resets and the
        // button is usable again.
        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/Download").GetComponent<Image>().color = found ? new Color(0, 0, 0, 0) : new Color(1, 1, 1, 1);
        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = 0;
        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton/Remove").gameObject.SetActive(found);
        _mapButtons[i].LinkedButton.transform.Find("DownloadMapButton").GetComponent<Button>().interactable = true;
        UpdateMapLists();
    }

    /// <summary>
    /// The load runs on GameManager because Close destroys this window right afterwards, which
    /// would end a coroutine started here.
    /// </summary>
    void StartRandomLevel()
    {
        GameManager.IsInMainMenu = false;
        GameManager.IsInMenu = false;
        GameManager.Instance.StartCoroutine(DBManager.LoadRandomRemoteLevel());
        Close();
    }

    void ReturnToMainMenu()
    {
        OnlineMenuUIWindow.OpenWindow();
        Close();
    }

    void ReturnToRealMainMenu()
    {
        MainMenuUIWindow.OpenWindow();
        Close();
    }

    /// <summary>
    /// Chooses the source: offline, always the downloaded copy; online, a downloaded copy with the
    /// same MapId is preferred, otherwise the remote level. CurrentMapInfo is set before either
    /// load starts, and the loads run on GameManager because the window closes at the end.
    /// </summary>
    void CreateLevel(MapInfo info)
    {
        GameManager.IsInMainMenu = false;
        GameManager.IsInMenu = false;
        DBManager.CurrentMapInfo = info;
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            GameManager.Instance.StartCoroutine(DBManager.LoadDownloadedLevel(info));
        }
        else
        {
            bool found = false;
            foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mi in OnlineMapDataSaveLoad.DownloadedMaps)
            {
                if (mi.MapId == info.MapId)
                {
                    found = true;
                    GameManager.Instance.StartCoroutine(DBManager.LoadDownloadedLevel(info));
                    break;
                }
            }
            if (!found)
            {
                GameManager.Instance.StartCoroutine(DBManager.LoadRemoteLevel(info.MapId, info.LevelName));
            }
        }

        CameraMovement.Instance.EngageGameCamera();
        Close();
    }

    /// <summary>
    /// Copies each downloaded record into a new MapInfo, sorts by like ratio, binds the buttons and
    /// closes the loading screen. Played and Completed are not set here, so they keep the MapInfo
    /// defaults.
    /// </summary>
    public void GetAllLevels(List<OnlineMapDataSaveLoad.DownloadedMapInfo> info)
    {
        _mapButtons.Clear();
        foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mi in info)
        {
            _mapButtons.Add(new MapInfo()
            {
                LevelName       = mi.LevelName,
                MapId           = mi.MapId,
                AmountCleared   = mi.AmountCleared,
                AmountPlayed    = mi.AmountPlayed,
                CreationTime    = mi.CreationTime,
                Dislikes        = mi.Dislikes,
                Likes           = mi.Likes,
                Username        = mi.Username,
            });
        }

        _mapButtons.Sort(SortByLikes);

        CreateNewButtons();
        // ResetPage returns to page 0, but RecollectAllLevels refetches only when
        // CurrentOnlineState is Online.
        ResetPage();
        UpdateMapLists();

        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        ReLinkButtons();
    }

    /// <summary>
    /// Parses a flat array: index 0 is skipped, each map takes 11 consecutive fields starting at
    /// index 1, and the final element is a page flag. For example, 24 elements hold maps at 1-11
    /// and 12-22, and element 23 is the flag. A null array closes the loading screen and rebinds
    /// the current list unchanged.
    /// </summary>
    public IEnumerator GetAllLevels(string[] leveldata)
    {
        if (leveldata == null) { if (LoadingScreenUIWindow.ActiveUIWindow) { LoadingScreenUIWindow.ActiveUIWindow.Close(); } CreateNewButtons(); yield break; }
        Debug.Log("Parsing an array of " + leveldata.Length + " strings");
        _mapButtons.Clear();
        _selectedMap = -1;
        List<MapInfo> onlineMaps = new List<MapInfo>();
        if (leveldata.Length > 0)
        {
            // The loop stops before the last element, so the flag is never read as a record. A
            // trailing partial record is logged and dropped.
            for (int i = 1; i < leveldata.Length - 1; i += 11)
            {
                if (i + 10 >= leveldata.Length)
                {
                    Debug.LogError("Leveldata for level: " + leveldata[i] + " is not complete.");
                    break;
                }
                string levelname                    = leveldata[i];
                int parsedLevelId                   = 0;
                // A field that does not parse becomes 0, because TryParse writes 0 on failure.
                // Field i + 2 is never read.
                int.TryParse(leveldata[i + 1], out parsedLevelId);
                string username                     = leveldata[i + 3];
                var level_likes                     = 0;
                int.TryParse(leveldata[i + 4], out level_likes);
                var level_dislikes                  = 0;
                int.TryParse(leveldata[i + 5], out level_dislikes);
                var level_amount_played             = 0;
                int.TryParse(leveldata[i + 6], out level_amount_played);
                var level_amount_cleared            = 0;
                int.TryParse(leveldata[i + 7], out level_amount_cleared);
                var creationtime                    = 0;
                int.TryParse(leveldata[i + 8], out creationtime);
                // Played and Completed are true only when their field is exactly "0".
                bool played                         = leveldata[i + 9] == "0";
                bool cleared                        = leveldata[i + 10] == "0";

                onlineMaps.Add(new MapInfo()
                {
                    LevelName                   = levelname,
                    LinkedButton                = null,
                    MapId                       = parsedLevelId,
                    Username                    = username,
                    Likes                       = level_likes,
                    Dislikes                    = level_dislikes,
                    AmountCleared               = level_amount_cleared,
                    AmountPlayed                = level_amount_played,
                    CreationTime                = creationtime,
                    Played                      = played,
                    Completed                   = cleared
                });
                // Yields one frame per record, spreading the parsing of a page over several
                // frames. RecollectAllLevels can stop it midway.
                yield return null;
            }
        }

        // The list shown depends on the mode. Downloaded and Favorite show the saved local
        // records, refreshed with any matching fetched data; every other mode shows the fetched
        // maps and refreshes saved copies of them. The flags record whether any Update call
        // reported a change, so each saved list is written at most once.
        bool reSaveFavorites = false;
        bool reSaveDownloaded = false;
        switch (_currentvisualMode)
        {
            case VisualMode.Downloaded:
                foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mapInfo in OnlineMapDataSaveLoad.DownloadedMaps)
                {
                    MapInfo onlineMap = onlineMaps.Find(mi => mi.MapId == mapInfo.MapId);
                    if (onlineMap != null)
                    {
                        reSaveDownloaded |= mapInfo.Update(onlineMap);
                    }
                    // The copy is added whether or not the map appeared in the fetched page.
                    _mapButtons.Add(new MapInfo(mapInfo));
                }
                break;

            case VisualMode.Favorite:
                foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mapInfo in OnlineMapDataSaveLoad.FavoriteMaps)
                {
                    MapInfo onlineMap = onlineMaps.Find(mi => mi.MapId == mapInfo.MapId);
                    if (onlineMap != null)
                    {
                        reSaveFavorites |= mapInfo.Update(onlineMap);
                    }
                    _mapButtons.Add(new MapInfo(mapInfo));
                }
                break;
            default:
                foreach (MapInfo mapInfo in onlineMaps)
                {
                    OnlineMapDataSaveLoad.DownloadedMapInfo favmap = OnlineMapDataSaveLoad.FavoriteMaps.FirstOrDefault(mi => mi.MapId == mapInfo.MapId);
                    if (favmap != null)
                    {
                        reSaveFavorites |= favmap.Update(mapInfo);
                    }
                    OnlineMapDataSaveLoad.DownloadedMapInfo downloaded = OnlineMapDataSaveLoad.DownloadedMaps.FirstOrDefault(mi => mi.MapId == mapInfo.MapId);
                    if (downloaded != null)
                    {
                        reSaveDownloaded |= downloaded.Update(mapInfo);
                    }
                    _mapButtons.Add(mapInfo);
                }
                break;
        }
        if (reSaveFavorites)
        {
            // Favorites are saved through a coroutine that is waited on before the buttons are
            // built. Downloaded maps are saved by a direct call.
            yield return OnlineMapDataSaveLoad.SaveFavoriteMapIds();
        }
        if (reSaveDownloaded)
        {
            OnlineMapDataSaveLoad.SaveDownloadedMap();
        }
        

        if (leveldata.Length > 0)
        {
            // A final element of "0" means another page exists, and the next button also needs at
            // least one entry. For example, page 2 with 20 maps and flag "0" enables both page
            // buttons; any other flag enables only the previous one.
            _canUseRightPage = leveldata[leveldata.Length - 1] == "0" && _mapButtons.Count > 0;
            _canUseLeftPage = _currentPageIndex > 0;
            _nextPageBtn.interactable = leveldata[leveldata.Length - 1] == "0" && _mapButtons.Count > 0;
            _prevPageBtn.interactable = _currentPageIndex > 0;
        }
        else
        {
            _canUseRightPage = false;
            _canUseLeftPage = false;
            _nextPageBtn.interactable = false;
            _prevPageBtn.interactable = false;
        }

        CreateNewButtons();
        UpdateMapLists();
        ReLinkButtons();

        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }
    }

    /// <summary>
    /// Binds _mapButtons[i] to pooled button i for each i below twenty, hides unused buttons and
    /// sets LinkedButton on each bound entry. It also hides the loading indicator and shows the
    /// scroll view again, undoing RecollectAllLevels.
    /// </summary>
    public void CreateNewButtons()
    {
        transform.Find("SelectionGroup/Scroll View/NoneWereFoundText").gameObject.SetActive(_mapButtons.Count == 0);
        transform.Find("SelectionGroup/Loading").gameObject.SetActive(false);
        transform.Find("SelectionGroup/Scroll View").gameObject.SetActive(true);
        int shownButtonCount = 0;
        for (int index = 0; index < AMOUNT_OF_BUTTONS_PER_PAGE; index++)
        {
            GameObject btnObject = _listOfButtonObjects[index];
            if (_mapButtons == null || _mapButtons.Count <= index)
            {
                btnObject.SetActive(false);
                continue;
            }

            shownButtonCount++;
            _mapButtons[index].LinkedButton = btnObject;
            if (btnObject)
            {
                btnObject.SetActive(true);
                // The like ratio is Likes over Likes plus Dislikes, with a divisor of at least 1
                // so a map with no votes gets 0. The clear percentage is AmountCleared over
                // AmountPlayed, truncated: 3 of 8 gives 37.
                var Like_Normalization = Mathf.Clamp(_mapButtons[index].Likes / Mathf.Max(1f, _mapButtons[index].Likes + _mapButtons[index].Dislikes), 0, float.MaxValue);
                int Cleared_Percent = _mapButtons[index].AmountPlayed == 0 ? 0 : (int)(((float)_mapButtons[index].AmountCleared / (float)_mapButtons[index].AmountPlayed) * 100);

                btnObject.transform.Find("NameOfTheMap").GetComponent<TMPro.TextMeshProUGUI>().text = _mapButtons[index].LevelName;
                btnObject.transform.Find("NameOfThePlayer").GetComponent<TMPro.TextMeshProUGUI>().text = _mapButtons[index].Username;

                Image[] imgs = btnObject.transform.Find("Likes").GetComponentsInChildren<Image>();
                // Each image covers a 0.2 slice of the ratio: above 0.2 it is full, above 0.1
                // half, otherwise empty, and 0.2 is subtracted per image. With 0.75 and five
                // images, the result is full, full, full, half at 0.15, and empty at -0.05.
                for (int j = 0; j < imgs.Length; j++)
                {
                    if (Like_Normalization > 0.2f)
                    {
                        imgs[j].fillAmount = 1;
                    }
                    else if (Like_Normalization > 0.1f)
                    {
                        imgs[j].fillAmount = 0.5f;
                    }
                    else
                    {
                        imgs[j].fillAmount = 0;
                    }

                    Like_Normalization -= 0.2f;
                }

                if (_mapButtons[index].AmountPlayed == 0)
                {
                    btnObject.transform.Find("ClearPercent").GetComponent<TMPro.TextMeshProUGUI>().text = "-";
                }
                else
                {
                    btnObject.transform.Find("ClearPercent").GetComponent<TMPro.TextMeshProUGUI>().text = Cleared_Percent.ToString() + "%";
                }
                // idx is a copy made per iteration. Without it, the lambdas would capture the
                // shared loop variable and all see its final value.
                int idx = index;
                // The same pooled objects are reused for every page, so old listeners are removed
                // before new ones are added.
                btnObject.transform.GetComponent<Button>().onClick.RemoveAllListeners();
                btnObject.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    MapSelected(idx);
                    GameManager.Instance.PlayButtonClickSound();
                });

                btnObject.transform.Find("FavoriteMapButton").GetComponent<Button>().onClick.RemoveAllListeners();
                btnObject.transform.Find("FavoriteMapButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    AddAsFavorite(idx);
                    GameManager.Instance.PlayButtonClickSound();
                });

                // Offline, the download toggle is disabled and keeps whatever listener it already
                // had.
                if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
                {
                    btnObject.transform.Find("DownloadMapButton").GetComponent<Button>().interactable = false;
                }
                else
                {
                    btnObject.transform.Find("DownloadMapButton").GetComponent<Button>().interactable = true;
                    btnObject.transform.Find("DownloadMapButton").GetComponent<Button>().onClick.RemoveAllListeners();
                    btnObject.transform.Find("DownloadMapButton").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        DownloadMap(idx);
                        GameManager.Instance.PlayButtonClickSound();
                    });
                }

                // The icon state follows DownloadedMaps by MapId: downloaded maps show Remove with
                // the arrow hidden, and all others show the arrow.
                bool found = false;
                foreach (OnlineMapDataSaveLoad.DownloadedMapInfo mapInfo in OnlineMapDataSaveLoad.DownloadedMaps)
                {
                    if (mapInfo.MapId == _mapButtons[index].MapId)
                    {
                        btnObject.transform.Find("DownloadMapButton/Download").GetComponent<Image>().color = new Color(0, 0, 0, 0);
                        btnObject.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = 0;
                        btnObject.transform.Find("DownloadMapButton/Remove").gameObject.SetActive(true);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    btnObject.transform.Find("DownloadMapButton/Download").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    btnObject.transform.Find("DownloadMapButton/FillAmount").GetComponent<Image>().fillAmount = 0;
                    btnObject.transform.Find("DownloadMapButton/Remove").gameObject.SetActive(false);
                }

                if (OnlineMapDataSaveLoad.FavoriteMaps.Any(mapInfo => mapInfo.MapId == _mapButtons[index].MapId))
                {
                    _mapButtons[index].LinkedButton.transform.Find("FavoriteMapButton").GetComponent<Button>().image.sprite = HighlightedStar;
                }
                else
                {
                    _mapButtons[index].LinkedButton.transform.Find("FavoriteMapButton").GetComponent<Button>().image.sprite = NotHighlightedStar;
                }

                if (_mapButtons[index].Completed)
                {
                    _mapButtons[index].LinkedButton.transform.Find("Cleared").gameObject.SetActive(true);
                }
                else
                {
                    _mapButtons[index].LinkedButton.transform.Find("Cleared").gameObject.SetActive(false);
                }

                if (_mapButtons[index].Played)
                {
                    _mapButtons[index].LinkedButton.transform.Find("Played").gameObject.SetActive(true);
                }
                else
                {
                    _mapButtons[index].LinkedButton.transform.Find("Played").gameObject.SetActive(false);
                }
            }
        }

        // Content height grows with the shown count; for example, 7 buttons give 80 * 7 + 20 =
        // 580.
        Parent.GetComponent<RectTransform>().sizeDelta = new Vector2(Parent.GetComponent<RectTransform>().sizeDelta.x, ButtonSize * shownButtonCount + TopBottomMarginCombined);

        ReLinkButtons();
    }

    /// <summary>
    /// Comparers for List.Sort. Because p2 is compared to p1, each sorts descending except
    /// SortByOldest. Here the ratio is Likes / max(1, Likes + Dislikes), so 5 likes and 0 dislikes
    /// (1.0) sort before 30 likes and 10 dislikes (0.75).
    /// </summary>
    static int SortByLikes(MapInfo p1, MapInfo p2)
    {
        return (p2.Likes / Mathf.Max(1f, p2.Likes + p2.Dislikes)).CompareTo(p1.Likes / Mathf.Max(1f, p1.Likes + p1.Dislikes));
    }

    static int SortByAmountPlayed(MapInfo p1, MapInfo p2)
    {
        return p2.AmountPlayed.CompareTo(p1.AmountPlayed);
    }

    static int SortByClearedAmount(MapInfo p1, MapInfo p2)
    {
        return p2.AmountCleared.CompareTo(p1.AmountCleared);
    }

    /// <summary>
    /// Ranks by AmountCleared / max(1, AmountCleared + AmountPlayed), descending; 3 cleared and 8
    /// played give 3 / 11, about 0.27.
    /// </summary>
    static int SortByClearedPercentage(MapInfo p1, MapInfo p2)
    {
        return (p2.AmountCleared / Mathf.Max(1f, p2.AmountCleared + p2.AmountPlayed)).CompareTo(p1.AmountCleared / Mathf.Max(1f, p1.AmountCleared + p1.AmountPlayed));
    }

    /// <summary>
    /// CreationTime is compared as stored: SortByMostRecent puts the largest first, and
    /// SortByOldest the smallest.
    /// </summary>
    static int SortByMostRecent(MapInfo p1, MapInfo p2)
    {
        return p2.CreationTime.CompareTo(p1.CreationTime);
    }

    static int SortByOldest(MapInfo p1, MapInfo p2)
    {
        return p1.CreationTime.CompareTo(p2.CreationTime);
    }

    /// <summary>
    /// Rebuilds controller navigation. Every pooled button goes back to automatic navigation, then
    /// the first and last active buttons get explicit links to the tabs, page buttons and bottom
    /// buttons. Navigation is a struct, so each edit is a copy, change and assign back.
    /// </summary>
    void ReLinkButtons()
    {
        for (var i = _listOfButtonObjects.Count - 1; i >= 0; i--)
        {
            Navigation nav = _listOfButtonObjects[i].GetComponentInChildren<Selectable>().navigation;
            nav.mode = Navigation.Mode.Automatic;
            _listOfButtonObjects[i].GetComponentInChildren<Selectable>().navigation = nav;
        }

        if (_listOfButtonObjects != null && _listOfButtonObjects.Count > 1)
        {
            var first = _listOfButtonObjects[0].GetComponentInChildren<Selectable>();
            var last = _listOfButtonObjects[_listOfButtonObjects.Count - 1].GetComponentInChildren<Selectable>();
            
            // first and last start at the two ends of the pool and move to the first and last
            // active buttons. If none is active, they stay at the ends and idx stays 0.
            foreach (GameObject g in _listOfButtonObjects)
            {
                if (g.activeSelf)
                {
                    first = g.GetComponentInChildren<Selectable>();
                    break;
                }
            }

            int idx = 0;
            for (var i = _listOfButtonObjects.Count - 1; i >= 0; i--)
            {
                if (_listOfButtonObjects[i].activeSelf)
                {
                    idx = i;
                    last = _listOfButtonObjects[i].GetComponentInChildren<Selectable>();
                    break;
                }
            }

            // When only the button at index 0 is active, it is both first and last. Its down link
            // from the first block is kept, and the last block sets its up link to _allMapButton
            // because idx is 0.
            if (first && last)
            {
                Navigation firstnav = first.GetComponent<Button>().navigation;
                firstnav.mode = Navigation.Mode.Explicit;
                firstnav.selectOnUp = _notPlayedButton;
                firstnav.selectOnRight = first.transform.Find("FavoriteMapButton").GetComponent<Button>();
                // The pool always holds twenty objects, so the down link goes to pool slot 1
                // whether or not that slot is active.
                if (_listOfButtonObjects.Count > 2)
                {
                    firstnav.selectOnDown = _listOfButtonObjects[1].GetComponent<Button>();
                }
                else
                {
                    firstnav.selectOnDown = _allMapButton;
                }
                first.navigation = firstnav;

                Navigation lastnav = last.GetComponent<Button>().navigation;
                lastnav.mode = Navigation.Mode.Explicit;
                if (_listOfButtonObjects.Count > 1 && idx > 0)
                {
                    lastnav.selectOnUp = _listOfButtonObjects[idx - 1].GetComponent<Button>();
                }
                else
                {
                    lastnav.selectOnUp = _allMapButton;
                }
                lastnav.selectOnRight = last.transform.Find("FavoriteMapButton").GetComponent<Button>();
                last.navigation = lastnav;

                Navigation navPrevBtn;
                Navigation navNextBtn;
                if (_prevPageBtn.interactable)
                {
                    navPrevBtn = _prevPageBtn.navigation;
                    navPrevBtn.selectOnUp = last;
                    if (_nextPageBtn.interactable)
                    {
                        navPrevBtn.selectOnRight = _nextPageBtn;
                    }
                    else
                    {
                        navPrevBtn.selectOnRight = null;
                    }
                    _prevPageBtn.navigation = navPrevBtn;
                }
                if(_nextPageBtn.interactable)
                {
                    navNextBtn = _nextPageBtn.navigation;
                    navNextBtn.selectOnUp = last;
                    if (_prevPageBtn.interactable)
                    {
                        navNextBtn.selectOnLeft = _prevPageBtn;
                    }
                    else
                    {
                        navNextBtn.selectOnLeft = null;
                    }
                    _nextPageBtn.navigation = navNextBtn;
                }

                // From here on, last is the focus target directly above the bottom row: the
                // next-page button if usable, otherwise the previous-page button, otherwise the
                // last map button. Play, random and back link up to it.
                if (_prevPageBtn.interactable)
                {
                    last = _prevPageBtn;
                }
                if(_nextPageBtn.interactable)
                {
                    last = _nextPageBtn;
                }

                if (_searchPlayer)
                {
                    navNextBtn = _searchPlayer.navigation;
                    navNextBtn.selectOnDown = _playedLevelsButton;
                    navNextBtn.selectOnRight = _searchMap;
                    _searchPlayer.navigation = navNextBtn;
                }

                // Moving down from the map search box or the sort dropdown goes to the first
                // visible map.
                if (_searchMap)
                {
                    navNextBtn = _searchMap.navigation;
                    navNextBtn.selectOnDown = first;
                    navNextBtn.selectOnRight = _allMapButton;
                    _searchMap.navigation = navNextBtn;
                }

                if (_playButton)
                {
                    navNextBtn = _playButton.navigation;
                    navNextBtn.selectOnUp = last;
                    _playButton.navigation = navNextBtn;
                }

                if (_playRandomButton)
                {
                    navNextBtn = _playRandomButton.navigation;
                    navNextBtn.selectOnUp = last;
                    _playRandomButton.navigation = navNextBtn;
                }

                if (_backButton)
                {
                    navNextBtn = _backButton.navigation;
                    navNextBtn.selectOnUp = last;
                    _backButton.navigation = navNextBtn;
                }

                if (_dropdownOrder)
                {
                    navNextBtn = _dropdownOrder.navigation;
                    navNextBtn.selectOnDown = first;
                    _dropdownOrder.navigation = navNextBtn;
                }
            }
        }
    }

    /// <summary>
    /// Values match the dropdown option order. They are saved under the SortingMode key and sent to
    /// DBManager as ints, so renumbering them changes what saved preferences and requests mean.
    /// </summary>
    private enum SortingMode
    {
        Likes = 0,
        AmountPlayed = 1,
        AmountCleared = 2,
        ClearedPercentage = 3,
        Mostrecent = 4,
        Oldest = 5,
    }

    /// <summary>
    /// Sent as an int to DBManager and saved under CurrentVisualMode. Open's switch uses the saved
    /// value to restore the highlighted tab.
    /// </summary>
    private enum VisualMode
    {
        All = 0,
        Downloaded = 1,
        Favorite = 2,
        Played = 3,
        NotPlayed = 4,
        Cleared = 5,
    }
}
