/*
 * Builds the level editor's menu window, which has new map, load and back buttons. OpenWindow
 * keeps at most one instance in the static ActiveUIWindow. Open finds the buttons by hierarchy
 * path and wires them to their actions and a click sound. Hovering a button swaps its text
 * material and moves the two arrow markers beside it. Every action opens its next screen or starts
 * the editor, then calls Close, which destroys the active instance.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelEditorMenuWindow : UIWindow
{
    Button _newGameButton;
    Button _loadGameButton;
    Button _backButton;
    GameObject _leftArrow;
    GameObject _rightArrow;
    public Material NormalMaterial;
    public Material HighlightMaterial;
    TextMeshProUGUI _versionText;

    public static LevelEditorMenuWindow ActiveUIWindow { get; private set; }

    public const string WindowLocation = "UI/UIWindows/LevelEditorMenuWindow";

    /// <summary>
    /// Closes any instance already open before spawning a new one from Resources, so ActiveUIWindow
    /// always refers to the newest window.
    /// </summary>
    public static LevelEditorMenuWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawnLocation = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<LevelEditorMenuWindow>(WindowLocation), spawnLocation.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _newGameButton = transform.Find("LayoutGroup/NewGameButton").GetComponent<Button>();
        _newGameButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _newGameButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        // Each button's action listener is added before the sound listener, so the action runs
        // first. The sound still plays after Close, because Unity delays Destroy until the end of
        // the frame.
        _newGameButton.onClick.AddListener(OpenNewMap);
        _newGameButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _loadGameButton = transform.Find("LayoutGroup/LoadButton").GetComponent<Button>();
        _loadGameButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _loadGameButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _loadGameButton.onClick.AddListener(OpenLoadWindow);
        _loadGameButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _backButton = transform.Find("LayoutGroup/BackButton").GetComponent<Button>();
        _backButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _backButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _backButton.onClick.AddListener(ReturnToMainMenu);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _leftArrow = transform.Find("ArrowL").gameObject;
        _rightArrow = transform.Find("ArrowR").gameObject;
        _leftArrow.SetActive(false);
        _rightArrow.SetActive(false);

        _versionText = StaticFunctions.FindDeepChild(transform, "VersionText").GetComponent<TextMeshProUGUI>();
        if (_versionText)
        {
            _versionText.text = Application.version;
        }

        // Open ends by selecting the new map button, so keyboard or gamepad navigation has a
        // starting point.
        StartCoroutine(delayedSelection());
    }

    IEnumerator delayedSelection()
    {
        // Waiting until the end of the frame puts the selection after this frame's UI setup,
        // rather than during Open.
        yield return new WaitForEndOfFrame();

        EventSystem.current.SetSelectedGameObject(_newGameButton.gameObject);
    }

    /// <summary>
    /// Only the y of the hovered button is copied, so each arrow keeps its own x. Assigning a
    /// Vector2 also sets the arrow's z to 0.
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
    /// Destroys the static active instance, not necessarily this one. A destroyed Unity object then
    /// tests false, so a later OpenWindow skips its Close call.
    /// </summary>
    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public void OpenNewMap()
    {
        // Clearing the level name, folder and data makes the editor start on an unsaved blank map.
        GameManager.Instance.CurrentLevelName = "";
        GameManager.Instance.FolderLocation = "";
        GameManager.Instance.CurrentLevelData = null;
        GameManager.Instance.CanSaveRemote = true;
        SelectedObject.CurrentObjectCount = 0;

        GameManager.Instance.ResetAutoSaveTimer();

        // The coroutine runs on GameManager because coroutines started on this window would stop
        // when Close destroys it.
        GameManager.Instance.StartCoroutine(GameManager.Instance.StartEditorMode());
        // Moves the camera to the origin in x and y and keeps its current z, so the view depth
        // stays the same.
        CameraMovement.Instance.SetCameraPosition(new Vector3(0, 0, Camera.main.gameObject.transform.position.z), true);

        Close();
    }

    public void ReturnToMainMenu()
    {
        MainMenuUIWindow.OpenWindow();
        Close();

    }

    public void OpenLoadWindow()
    {
        LoadUIWindow.OpenWindow();
        Close();
    }
}
