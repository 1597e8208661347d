/*
 * Builds the in-game pause menu and keeps at most one instance of it, held in ActiveUIWindow.
 * OpenWindow destroys any earlier window and spawns a new one from Resources, and Open then wires
 * the buttons and chooses which ones to show. In the editor (not play mode) the map-browsing and
 * report buttons are hidden and a new-map button is shown. In play mode the save, load and new-map
 * buttons are hidden, and the menu shows either an online-map button with a report button, or a
 * choose-map button, depending on whether DBManager has current map info. Every action opens its
 * follow-up window or dialog and then calls Close.
 */
using I2.Loc;
using Rewired;
using Rewired.UI.ControlMapper;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Ingame Pause UI
/// </summary>
public class IngamePauseUIWindow : UIWindow
{
    /// <summary>
    /// Resources.Load is typed to this class, so the prefab at this path needs an
    /// IngamePauseUIWindow component on its root object.
    /// </summary>
    public const string WindowLocation = "UI/UIWindows/IngamePauseUIWindow";

    private Button _continueButton = null;
    private Button _chooseMapButton = null;
    private Button _newMapButton = null;
    private Button _reportMapButton = null;
    private Button _onlineMapButton = null;
    private Button _optionsButton = null;
    private Button _quitButton = null;

    /// <summary>
    /// These arrows mark the hovered button. They are looked up at the end of Open, so they stay
    /// null until Open has run.
    /// </summary>
    private GameObject _leftArrow = null;
    private GameObject _rightArrow = null;

    /// <summary>
    /// Material put on a button's "Text" child by PointerExited; HighlightMaterial is put on it by
    /// PointerEntered.
    /// </summary>
    public Material NormalMaterial;
    public Material HighlightMaterial;

    /// <summary>
    /// Close destroys the object held here, not the object it is called on.
    /// </summary>
    public static IngamePauseUIWindow ActiveUIWindow { get; private set; }

    /// <summary>
    /// Closes any existing pause window before creating a new one, so two pause menus never exist
    /// together. GameObject.Find returns null when no active object matches SpawnLocation, and
    /// spawn.transform would then throw.
    /// </summary>
    public static IngamePauseUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawn = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<IngamePauseUIWindow>(WindowLocation), spawn.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        // Close sets this flag back to false.
        GameManager.IsInMenu = true;

        // The null check skips entries whose objects were already destroyed, because Unity's bool
        // conversion is false for those.
        foreach(SelectedObject obj in LevelEditorPlayer.CurrentSelectedObjects)
        {
            if(obj)
            {
                obj.DeSelect();
            }
        }

        // The list is cleared after the loop rather than inside it, because removing items while a
        // foreach runs over the list would throw.
        LevelEditorPlayer.CurrentSelectedObjects.Clear();

        // Continue, Options and Quit are wired in every mode. Each button gets the hover handlers,
        // its action and the click sound.
        _continueButton = transform.Find("Content/ContinueButton").GetComponent<Button>();
        _continueButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _continueButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _continueButton.onClick.AddListener(Continue);
        _continueButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _optionsButton = transform.Find("Content/OptionsButton").GetComponent<Button>();
        _optionsButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _optionsButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _optionsButton.onClick.AddListener(Options);
        _optionsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _quitButton = transform.Find("Content/QuitButton").GetComponent<Button>();
        _quitButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _quitButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _quitButton.onClick.AddListener(Quit);
        _quitButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        // Editor mode: hides the play-only buttons and shows the new-map button.
        if(!GameManager.Instance.IsInPlayMode)
        {
            transform.Find("Content/OnlineMap").gameObject.SetActive(false);
            transform.Find("Content/ReportMapButton").gameObject.SetActive(false);
            transform.Find("Content/ChooseMap").gameObject.SetActive(false);
            _newMapButton = transform.Find("Content/CreateNewMapButton").GetComponent<Button>();
            _newMapButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
            _newMapButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
            _newMapButton.onClick.AddListener(CreateNewMap);
            _newMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

            // Sets the panel to 400 high; it becomes 500 only when both the online-map and report
            // buttons are visible.
            transform.Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(400,400);
        }
        else
        {
            transform.Find("Content/SaveRemoteButton").gameObject.SetActive(false);
            transform.Find("Content/SaveGameButton").gameObject.SetActive(false);
            transform.Find("Content/LoadGameButton").gameObject.SetActive(false);

            transform.Find("Content/CreateNewMapButton").gameObject.SetActive(false);

            if(DBManager.CurrentMapInfo != null)
            {
                _onlineMapButton = transform.Find("Content/OnlineMap").GetComponent<Button>();
                _onlineMapButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
                _onlineMapButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
                // The coroutine runs on GameManager because Close destroys this object, and that
                // would stop a coroutine owned by this window.
                _onlineMapButton.onClick.AddListener(() =>
                {
                    GameManager.Instance.StartCoroutine(DBManager.GoBackToOnlineMaps());
                    Close();
                });
                _onlineMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

                transform.Find("Content/ChooseMap").gameObject.SetActive(false);

                // A map ID already in MapsReported hides the report button, so the button appears
                // only for maps not yet recorded there.
                if(OnlineMapDataSaveLoad.MapsReported.Contains(DBManager.CurrentMapInfo.MapId))
                {
                    transform.Find("Content/ReportMapButton").gameObject.SetActive(false);
                    transform.Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
                }
                else
                {
                    _reportMapButton = transform.Find("Content/ReportMapButton").GetComponent<Button>();
                    _reportMapButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
                    _reportMapButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
                    _reportMapButton.onClick.AddListener(ReportMap);
                    _reportMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

                    transform.Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(400, 500);
                }
            }
            else
            {
                transform.Find("Content/OnlineMap").gameObject.SetActive(false);
                transform.Find("Content/ReportMapButton").gameObject.SetActive(false);
                _chooseMapButton = transform.Find("Content/ChooseMap").GetComponent<Button>();
                _chooseMapButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
                _chooseMapButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
                _chooseMapButton.onClick.AddListener(ChooseNewMap);
                _chooseMapButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

                transform.Find("Content").GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
            }

        }



        _leftArrow = transform.Find("ArrowL").gameObject;
        _rightArrow = transform.Find("ArrowR").gameObject;

        // Focus is set one frame-end later by delayedSelection, not during Open itself.
        StartCoroutine(delayedSelection());
    }

    /// <summary>
    /// Gives keyboard and controller focus to the Continue button after the current frame ends.
    /// </summary>
    IEnumerator delayedSelection()
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(_continueButton.gameObject);
    }

    /// <summary>
    /// Puts the highlight material on the hovered button's text and moves both arrows to the
    /// button's height, keeping their own x positions. Because the position is built as a Vector2,
    /// z becomes 0.
    /// </summary>
    private void PointerEntered(GameObject obj)
    {
        obj.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().fontSharedMaterial = this.HighlightMaterial;

        this._leftArrow.SetActive(true);
        this._rightArrow.SetActive(true);

        this._rightArrow.transform.position = new Vector2(this._rightArrow.transform.position.x, obj.transform.position.y);
        this._leftArrow.transform.position = new Vector2(this._leftArrow.transform.position.x, obj.transform.position.y);
    }

    /// <summary>
    /// Hides both arrows and puts the normal material back on the button's text.
    /// </summary>
    private void PointerExited(GameObject obj)
    {
        this._leftArrow.SetActive(false);
        this._rightArrow.SetActive(false);

        obj.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().fontSharedMaterial = this.NormalMaterial;
    }

    /// <summary>
    /// After Destroy has taken effect, Unity's null check on ActiveUIWindow is false, so OpenWindow
    /// will not close it a second time.
    /// </summary>
    public override void Close()
    {
        GameManager.IsInMenu = false;
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    /// <summary>
    /// Play mode rebuilds the objective UI. In the editor, if IsPlaying is true, the selection is
    /// cleared and the objective and play/edit swap windows are opened. Otherwise the editor UI is
    /// shown again.
    /// </summary>
    public void Continue()
    {
        if (GameManager.Instance.IsInPlayMode)
        {
            ObjectiveUI.CreateUI();
        }
        else if (GameManager.Instance.IsPlaying)
        {
            GameManager.Instance.EditorPlayer.ClearSelection(null);
            GameManager.Instance.StartCoroutine(GameManager.OpenObjectiveUI(false, true));
            PlayEditSwapUI.OpenWindow();
        }
        else
        {
            GameManager.Instance.ShowEditorUI();
        }

        Close();
    }

    /// <summary>
    /// Uses two confirmation steps. Choosing Yes starts the report coroutine and records the map
    /// ID, so the report button is hidden the next time the menu opens. A second dialog then offers
    /// the main menu, and No there goes through Continue. Choosing No in the first dialog does
    /// nothing and leaves the pause menu open.
    /// </summary>
    public void ReportMap()
    {
        GameManager.CreateConfirmationWindow(delegate
        {
            GameManager.Instance.StartCoroutine(DBManager.ReportMapForViolation());
            OnlineMapDataSaveLoad.MapsReported.Add(DBManager.CurrentMapInfo.MapId);
            GameManager.CreateConfirmationWindow(delegate
            {
                GameManager.Instance.ToggleMainMenu(true);
                Close();
            }, delegate
            {
                Continue();
            }, "RETURN_TO_MAIN_MENU", "CONFIRMATION_TEXT", false, "YES", "NO", true);
        }, delegate
        {
        }, "REPORT_MAP", "REPORT_MAP_TEXT", false, "YES", "NO", true);
    }

    /// <summary>
    /// Opens map selection with the current level data, then destroys any existing ObjectiveManager
    /// before closing.
    /// </summary>
    public void ChooseNewMap()
    {
        MapSelectionUIWindow.OpenWindow(GameManager.Instance.CurrentLevelData, true);
        if(ObjectiveManager.Instance)
        {
            Destroy(ObjectiveManager.Instance.gameObject);
        }
        Close();
    }

    /// <summary>
    /// After confirmation, clears the level name, folder and data, resets the object count to 0 and
    /// the autosave timer, restarts editor mode, and ends the analytics editor session before
    /// starting a new one.
    /// </summary>
    public void CreateNewMap()
    {
        GameManager.CreateConfirmationWindow(delegate
        {
            GameManager.Instance.CanSaveRemote = true;
            GameManager.Instance.CurrentLevelName = "";
            GameManager.Instance.FolderLocation = "";
            GameManager.Instance.CurrentLevelData = null;
            SelectedObject.CurrentObjectCount = 0;

            GameManager.Instance.ResetAutoSaveTimer();

            GameManager.Instance.StartCoroutine(GameManager.Instance.StartEditorMode());
            HiddenAnalytics.Instance.EndEditor();
            HiddenAnalytics.Instance.StartEditor();

            Close();
        }, delegate
        {
        }, "UNSAVED_CHANGES_LOST_TEXT", "UNSAVED_CHANGES_LOST_TITLE", false, "YES", "NO", true);
    }

    /// <summary>
    /// Opens the save window, then closes the pause menu.
    /// </summary>
    public void SaveGame()
    {
        SaveUIWindow.OpenWindow();
        Close();
    }

    /// <summary>
    /// Opens the load window, then closes the pause menu.
    /// </summary>
    public void LoadGame()
    {
        LoadUIWindow.OpenWindow();
        Close();
    }

    public void Options()
    {
        GeneralOptionsUIWindow.OpenWindow();
        Close();
    }

    /// <summary>
    /// The editor asks for confirmation first because unsaved changes would be lost. Play mode
    /// returns to the main menu directly.
    /// </summary>
    public void Quit()
    {
        if(!GameManager.Instance.IsInPlayMode)
        {
            GameManager.CreateConfirmationWindow(delegate
            {
                GameManager.Instance.ToggleMainMenu(true);
                HiddenAnalytics.Instance.EndEditor();
                Close();
            }, delegate
            {
            }, "MAIN_MENU_UNSAVED_CHANGES_LOST_TEXT", "RETURN_TO_MENU", false, "YES", "NO", true);
        }
        
        else
        {
            GameManager.Instance.ToggleMainMenu(true);
            Close();
        }
        
    }
}
