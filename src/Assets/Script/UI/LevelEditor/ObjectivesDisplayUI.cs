/*
 * Shows, in the level editor, a scrollable grid of buttons, one for each unique object that is an
 * objective to find and is not deleted. One instance is tracked in a static property: CreateUI
 * destroys any existing instance and spawns the prefab under the canvas, then Start caches child
 * transforms, builds the buttons and applies the saved visibility setting. Pressing a button moves
 * the camera to that object and shows a temporary marker that follows it.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
///     Class responsible for the objectives overview in the Editor UI
/// </summary>
public class ObjectivesDisplayUI : MonoBehaviour
{
    public const string SpawnLocation = "Canvas/SafeArea";
    public const string WindowLocation = "UI/LevelEditorUI/ObjectiveDisplayUI";
    private GameObject _buttonExample;
    private Transform _parentObject;

    private GameObject _foundEffect;
    private GameObject _lastPressedObject;
    /// <summary>
    /// Serves both as the lockout for repeat presses on the same object and as the marker's
    /// lifetime.
    /// </summary>
    private const float TIME_BETWEEN_PRESSES = 2.5f;
    /// <summary>
    /// Stores an absolute Time.time deadline, not a countdown.
    /// </summary>
    private float _timeUntilNewPress;
    private GameObject _backgroundImage;

    private List<GameObject> _buttonList = new List<GameObject>();

    private GameObject _content;

    /// <summary>
    ///     The UI that is currently active.
    /// </summary>
    public static ObjectivesDisplayUI ActiveUIWindow { get; private set; }

    /// <summary>
    ///     Creates the objectives UI, replacing one that is already present
    /// </summary>
    public static void CreateUI()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }

        GameObject spawnLocation = GameObject.Find(SpawnLocation);

        ActiveUIWindow = Instantiate(Resources.Load<ObjectivesDisplayUI>(WindowLocation), spawnLocation.transform);
    }

    private void Start()
    {
        // Set again here so instances placed without CreateUI are also tracked.
        ActiveUIWindow = this;

        _parentObject = transform.Find("BackgroundImage/Scroll View/Viewport/Content");
        _buttonExample = _parentObject.Find("ObjectiveButtonExample").gameObject;
        // ActiveUIWindow is this instance at this point.
        _backgroundImage = ActiveUIWindow.transform.Find("BackgroundImage").gameObject;

        UpdateObjectives();

        ToggleVisibility(GameManager.LevelBuilderSettings.ObjectivesVisible);
    }

    public void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public bool MaxObjectiveAmountReached()
    {
        // Counts the buttons currently built, so it only reflects the level after UpdateObjectives
        // has run.
        return _buttonList.Count >= ObjectiveManager.MAX_OBJECTIVE_COUNT;
    }

    private void ClearOldObjectives()
    {
        for (int i = _buttonList.Count - 1; i >= 0; i--)
        {
            Destroy(_buttonList[i].gameObject);
        }
        _buttonList.Clear();
    }

    public void UpdateObjectives()
    {
        // Rebuilds from scratch, so repeated calls never duplicate buttons.
        ClearOldObjectives();
        foreach (UniqueIdentificationComponent uniqueItem in UniqueIdentificationComponent.AllUniqueObjects)
        {
            if (uniqueItem.GetComponent<InteractableObject>() && uniqueItem.GetComponent<InteractableObject>().IsObjectiveToFind && !uniqueItem.GetComponent<UniqueIdentificationComponent>().IsDeleted)
            {
                AddButton(uniqueItem);
            }
        }

        // Sizes the content for rows of four. For a 100-high button: 0 to 3 buttons give
        // (100+10)*1 = 110, and 4 buttons give 4/4+1 = 2 rows = 220.
        _parentObject.GetComponent<RectTransform>().sizeDelta = new Vector2(_parentObject.GetComponent<RectTransform>().sizeDelta.x, (_buttonExample.GetComponent<RectTransform>().sizeDelta.y + 10) * (_buttonList.Count / 4 + 1));
    }

    private void AddButton(UniqueIdentificationComponent obj)
    {
        GameObject newButton = Instantiate(_buttonExample, _parentObject);
        // Activates the clone whatever the template's own active state.
        newButton.SetActive(true);

        Image image = newButton.GetComponent<Image>();

        if (image)
        {
            image.sprite = obj.UIImage;
        }

        Button button = newButton.GetComponentInChildren<Button>();

        // No click handler is attached when GameManager.Instance is absent.
        if (button && GameManager.Instance)
        {
            // The lambda captures obj, so each button targets its own object.
            button.onClick.AddListener(delegate ()
            {
                OnButtonPressed(obj.gameObject);
                GameManager.Instance.PlayButtonClickSound();
            });
        }
        _buttonList.Add(newButton);
    }

    private void OnButtonPressed(GameObject obj)
    {
        // Presses on a different object are always accepted. The same object is ignored until the
        // deadline passes.
        if (_lastPressedObject == obj && _timeUntilNewPress > Time.time)
        {
            return;
        }

        // Only one marker exists at a time.
        if (_foundEffect)
        {
            Destroy(_foundEffect.gameObject);
        }
        _timeUntilNewPress = TIME_BETWEEN_PRESSES + Time.time;
        _lastPressedObject = obj;

        GameObject foundObject = Resources.Load<GameObject>("UI/UI_Found");
        Transform canvas = GameObject.Find("Canvas/Dynamic")?.transform;

        if (foundObject && canvas)
        {
            _foundEffect = Instantiate(foundObject, canvas);
            if (_foundEffect)
            {
                _foundEffect.GetComponent<PlaceUIItemAtObjectLocation>().ObjectToFollow = obj.gameObject;
            }
        }

        CameraMovement.Instance?.SetCameraPosition(obj.transform.position, false);

        // Destroys the marker after the same 2.5 seconds as the lockout.
        Destroy(_foundEffect?.gameObject, TIME_BETWEEN_PRESSES);
    }

    public void ToggleVisibility(bool show)
    {
        if (_backgroundImage)
        {
            _backgroundImage.SetActive(show);

            if (LevelBuilderUIWindow.ActiveUIWindow)
            {
                // Passes the actual active state so the editor's objective toggle stays in sync.
                LevelBuilderUIWindow.ActiveUIWindow.ToggleObjectiveButton(_backgroundImage.activeSelf);
            }
        }
    }
}
