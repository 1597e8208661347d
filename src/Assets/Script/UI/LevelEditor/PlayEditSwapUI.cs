/*
 * Holds the play/edit toggle button in the level editor. OpenWindow replaces any existing instance
 * with a fresh prefab under the canvas. Start wires up the button and the controller menu events,
 * and OnDestroy unhooks them. Each frame, the first child is shown only while a level is being
 * played. Pressing the button while playing resets the scene and returns to the editor; otherwise
 * it clears saved progress for the level and starts play mode.
 */
#region

using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class PlayEditSwapUI : MonoBehaviour
{
    public const string SpawnLocation = "Canvas/SafeArea";
    public const string WindowLocation = "UI/LevelEditorUI/PlayEditSwapUI";

    private Button _button;
    private Text _text;

    public static PlayEditSwapUI ActiveUIWindow { get; private set; }

    /// <summary>
    /// The SafeArea object must exist, because its transform becomes the parent of the new window.
    /// </summary>
    public static void OpenWindow()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }

        GameObject spawnLocation = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<PlayEditSwapUI>(WindowLocation), spawnLocation.transform);
    }

    public void OnDestroy()
    {
        if (GameManager.Instance.HasPlayerInput)
        {
            GameManager.Instance.PlayerInputComponent.ClickMenuActivationRight -= BackToSelectionRight;
            GameManager.Instance.PlayerInputComponent.ClickMenuDeactivation -= GoToFreeMode;
            GameManager.Instance.PlayerInputComponent.ControllerChanged -= GoToFreeMode;
        }
    }

    /// <summary>
    /// Destroys the registered active window, which need not be this instance.
    /// </summary>
    public void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    private void Start()
    {
        _button = GetComponentInChildren<Button>();
        LevelBuilderUIWindow.AddTooltipToButton(_button.gameObject, "EDIT", true, false, "InGame", false);
        _button.onClick.AddListener(OnButtonPressed);
        _button.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        if (GameManager.Instance.HasPlayerInput)
        {
            GameManager.Instance.PlayerInputComponent.ClickMenuActivationRight += BackToSelectionRight;
            GameManager.Instance.PlayerInputComponent.ClickMenuDeactivation += GoToFreeMode;
            GameManager.Instance.PlayerInputComponent.ControllerChanged += GoToFreeMode;
        }
    }

    /// <summary>
    /// Keeps child 0 visible only while IsPlaying is true, calling SetActive only when the state
    /// differs.
    /// </summary>
    private void Update()
    {
        if(!GameManager.Instance.IsPlaying && ActiveUIWindow.transform.GetChild(0).gameObject.activeSelf)
        {
            ActiveUIWindow.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }

        if(GameManager.Instance.IsPlaying && !ActiveUIWindow.transform.GetChild(0).gameObject.activeSelf)
        {
            ActiveUIWindow.gameObject.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Characters return to their initial locations, and objects and animations to their start
    /// state, before the editor opens. IsPlaying is cleared before PlayBackgroundMusic, which reads
    /// that flag to pick the track.
    /// </summary>
    public void StartEditMode()
    {
        foreach (CharacterMovebehaviour character in CharacterMovebehaviour.Characters)
        {
            character.ResetToInitialLocation();
        }
        foreach (UniqueIdentificationComponent uniqueItem in UniqueIdentificationComponent.AllUniqueObjects)
        {
            if (uniqueItem.GetComponent<InteractableObject>())
            {
                uniqueItem.GetComponent<InteractableObject>().ResetToStart();
            }
            if (uniqueItem.GetComponent<AnimationHandler>())
            {
                uniqueItem.GetComponent<AnimationHandler>().ResetAnimation();
            }
        }
        GameManager.Instance.OpenEditorMode();
        GameManager.Instance.IsPlaying = false;
        SoundManager.Instance.PlayBackgroundMusic();
    }

    public void OnButtonPressed()
    {
        if (GameManager.Instance.IsPlaying)
        {
            StartEditMode();
            return;
        }
        StartCoroutine(OpenObjectiveUI());
    }

    /// <summary>
    /// Saved progress for the current level is cleared and play mode is fully started before the
    /// objective window is closed.
    /// </summary>
    private IEnumerator OpenObjectiveUI(bool openObjectiveUI = false)
    {
        yield return ObjectivesSaveLoad.ClearCurrentLevelProgress(GameManager.Instance.CurrentLevelName, null, false);
        yield return GameManager.Instance.StartPlayMode(GameManager.Instance.CurrentLevelData, GameManager.Instance.CurrentLevelName, true);
        ObjectiveUI.ActiveUIWindow.Close();

        yield return null;

        if (openObjectiveUI)
        {
            ObjectiveUI.CreateUI();
        }
    }

    /// <summary>
    /// Gives controller focus to this button, but only while the objective window is visible.
    /// </summary>
    public void BackToSelectionRight()
    {
        if (ObjectiveUI.ActiveUIWindow != null && ObjectiveUI.ActiveUIWindow.gameObject.activeSelf)
        {
            PlayerInput.StartMenuBehaviorController = true;
            EventSystem.current.SetSelectedGameObject(_button.gameObject);
        }
    }

    public void GoToFreeMode()
    {
        PlayerInput.StartMenuBehaviorController = false;
        EventSystem.current.SetSelectedGameObject(null);
    }
}
