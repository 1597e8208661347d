/*
 * Builds and runs a horizontally scrolling map picker for one LevelData set. OpenWindow swaps in a
 * single static instance, and Open restores the last played map. LinkDataToButtons pairs each map
 * button under ViewportContent with the next level entry, locking or unlocking it by the player's
 * total completed objectives. Clicks and controller shortcuts change MapToPlayIndex. Update then
 * keeps the pointer and scroll position on that map and switches button prompts between mouse and
 * controller. Play, reset and clear actions save the selection to OptionsSaveLoad, then either
 * load the level or rebuild the window.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapSelectionUIWindow : UIWindow
{
    public static Color FullColor = new Color(1, 1, 1, 1);
    public const string WindowLocation = "UI/UIWindows/Map";
    public const string SpawnLocation = "Canvas/FullScreen";

    public Material NormalMaterial;
    public Material HighlightMaterial;

    [SerializeField] private LevelData LinkedLevelData;

    public GameObject Pointy;

    public Button BackButton;
    public Button PlayButton;
    public Button ResetMapButton;
    public Button ClearProgressButton;

    public Transform ViewportContent;
    public Transform ScrollView;
    private static GameObject _parent;

    /// <summary>
    /// One entry per map button that has a MapInfoCollection, in child order; every index stored in
    /// MapToPlayIndex refers to this list.
    /// </summary>
    private readonly List<MapSelection> _mapSelectionList = new List<MapSelection>();
    /// <summary>
    /// Starts at -1 with a past wait time so the very first click can never count as the second
    /// click of a double-click.
    /// </summary>
    private int _lastIndexPressed = -1;
    private float _doubleClickWaitTime = -1f;
    private float _delayTime = 0.3f;
    private int MapToPlayIndex;
    private GameObject LinkedToObject;
    private float _startScrollX;
    private float _endScrollX;
    private float _scrollTime;
    private float _scrollSpeed = 5f;
    private int _currentScrollViewScrollSpeed;
    private int _startscrollSpeedMouseInput;
    private bool _canClick = true;


    /// <summary>
    /// Ties a level file and its camera start point to the on-screen button that selects it.
    /// </summary>
    public class MapSelection
    {
        public string FileName;
        public Button LinkedButton;
        public Vector2 CameraStartPosition;
    }

    public static MapSelectionUIWindow ActiveUIWindow { get; private set; }
    public bool ComesFromPauseWindow { get; set; }

    /// <summary>
    /// Any window already open is closed first, so only one instance is ever held in
    /// ActiveUIWindow; the prefab comes from the passed LevelData and is parented under the
    /// full-screen canvas found by path.
    /// </summary>
    public static MapSelectionUIWindow OpenWindow(LevelData levelData, bool ComesFromPause = false)
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        _parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(levelData.MapSelectionUI, _parent.transform);
        ActiveUIWindow.ComesFromPauseWindow = ComesFromPause;
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        // Restores the map index saved for this LevelData so the window reopens on the last map
        // the player picked.
        MapToPlayIndex = OptionsSaveLoad.Options.GetLastPlayedLevel(LinkedLevelData.name);
        LinkDataToButtons(true);
        // An out-of-range saved index, for example when the list came out empty, is reset to 0,
        // and the method returns before any positioning or selection.
        if (MapToPlayIndex >= _mapSelectionList.Count)
        {
            MapToPlayIndex = 0;
            Debug.LogError("MapIndex larger than amount of maps: " + MapToPlayIndex);
            return;
        }
        // Shifts the content left by the button's own x so the chosen map is brought into view
        // immediately rather than scrolled to.
        ViewportContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(-_mapSelectionList[MapToPlayIndex].LinkedButton.GetComponent<RectTransform>().anchoredPosition.x, ViewportContent.GetComponent<RectTransform>().anchoredPosition.y, 0);
        OnButtonClicked(MapToPlayIndex);
        EventSystem.current.SetSelectedGameObject(_mapSelectionList[MapToPlayIndex].LinkedButton.gameObject);

        // start=true forces the mouse or controller button state to be applied once even if it
        // already looks correct.
        CheckInputForDisplay(true);
    }

    private void LinkDataToButtons(bool start = false)
    {
        // The inspector's scroll sensitivity is captured here so SetScrollSpeed can restore it
        // when switching back from controller to mouse.
        _startscrollSpeedMouseInput = (int)ScrollView.GetComponent<ScrollRect>().scrollSensitivity;
        _currentScrollViewScrollSpeed = _startscrollSpeedMouseInput;
        if (!LinkedLevelData)
        {
            Debug.LogWarning("You did not link a levelData object to this mapSelection window", this);
            return;
        }

        // Total completed objectives across this LevelData; this is what each level's
        // RequiredFinds is compared against.
        var progress = GameManager.Instance.GetAmountOfCompletedObjectives(LinkedLevelData);

        // Listeners are removed before adding so repeated calls, such as the rebuild after
        // ResetMap, do not stack duplicate handlers.
        BackButton.onClick.RemoveAllListeners();
        BackButton.onClick.AddListener(OnBackButtonClicked);
        BackButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        PlayButton.onClick.RemoveAllListeners();
        PlayButton.onClick.AddListener(OnPlayClicked);
        PlayButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        ResetMapButton.onClick.RemoveAllListeners();
        ResetMapButton.onClick.AddListener(ResetMap);
        ResetMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        ClearProgressButton.onClick.RemoveAllListeners();
        ClearProgressButton.onClick.AddListener(ClearLocalLevelProgress);
        ClearProgressButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _mapSelectionList.Clear();
        // Counts only children that carry a MapInfoCollection, so decorative children are skipped
        // without consuming a level entry.
        var realIndex = 0;
        for (var i = 0; i < ViewportContent.childCount; i++)
        {
            var infoCollection = ViewportContent.GetChild(i).GetComponent<MapInfoCollection>();
            if (!infoCollection)
            {
                continue;
            }

            if (LinkedLevelData.LevelCollection.Count <= realIndex)
            {
                Debug.LogWarning("There are more buttons than there are levels in the Linked levelData");
                break;
            }

            LevelData.LevelTypeData levelTypeData = LinkedLevelData.LevelCollection[realIndex];
            // A level is unlocked when it requires nothing or the player's total has reached its
            // requirement, for example 4 found against RequiredFinds 4.
            if (levelTypeData.RequiredFinds == 0 || progress >= levelTypeData.RequiredFinds)
            {
                // Copied into a local so each button's lambda keeps its own index instead of
                // sharing the loop counter.
                int index = realIndex;
                infoCollection.Button.onClick.RemoveAllListeners();
                infoCollection.Button.onClick.AddListener(() =>
                {
                    OnButtonClicked(index);
                    GameManager.Instance.PlayButtonClickSound();
                });
                infoCollection.Lock.SetActive(false);

                for (int j = 0; j < infoCollection.Diorama.transform.childCount; j++)
                {
                    infoCollection.Diorama.transform.GetChild(j).GetComponent<Image>().color = FullColor;
                }

                var allObjectives = levelTypeData.ObjectivesInMap;
                var foundObjectives = ObjectivesSaveLoad.CollectCompletedObjectives(levelTypeData.DisplayName).Count;

                // Fraction of this map's objectives found, for example 3 of 6 gives 0.5; the flag
                // is raised from y -100 to 100 by it, so 0.5 places it at 0, and the star shows
                // only at 1.
                var scale = (float)foundObjectives / allObjectives;
                infoCollection.Flag.SetActive(true);
                var flagPosition = infoCollection.Flag.transform.Find("Flag_Flag").GetComponent<RectTransform>().anchoredPosition;
                flagPosition.y = Mathf.Lerp(-100, 100, scale);

                infoCollection.Flag.transform.Find("Flag_Flag").GetComponent<RectTransform>().anchoredPosition = flagPosition;
                infoCollection.Button.transform.Find("Level_Mark/Mark_Star").gameObject.SetActive(scale >= 1);
                infoCollection.Button.transform.Find("Level_Mark/Mark_Round").GetComponent<Image>().color = FullColor;

                infoCollection.MapName.gameObject.SetActive(true);
                infoCollection.MapName.GetComponent<Localize>().Term = "InGame/" + levelTypeData.TranslationKey;
            }
            else
            {
                infoCollection.Button.interactable = false;
                infoCollection.Lock.SetActive(true);
                // Shows how many more finds unlock the map, for example RequiredFinds 10 with
                // progress 4 displays 6.
                infoCollection.Button.transform.Find("Lock/Number").GetComponent<TextMeshProUGUI>().text = (levelTypeData.RequiredFinds - progress).ToString();
                for (int j = 0; j < infoCollection.Diorama.transform.childCount; j++)
                {
                    infoCollection.Diorama.transform.GetChild(j).GetComponent<Image>().color = new Color(0, 0, 0, 1f);
                }
                infoCollection.Flag.gameObject.SetActive(false);
                infoCollection.Button.transform.Find("Level_Mark/Mark_Star").gameObject.SetActive(false);
                infoCollection.Button.transform.Find("Level_Mark/Mark_Round").GetComponent<Image>().color = new Color(0, 0, 0, 1f);
                infoCollection.MapName.gameObject.SetActive(false);
            }

            _mapSelectionList.Add(new MapSelection
            {
                FileName = LinkedLevelData.LevelCollection[realIndex].FileName,
                LinkedButton = infoCollection.Button,
                CameraStartPosition = levelTypeData.CameraStartLocation,
            });

            realIndex++;
        }

        // Closes any loading screen still up once the buttons are populated.
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        Debug.Log("MapSelectionUIWindow LinkDataToButtons() Exit" + Time.realtimeSinceStartup);
    }

    private void DisableAll()
    {
        DisableButtons(BackButton);
        DisableButtons(PlayButton);
        DisableButtons(ResetMapButton);
        DisableButtons(ClearProgressButton);
    }

    private void EnableXboxButtons()
    {
        EnableXboxButton(BackButton);
        EnableXboxButton(PlayButton);
        EnableXboxButton(ResetMapButton);
        EnableXboxButton(ClearProgressButton);
    }

    private void EnablePSButtons()
    {
        EnablePSButton(BackButton);
        EnablePSButton(PlayButton);
        EnablePSButton(ResetMapButton);
        EnablePSButton(ClearProgressButton);
    }

    private void EnableSwitchButtons()
    {
        EnableSwitchButton(BackButton);
        EnableSwitchButton(PlayButton);
        EnableSwitchButton(ResetMapButton);
        EnableSwitchButton(ClearProgressButton);
    }

    public void OnBackButtonClicked()
    {
        // From the pause menu the main menu scene is started as well, then the story selection
        // window opens either way.
        if (ComesFromPauseWindow)
        {
            GameManager.Instance.StartMainMenuScene(false, true);
        }

        StorySelectionUIWindow.OpenWindow();
        Close();
    }

    private void Update()
    {
        // Skips all per-frame work while the selected index is outside the list.
        if (MapToPlayIndex >= _mapSelectionList.Count)
        {
            return;
        }

        // Keeps the pointer object on the selected map's round mark every frame, following it
        // during scrolling.
        if (LinkedToObject)
        {
            Pointy.SetActive(true);
            Pointy.transform.position = LinkedToObject.transform.position;
        }

        // A controller drives scrolling through the lerp with scroll sensitivity set to 0, while
        // the mouse gets the original sensitivity back.
        if (PlayerInput.UsingController)
        {
            LerpToSelectedPosition();
            SetScrollSpeed(0);
        }
        else
        {
            SetScrollSpeed(_startscrollSpeedMouseInput);
        }

        CheckInputForDisplay();
    }

    /// <summary>
    /// BackButton.interactable doubles as the record of which mode was last applied, so the button
    /// state is only switched when the input type changes or start is set.
    /// </summary>
    private void CheckInputForDisplay(bool start = false)
    {
        if (PlayerInput.UsingController)
        {
            if (BackButton.interactable || start)
            {
                EventSystem.current.SetSelectedGameObject(_mapSelectionList[MapToPlayIndex].LinkedButton.gameObject);
                BackButton.interactable = false;
                PlayButton.interactable = false;
                ResetMapButton.interactable = false;
                ClearProgressButton.interactable = false;

                EnableXboxButtons();
            }
            // Controller shortcuts act only when focus is on the selected map's button and no
            // confirmation callback has cleared _canClick this frame.
            if (_canClick && !start && (EventSystem.current.currentSelectedGameObject == _mapSelectionList[MapToPlayIndex].LinkedButton.gameObject))
            {
                if (GameManager.Instance.RewiredPlayer.GetButtonDown("ClickAndDrag"))
                {
                    OnPlayClicked();
                }

                if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
                {
                    OnBackButtonClicked();
                }

                if (GameManager.Instance.RewiredPlayer.GetButtonDown("Delete"))
                {
                    ClearLocalLevelProgress();
                }

                if (GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
                {
                    ResetMap();
                }
            }
        }
        else
        {
            if (!BackButton.interactable || start)
            {
                BackButton.interactable = true;
                PlayButton.interactable = true;
                ResetMapButton.interactable = true;
                ClearProgressButton.interactable = true;

                DisableAll();
            }
        }

        // Re-arms input at the end of each check, so a false _canClick set by a dialog callback
        // blocks shortcuts and OnButtonClicked for only one pass.
        _canClick = true;
    }

    /// <summary>
    /// Clicking the same map again within _delayTime starts it; for example a click at 5.0 s sets
    /// the wait to 5.3 s, and a second click at 5.2 s plays. Otherwise the index is saved, the
    /// highlight moves, and a scroll from the current x to the button is prepared.
    /// </summary>
    public void OnButtonClicked(int i, bool start = false)
    {
        if (!start)
        {
            if (!_canClick || GameManager.ErrorWindow || GameManager.ConfirmationWindow)
            {
                return;
            }
            if (_lastIndexPressed == i && _doubleClickWaitTime > Time.time)
            {
                OnPlayClicked();
                return;
            }
        }

        OptionsSaveLoad.Options.LastPlayedInLevelData[LinkedLevelData.name] = i;
        OptionsSaveLoad.SaveOptions();
        // Must run before MapToPlayIndex changes so it restores the normal style on the previously
        // selected button.
        HidePreviousButton();
        MapToPlayIndex = i;
        LinkedToObject = _mapSelectionList[i].LinkedButton.transform.Find("Level_Mark/Mark_Round").gameObject;

        _mapSelectionList[i].LinkedButton.transform.Find("MapName").GetComponent<TextMeshProUGUI>().fontSharedMaterial = HighlightMaterial;
        _mapSelectionList[i].LinkedButton.transform.Find("MapName").GetComponent<TextMeshProUGUI>().fontSize = 30;

        _doubleClickWaitTime = Time.time + _delayTime;
        _lastIndexPressed = MapToPlayIndex;

        // These values are consumed by LerpToSelectedPosition; resetting _scrollTime to 0 restarts
        // the animation toward the new map.
        _startScrollX = ViewportContent.GetComponent<RectTransform>().anchoredPosition.x;
        _endScrollX = -_mapSelectionList[MapToPlayIndex].LinkedButton.GetComponent<RectTransform>().anchoredPosition.x;
        _scrollTime = 0;
    }

    private void HidePreviousButton()
    {
        _mapSelectionList[MapToPlayIndex].LinkedButton.transform.Find("MapName").GetComponent<TextMeshProUGUI>().fontSharedMaterial = NormalMaterial;
        _mapSelectionList[MapToPlayIndex].LinkedButton.transform.Find("MapName").GetComponent<TextMeshProUGUI>().fontSize = 23;
    }

    /// <summary>
    /// Only proceeds when GameManager.GetFileInfo returns a non-empty string for the selected map;
    /// otherwise nothing changes and the window stays open.
    /// </summary>
    public void OnPlayClicked()
    {
        HiddenAnalytics.Instance.PlayStoryMap();
        OptionsSaveLoad.SaveOptions();

        var filestring = GameManager.GetFileInfo(_mapSelectionList[MapToPlayIndex].FileName);
        if (filestring != "")
        {
            // Opens a loading screen with the localized loading text plus the map name, once for
            // every level entry whose file name matches.
            for (int i = 0; i < LinkedLevelData.LevelCollection.Count; i++)
            {
                if (LinkedLevelData.LevelCollection[i].FileName == _mapSelectionList[MapToPlayIndex].FileName)
                {
                    LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_TEXT") + LocalizationManager.GetTermTranslation("InGame/" + LinkedLevelData.LevelCollection[i].TranslationKey), false);
                }
            }
            OptionsSaveLoad.Options.LastPlayedInLevelData[LinkedLevelData.name] = MapToPlayIndex;
            OptionsSaveLoad.SaveOptions();

            // The coroutine runs on GameManager because this window destroys itself with Close
            // right after, and Unity stops coroutines whose object is destroyed.
            GameManager.Instance.StartCoroutine(LevelEditorSaveLoad.LoadPremadeGame(filestring, LinkedLevelData, _mapSelectionList[MapToPlayIndex].FileName, true));
            GameManager.Instance.IsInPlayMode = true;
            GameManager.IsInMenu = false;
            // Moves the camera to the map's stored start point while keeping the main camera's
            // current z.
            CameraMovement.Instance.SetCameraPosition(new Vector3(
                        _mapSelectionList[MapToPlayIndex].CameraStartPosition.x,
                        _mapSelectionList[MapToPlayIndex].CameraStartPosition.y,
                        Camera.main.gameObject.transform.position.z),
                        true);

            Close();
        }

    }

    /// <summary>
    /// After confirmation, all local progress for this LevelData is cleared, the saved map index is
    /// reset to 0, and OpenWindow builds a fresh window, which closes this one.
    /// </summary>
    private void ClearLocalLevelProgress()
    {
        void continueAction()
        {
            _canClick = false;
            GameManager.Instance.StartCoroutine(ObjectivesSaveLoad.ClearLocalProgress(LinkedLevelData, () =>
            {
                OptionsSaveLoad.Options.LastPlayedInLevelData[LinkedLevelData.name] = 0;
                OptionsSaveLoad.SaveOptions();
                OpenWindow(LinkedLevelData, ComesFromPauseWindow);
            }));
        }

        void cancelAction()
        {
            // Cancelling returns focus to the selected map so controller navigation continues from
            // it.
            _canClick = false;
            EventSystem.current.SetSelectedGameObject(_mapSelectionList[MapToPlayIndex].LinkedButton.gameObject);
        }

        GameManager.CreateConfirmationWindow(continueAction, cancelAction, "CLEAR_ALL_LOCAL_PROGRESS", "CLEAR_PROGRESS_TITLE");
    }

    /// <summary>
    /// Clears the selected map's objectives after confirmation; a map with no completed objectives
    /// returns without asking.
    /// </summary>
    private void ResetMap()
    {
        // Written to the options but only saved by later save calls.
        OptionsSaveLoad.Options.LastPlayedInLevelData[LinkedLevelData.name] = MapToPlayIndex;

        var amountOfCompletedObjectives = ObjectivesSaveLoad.CollectCompletedObjectives(LinkedLevelData.LevelCollection[MapToPlayIndex].DisplayName).Count;
        if (amountOfCompletedObjectives == 0)
        {
            return;
        }

        void continueAction()
        {
            _canClick = false;
            int idx = MapToPlayIndex;
            // The callback rebuilds every button so lock states, flags and stars reflect the
            // reduced progress. It then selects the map again, relinks the pointer and snaps the
            // scroll to it.
            GameManager.Instance.StartCoroutine(ObjectivesSaveLoad.ClearCurrentLevelProgress(LinkedLevelData.LevelCollection[MapToPlayIndex].DisplayName,
                () =>
                {
                    LinkDataToButtons();
                    if (idx < MapToPlayIndex)
                    {
                        MapToPlayIndex = idx;
                    }
                    EventSystem.current.SetSelectedGameObject(_mapSelectionList[MapToPlayIndex].LinkedButton.gameObject);
                    LinkedToObject = _mapSelectionList[MapToPlayIndex].LinkedButton.transform.Find("Level_Mark/Mark_Round").gameObject;
                    SetScrollPositionToSelection();
                }, false));
        }

        void cancelAction()
        {
            _canClick = false;
            EventSystem.current.SetSelectedGameObject(_mapSelectionList[MapToPlayIndex].LinkedButton.gameObject);
        }

        GameManager.CreateConfirmationWindow(continueAction, cancelAction, "CLEAR_SPECIFIC_PROGRESS_TEXT", "CLEAR_PROGRESS_TITLE");
    }

    /// <summary>
    /// Same positioning as in Open: content x becomes the negative of the selected button's x.
    /// </summary>
    private void SetScrollPositionToSelection()
    {
        ViewportContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(-_mapSelectionList[MapToPlayIndex].LinkedButton.GetComponent<RectTransform>().anchoredPosition.x, ViewportContent.GetComponent<RectTransform>().anchoredPosition.y, 0);
    }

    /// <summary>
    /// Caches the last applied value so the ScrollRect is only written when the sensitivity
    /// actually changes, not every frame.
    /// </summary>
    private void SetScrollSpeed(int scrollSpeed)
    {
        if (_currentScrollViewScrollSpeed == scrollSpeed)
        {
            return;
        }

        _currentScrollViewScrollSpeed = scrollSpeed;
        ScrollView.GetComponent<ScrollRect>().scrollSensitivity = scrollSpeed;
    }

    /// <summary>
    /// With _scrollSpeed 5 the interpolation reaches 1 after about 0.2 s, roughly 12 frames at 60
    /// fps. Once _scrollTime reaches or passes 1, the content is set directly to the selected
    /// button's position every frame.
    /// </summary>
    private void LerpToSelectedPosition()
    {
        if (_scrollTime != 1)
        {
            _scrollTime += Time.deltaTime * _scrollSpeed;
            var newScrollX = Mathf.Lerp(_startScrollX, _endScrollX, _scrollTime);
            if (_scrollTime >= 1)
            {
                ViewportContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(-_mapSelectionList[MapToPlayIndex].LinkedButton.GetComponent<RectTransform>().anchoredPosition.x, ViewportContent.GetComponent<RectTransform>().anchoredPosition.y, 0);
            }
            else
            {
                ViewportContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(newScrollX, ViewportContent.GetComponent<RectTransform>().anchoredPosition.y, 0);
            }

        }
    }

    /// <summary>
    /// Destroys whichever instance ActiveUIWindow holds, which OpenWindow relies on when replacing
    /// the window.
    /// </summary>
    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
}
