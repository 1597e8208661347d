/*
 * Runs the level editor's save screen: it lists saved maps from a folder under the persistent data
 * path, lets the player pick or type a name, and saves, overwrites or deletes through
 * LevelEditorSaveLoad. OpenWindow spawns one instance and Open wires the buttons and fills the
 * list. Clicks, double-clicks and controller buttons in Update all lead to SaveFile or DeleteFile.
 * These show error or confirmation windows, and the Save or CancelSave callbacks then finish the
 * action. Leaving goes back to LevelBuilderUIWindow and destroys this window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Crosstales.BWF.Manager;

public class SaveUIWindow : UIWindow
{

    /// <summary>
    /// Only one save window exists at a time; OpenWindow and Close both act on this instance rather
    /// than on `this`.
    /// </summary>
    public static SaveUIWindow ActiveUIWindow { get; private set; }

    public const string WindowLocation = "UI/UIWindows/SaveUIWindow";

    string _fileLocation;

    InputField _saveFileName;

    Button _saveFileBtn, _deleteBtn;

    Dropdown _saveFileFolderDropdown;

    ScrollRect _saveFileScrollRect;

    /// <summary>
    /// An empty string means no list entry is picked; SaveFile and DeleteFile test for "".
    /// </summary>
    string _selectedSaveFileName = "";

    /// <summary>
    /// Holds the list entries cloned from the "Example" template so the next rebuild can destroy
    /// them.
    /// </summary>
    List<GameObject> _saveFilesList = new List<GameObject>();

    int _selectedSaveFolderIndex;

    /// <summary>
    /// Time.time of the last single click on a list entry, used by OnSaveButtonClicked to spot a
    /// double click.
    /// </summary>
    float _lastTimePressed = 0;
    const float TIME_BETWEEN_DOUBLE_CLICK = 0.3f;

    Button _backButton;

    /// <summary>
    /// Both extensions are stripped from file names, so maps saved with either appear under the
    /// same bare name.
    /// </summary>
    const string _oldFileExtension = ".txt";
    const string _newFileExtension = ".hidden";

    #region open, close and update functions

    public static SaveUIWindow OpenWindow()
    {
        // Closing first keeps a single window; Close destroys the object, after which Unity's bool
        // check on the reference reads false.
        if(ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject windowParent = GameObject.Find(SpawnLocation);

        ActiveUIWindow = Instantiate(Resources.Load<SaveUIWindow>(SaveUIWindow.WindowLocation), windowParent.transform);

        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        GameManager.IsInMenu = true;

        _fileLocation = Application.persistentDataPath + "/SaveFiles/Maps";

        if (!System.IO.File.Exists(_fileLocation))
        {
            System.IO.Directory.CreateDirectory(_fileLocation);
        }

        // These folder and dropdown controls are hidden, so every save goes straight into
        // _fileLocation.
        ActiveUIWindow.gameObject.transform.Find("CreateFolderName").gameObject.SetActive(false);
        ActiveUIWindow.gameObject.transform.Find("CreateNewFolderButton").gameObject.SetActive(false);
        ActiveUIWindow.gameObject.transform.Find("SaveDropdown").gameObject.SetActive(false);

        _saveFileScrollRect = ActiveUIWindow.gameObject.transform.Find("SaveScrollView").GetComponent<ScrollRect>();
        _saveFileName = ActiveUIWindow.gameObject.transform.Find("SaveFileNameInput").GetComponent<InputField>();

        // Focuses the name field so typing or controller navigation starts there.
        EventSystem.current.SetSelectedGameObject(_saveFileName.gameObject);
       
        _saveFileBtn = ActiveUIWindow.gameObject.transform.Find("SaveButton").GetComponent<Button>();
        _saveFileBtn.onClick.AddListener(SaveFile);
        _saveFileBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        UpdateSaveValues();

        // Stores folder index 0 and builds the file list a second time.
        OnSaveDropdownValueChanged(0);

        _backButton = ActiveUIWindow.gameObject.transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(delegate 
        {
            GameManager.Instance.PlayButtonClickSound();
            LevelBuilderUIWindow.OpenWindow();
            Close();
        });


        _deleteBtn = ActiveUIWindow.gameObject.transform.Find("DeleteButton").GetComponent<Button>();
        _deleteBtn.onClick.AddListener(DeleteFile);
        _deleteBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        SetUIActive(true);
    }

    /// <summary>
    /// Each frame the on-screen buttons follow the input device: with a controller they go
    /// non-interactable and the mapped buttons act instead, and with mouse input they become
    /// clickable again.
    /// </summary>
    void Update()
    {
        if (PlayerInput.UsingController)
        {
            _backButton.interactable = false;
            _saveFileBtn.interactable = false;
            _deleteBtn.interactable = false;

            EnableXboxButtons();

            // Delete only fires while a list entry has focus, so pressing it with the name field
            // focused does nothing.
            foreach (GameObject button in _saveFilesList)
            {
                if (EventSystem.current.currentSelectedGameObject == button)
                {
                    if (GameManager.Instance.RewiredPlayer.GetButtonDown("Delete"))
                    {
                        DeleteFile();
                    }
                    break;
                }
            }
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
            {
                SaveFile();
            }

            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
            {
                LevelBuilderUIWindow.OpenWindow();
                Close();
            }
        }
        else
        {
            _backButton.interactable = true;
            _saveFileBtn.interactable = true;
            _deleteBtn.interactable = true;

            DisableAll();
        }
    }

    void DisableAll()
    {
        DisableButtons(_backButton);
        DisableButtons(_saveFileBtn);
        DisableButtons(_deleteBtn);
    }

    void EnableXboxButtons()
    {
        EnableXboxButton(_backButton);
        EnableXboxButton(_saveFileBtn);
        EnableXboxButton(_deleteBtn);
    }

    void EnablePSButtons()
    {
        EnablePSButton(_backButton);
        EnablePSButton(_saveFileBtn);
        EnablePSButton(_deleteBtn);
    }

    void EnableSwitchButtons()
    {
        EnableSwitchButton(_backButton);
        EnableSwitchButton(_saveFileBtn);
        EnableSwitchButton(_deleteBtn);
    }

    public void SetUIActive(bool active)
    {
        _saveFileScrollRect.enabled = active;
        _saveFileName.enabled = active;
        _saveFileBtn.enabled = active;
        _deleteBtn.enabled = active;
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    #endregion

    #region custom Functions


    /// <summary>
    /// Clears the old entries, then clones the hidden "Example" template once per file. For
    /// example, _fileLocation + "/level1.hidden" becomes "/level1.hidden", then "level1.hidden"
    /// after Substring(1), then "level1". Files whose names contain ".meta" or "AutoSave" are
    /// skipped. Content height is entries × template height, e.g. 4 × 30 = 120.
    /// </summary>
    void UpdateSaveValues()
    {
        for(int i = _saveFilesList.Count - 1; i >= 0; i--)
        {
            Destroy(_saveFilesList[i].gameObject);
        }

        _saveFilesList.Clear();

        RectTransform content = _saveFileScrollRect.content;
        Transform exampleLabel = _saveFileScrollRect.content.Find("Example");

        foreach (string file in StaticFunctions.GetAllFilesAtLocation(_fileLocation))
        {
            string fileName = file.Replace(_fileLocation, "");
            fileName = fileName.Substring(1);

            if (fileName.Contains(".meta") || fileName.Contains("AutoSave"))
            {
                continue;
            }

            fileName = fileName.Replace(_oldFileExtension, "");
            fileName = fileName.Replace(_newFileExtension, "");

            Transform newLabel = Instantiate(exampleLabel);

            newLabel.Find("Text").GetComponent<Text>().text = fileName;

            Button btn = newLabel.GetComponent<Button>();

            // Captures the per-iteration fileName and btn, so each entry reports its own name.
            btn.onClick.AddListener(delegate {
                OnSaveButtonClicked(fileName, btn.gameObject);
                GameManager.Instance.PlayButtonClickSound();
            });

            newLabel.transform.SetParent(content);
            newLabel.gameObject.SetActive(true);

            _saveFilesList.Add(newLabel.gameObject);
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, _saveFilesList.Count * exampleLabel.GetComponent<RectTransform>().sizeDelta.y);
    }

    /// <summary>
    /// Builds the same list from the names SwitchClass.LoadMapFiles returns, with no path or
    /// extension stripping.
    /// </summary>
    void UpdateSaveValuesSwitch()
    {
        for (int i = _saveFilesList.Count - 1; i >= 0; i--)
        {
            Destroy(_saveFilesList[i].gameObject);
        }

        _saveFilesList.Clear();

        RectTransform content = _saveFileScrollRect.content;
        Transform exampleLabel = _saveFileScrollRect.content.Find("Example");

        foreach (string file in SwitchClass.LoadMapFiles())
        {
            Transform newLabel = Instantiate(exampleLabel);

            newLabel.Find("Text").GetComponent<Text>().text = file;

            Button btn = newLabel.GetComponent<Button>();

            btn.onClick.AddListener(delegate {
                OnSaveButtonClicked(file, btn.gameObject);
                GameManager.Instance.PlayButtonClickSound();
            });

            newLabel.transform.SetParent(content);
            newLabel.gameObject.SetActive(true);

            _saveFilesList.Add(newLabel.gameObject);
        }

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, _saveFilesList.Count * exampleLabel.GetComponent<RectTransform>().sizeDelta.y);
    }

    void OnSaveDropdownValueChanged(int value)
    {
        _selectedSaveFolderIndex = value;
        UpdateSaveValues();
    }

    /// <summary>
    /// A second click on the same name within 0.3 s saves. For example, a click at 10.0 then 10.2
    /// gives 10.0 + 0.3 &gt; 10.2, so SaveFile runs. _lastTimePressed is not refreshed on that
    /// path.
    /// </summary>
    void OnSaveButtonClicked(string fileName, GameObject selectedObject)
    {
        if (_selectedSaveFileName == fileName && _lastTimePressed + TIME_BETWEEN_DOUBLE_CLICK > Time.time)
        {
            SaveFile();
            return;
        }

        _lastTimePressed = Time.time;

        _selectedSaveFileName = fileName;
        _saveFileName.text = _selectedSaveFileName;
    }

    /// <summary>
    /// Checks run in order and the first failure shows an error and returns: no name at all, a
    /// blocked word, a leading or trailing space, or "AutoSave" in either name. An empty text box
    /// means overwriting the selected entry and needs confirmation. A typed name must be 5–25
    /// characters with no illegal characters, so "map1" fails and "myMap" passes. A typed name
    /// matching an existing file asks before overwriting; otherwise Save runs at once.
    /// </summary>
    public void SaveFile()
    {

        // With a controller and an empty text box, the focused entry's label becomes the target
        // name.
        if (PlayerInput.UsingController && _saveFileName.text == "" && EventSystem.current.currentSelectedGameObject)
        {
            _selectedSaveFileName = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        }

        if (_saveFileName.text == "" && _selectedSaveFileName == "")
        {
            GameManager.CreateErrorWindow(CancelSave, "NO_FILE_SELECTED_TEXT", "ERROR_TITLE_TEXT", false);
            return;
        }

        if (BadWordManager.Contains(_saveFileName.text) || BadWordManager.Contains(_selectedSaveFileName))
        {
            GameManager.CreateErrorWindow(
            delegate
            {
            }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT", false);
            return;
        }

        if (_saveFileName.text.Length > 0)
        {
            if (_saveFileName.text[0] == ' ' || _saveFileName.text[_saveFileName.text.Length - 1] == ' ')
            {
                GameManager.CreateErrorWindow(
                delegate
                {
                }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT", false);
                return;
            }
        }

        if (_saveFileName.text.Contains("AutoSave") || _selectedSaveFileName.Contains("AutoSave"))
        {
            GameManager.CreateErrorWindow(CancelSave, "AUTOSAVE_FILE_NAME_NOT_ALLOWED_TEXT", "ERROR_TITLE_TEXT", false);
            return;
        }

        if (_saveFileName.text == "")
        {
            GameManager.CreateConfirmationWindow(Save, CancelSave, "CONFIRMATION_TEXT", "OVERWRITE_SAVE_TITLE", false);
        }
        else
        {
            if (StaticFunctions.ContainsIllegalCharacters(_saveFileName.text) || _saveFileName.text.Length < 5 || _saveFileName.text.Length > 25)
            {
                GameManager.CreateErrorWindow(
                delegate{
                }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT", false);
                return;
            }

            foreach (string file in StaticFunctions.GetAllFilesAtLocation(_fileLocation))
            {
                string fileName = file.Replace(_fileLocation, "");
                // Removes the slash left after stripping the folder path, so only the bare file
                // name is compared.
                fileName = fileName.Replace("/", "");

                if (fileName.Contains(".meta") || fileName.Contains(".dat"))
                {
                    continue;
                }

                fileName = fileName.Replace(_oldFileExtension, "");
                fileName = fileName.Replace(_newFileExtension, "");

                if (_saveFileName.text == fileName)
                {
                    GameManager.CreateConfirmationWindow(Save, CancelSave, "CONFIRMATION_TEXT", "OVERWRITE_SAVE_TITLE", false);
                    return;
                }
            }

            Save();
        }
        // Disables input while a confirmation is open; Save or CancelSave turn it back on.
        SetUIActive(false);
    }

    /// <summary>
    /// With a controller, the focused object's "Text" label gives the name. After confirmation,
    /// OpenWindow replaces this window with a new one, which rebuilds the list without the deleted
    /// file.
    /// </summary>
    public void DeleteFile()
    {
        if (PlayerInput.UsingController)
        {
            _selectedSaveFileName = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        }

        if (_selectedSaveFileName == "")
        {
            GameManager.CreateErrorWindow(CancelSave, "NO_FILE_TO_DELETE_TEXT", "ERROR_TITLE_TEXT", false);
            return;
        }

        // Copies the folder path into a local so the confirmation callback uses it.
        string folderLocation = _fileLocation;

        GameManager.CreateConfirmationWindow(
                delegate {
                    LevelEditorSaveLoad.DeleteSaveFile(folderLocation, _selectedSaveFileName, true);
                    OpenWindow();
                }, CancelSave,
                "DELETE_FILE_CONFIRMATION_TEXT", "DELETE_FILE_TEXT", false);
    }

    public void CancelSave()
    {
        SetUIActive(true);
    }

    /// <summary>
    /// The typed name wins over the selected entry. After saving, control goes back to the level
    /// builder and this window is destroyed.
    /// </summary>
    public void Save()
    {
        SetUIActive(true);

        string fileName = (_saveFileName.text == "" ? _selectedSaveFileName : _saveFileName.text);

        LevelEditorSaveLoad.SaveLevel(_fileLocation, fileName);

        LevelBuilderUIWindow.OpenWindow();
        Close();
    }

    #endregion
}
