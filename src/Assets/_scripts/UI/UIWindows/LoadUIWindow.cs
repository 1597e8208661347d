/*
 * Lists the saved maps in a Maps folder under the persistent data path as buttons in a scroll
 * view, and lets the user load one into the editor, start it in play mode, or delete it.
 * OpenWindow closes any current instance, instantiates the prefab and records it in the static
 * ActiveUIWindow. Open finds its child controls through ActiveUIWindow, so that property must be
 * set first. Mouse users pick an entry by clicking it, and a second click within 0.3 seconds loads
 * it. Controller users act on whichever entry the EventSystem has selected, with Update polling
 * Rewired actions each frame.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/LoadUIWindow";
    /// <summary>
    /// Set in Open, and used both to list the files and as the folder handed to the load, play and
    /// delete calls.
    /// </summary>
    private string _fileLocation;
    Button _deleteBtn;
    Button _loadFileBtn;
    Button _playFileBtn;
    Dropdown _loadFileFolderDropdown;
    ScrollRect _loadFileScrollRect;
    int _selectedLoadFolderIndex;
    Button _backButton;
    float _lastTimePressed = 0;
    const float TIME_BETWEEN_DOUBLE_CLICK = .3f;
    /// <summary>
    /// An empty string means nothing is picked. LoadFile and PlayFile then return, and DeleteFile
    /// shows an error window.
    /// </summary>
    string _selectedLoadFileName = "";
    List<GameObject> _loadFilesList = new List<GameObject>();
    /// <summary>
    /// Both extensions are removed from the displayed names, so the label text is the bare map name
    /// passed to the load and delete calls.
    /// </summary>
    const string _oldFileExtension = ".txt";
    const string _newFileExtension = ".hidden";

    /// <summary>
    /// Holds the one live instance; opening a new window first closes the previous one.
    /// </summary>
    public static LoadUIWindow ActiveUIWindow { get; private set; }

    public static LoadUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawnLocation = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<LoadUIWindow>(WindowLocation), spawnLocation.transform);
        return ActiveUIWindow;
    }

    private void CloseAfterLoad()
    {
        if (GameManager.IsInMenu)
        {
            GameManager.Instance.ToggleMainMenu(true);
        }
        else
        {
            GameManager.Instance.OpenEditorMode();
        }
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public override void Open()
    {
        base.Open();

        _fileLocation = Application.persistentDataPath + "/SaveFiles/Maps";

        // Directory.CreateDirectory also makes missing parent folders and does nothing if the
        // folder already exists.
        if (!File.Exists(_fileLocation))
        {
            Directory.CreateDirectory(_fileLocation);
        }

        // The folder dropdown stays hidden, so only the single Maps folder is listed.
        ActiveUIWindow.gameObject.transform.Find("LoadDropdown").gameObject.SetActive(false);

        _loadFileScrollRect = ActiveUIWindow.gameObject.transform.Find("LoadScrollView").GetComponent<ScrollRect>();
        _loadFileBtn = ActiveUIWindow.gameObject.transform.Find("LoadButton").GetComponent<Button>();
        _loadFileBtn.onClick.AddListener(LoadFile);
        _loadFileBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _playFileBtn = ActiveUIWindow.gameObject.transform.Find("PlayButton").GetComponent<Button>();
        _playFileBtn.onClick.AddListener(PlayFile);
        _playFileBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _deleteBtn = ActiveUIWindow.gameObject.transform.Find("DeleteButton").GetComponent<Button>();
        _deleteBtn.onClick.AddListener(DeleteFile);
        _deleteBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        // Must run after _loadFileScrollRect is assigned above, because the list is built inside
        // that scroll view's content.
        UpdateLoadValues();

        _backButton = ActiveUIWindow.gameObject.transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayButtonClickSound();

            if (GameManager.IsInMainMenu)
            {
                LevelEditorMenuWindow.OpenWindow();
            }
            else
            {
                LevelBuilderUIWindow.OpenWindow();
            }
            Close();
        });
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }


    /// <summary>
    /// Under a controller the on-screen buttons are made non-interactable and actions come only
    /// from Rewired input. With a mouse they are re-enabled and DisableAll runs.
    /// </summary>
    void Update()
    {
        if (PlayerInput.UsingController)
        {
            _loadFileBtn.interactable = false;
            _playFileBtn.interactable = false;
            _deleteBtn.interactable = false;
            _backButton.interactable = false;
            EnableXboxButtons();

            // The Delete, Flip and ClickAndDrag actions fire only while one of the list entries is
            // the selected object. The break stops the scan once it is found.
            foreach (GameObject obj in _loadFilesList)
            {
                if (EventSystem.current.currentSelectedGameObject == obj)
                {
                    if (GameManager.Instance.RewiredPlayer.GetButtonDown("Delete"))
                    {
                        DeleteFile();
                    }
                    if (GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
                    {
                        LoadFile();
                    }
                    if (GameManager.Instance.RewiredPlayer.GetButtonDown("ClickAndDrag"))
                    {
                        PlayFile();
                    }
                    break;
                }
            }


            // Deselect works as the back button and fires whether or not an entry is selected.
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
            {
                if (GameManager.IsInMainMenu)
                {
                    LevelEditorMenuWindow.OpenWindow();
                }
                else
                {
                    LevelBuilderUIWindow.OpenWindow();
                }
                Close();
            }
        }
        else
        {
            _loadFileBtn.interactable = true;
            _playFileBtn.interactable = true;
            _deleteBtn.interactable = true;
            _backButton.interactable = true;
            DisableAll();
        }
    }

    void DisableAll()
    {
        DisableButtons(_loadFileBtn);
        DisableButtons(_playFileBtn);
        DisableButtons(_deleteBtn);
        DisableButtons(_backButton);
    }

    void EnableXboxButtons()
    {
        EnableXboxButton(_loadFileBtn);
        EnableXboxButton(_playFileBtn);
        EnableXboxButton(_deleteBtn);
        EnableXboxButton(_backButton);
    }

    void EnablePSButtons()
    {
        EnablePSButton(_loadFileBtn);
        EnablePSButton(_playFileBtn);
        EnablePSButton(_deleteBtn);
        EnablePSButton(_backButton);
    }

    void EnableSwitchButtons()
    {
        EnableSwitchButton(_loadFileBtn);
        EnableSwitchButton(_playFileBtn);
        EnableSwitchButton(_deleteBtn);
        EnableSwitchButton(_backButton);
    }

    /// <summary>
    /// Rebuilds the list from scratch, so entries from an earlier call are destroyed first. For a
    /// path ending "/Maps/level1.hidden", removing the folder leaves "/level1.hidden", Substring(1)
    /// gives "level1.hidden", and stripping the extension gives "level1". Files whose names contain
    /// ".meta" or ".dat" are skipped.
    /// </summary>
    void UpdateLoadValues()
    {
        for (int i = _loadFilesList.Count - 1; i >= 0; i--)
        {
            Destroy(_loadFilesList[i].gameObject);
        }

        _loadFilesList.Clear();

        RectTransform contentTransform = _loadFileScrollRect.content;
        Transform exampleObj = _loadFileScrollRect.content.Find("Example");

        string[] saveFileLocations = StaticFunctions.GetAllFilesAtLocation(_fileLocation);

        foreach (string fileLocation in saveFileLocations)
        {
            string fileName = fileLocation.Replace(_fileLocation, "");
            fileName = fileName.Substring(1);

            if (fileName.Contains(".meta") || fileName.Contains(".dat"))
            {
                continue;
            }

            fileName = fileName.Replace(_oldFileExtension, "");
            fileName = fileName.Replace(_newFileExtension, "");


            // Each row is a clone of the "Example" template under the scroll content, and is
            // activated after being parented.
            Transform obj = Instantiate(exampleObj);
            obj.Find("Text").GetComponent<Text>().text = fileName;
            Button button = obj.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // fileName is declared inside the loop, so each button's handler keeps its own
                // name.
                OnLoadButtonClicked(fileName, button.gameObject);
                GameManager.Instance.PlayButtonClickSound();

            });
            obj.transform.SetParent(contentTransform);
            obj.gameObject.SetActive(true);
            _loadFilesList.Add(obj.gameObject);
        }

        // Sizes the content to fit every row, for example 5 entries with a 40-unit row height give
        // a 200-unit content height.
        contentTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(contentTransform.GetComponent<RectTransform>().sizeDelta.x, _loadFilesList.Count * exampleObj.GetComponent<RectTransform>().sizeDelta.y);

        if (_loadFilesList.Count > 0)
        {
            // Selecting the first entry gives controller navigation a starting point.
            EventSystem.current.SetSelectedGameObject(_loadFilesList[0].gameObject);
        }
    }

    void OnLoadDropdownValueChanged(int value)
    {
        _selectedLoadFolderIndex = value;
        UpdateLoadValues();
    }

    /// <summary>
    /// Example of the double-click check: a click on "level1" at 10.0s stores the time and name. A
    /// second click on it at 10.2s passes 10.0 + 0.3 &gt; 10.2 and loads. A second click at 10.5s
    /// only restarts the timer.
    /// </summary>
    void OnLoadButtonClicked(string fileName, GameObject selectedObject)
    {
        if (PlayerInput.UsingController)
        {
            return;
        }

        if (_selectedLoadFileName == fileName)
        {
            if (_lastTimePressed + TIME_BETWEEN_DOUBLE_CLICK > Time.time)
            {
                LoadFile();
                return;
            }
        }

        _lastTimePressed = Time.time;
        _selectedLoadFileName = fileName;
    }

    /// <summary>
    /// With a controller the name comes from the selected entry's Text label rather than from a
    /// mouse click.
    /// </summary>
    public void LoadFile()
    {
        if (PlayerInput.UsingController)
        {
            _selectedLoadFileName = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        }

        if (_selectedLoadFileName == "")
        {
            return;
        }

        GameManager.Instance.ResetAutoSaveTimer();
        // The coroutine runs on GameManager because Close destroys this window right after, and a
        // coroutine stops when its own object is destroyed.
        GameManager.Instance.StartCoroutine(LevelEditorSaveLoad.LoadLevel(_fileLocation, _selectedLoadFileName));
        GameManager.Instance.IsInPlayMode = false;
        GameManager.IsInMenu = false;
        // Moves the camera to the origin in x and y while keeping its current z.
        CameraMovement.Instance.SetCameraPosition(new Vector3(0, 0, Camera.main.gameObject.transform.position.z), true);
        Close();
    }

    /// <summary>
    /// Follows the same steps as LoadFile but uses the play-mode loader and sets IsPlaying.
    /// </summary>
    public void PlayFile()
    {
        if (PlayerInput.UsingController)
        {
            _selectedLoadFileName = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        }

        if (_selectedLoadFileName == "")
        {
            return;
        }

        GameManager.Instance.ResetAutoSaveTimer();
        GameManager.Instance.StartCoroutine(LevelEditorSaveLoad.LoadLevelPlayMode(null, _fileLocation, _selectedLoadFileName));
        GameManager.Instance.IsInPlayMode = false;
        GameManager.Instance.IsPlaying = true;
        GameManager.IsInMenu = false;
        CameraMovement.Instance.SetCameraPosition(new Vector3(0, 0, Camera.main.gameObject.transform.position.z), true);
        Close();
    }


    /// <summary>
    /// Deletion only happens after the user confirms in a confirmation window.
    /// </summary>
    public void DeleteFile()
    {
        if (PlayerInput.UsingController)
        {
            _selectedLoadFileName = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        }

        if (_selectedLoadFileName == "")
        {
            GameManager.CreateErrorWindow(() => { }, "NO_FILE_TO_DELETE_TEXT", "ERROR_TITLE_TEXT", false, true);
            return;
        }

        // The folder is copied into a local so the confirmation callback captures this path.
        string folderLocation = _fileLocation;

        GameManager.CreateConfirmationWindow(() =>
        {
            LevelEditorSaveLoad.DeleteSaveFile(folderLocation, _selectedLoadFileName, true);
            // Reopening the window closes this instance and builds a fresh list that no longer
            // shows the deleted file.
            OpenWindow();
        }, () => { },
           "DELETE_FILE_CONFIRMATION_TEXT", "CONFIRMATION_TEXT", false, "YES", "NO", true);
    }

}
