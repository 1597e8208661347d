/*
 * Shows a tutorial panel that closes on any controller button press and keeps UI focus on its back
 * button. OpenWindow closes any existing instance, then loads the prefab from Resources under the
 * canvas named by SpawnLocation. Close puts the game mode back to CreateMode before destroying the
 * tracked instance.
 */
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class EditorTutorialWindow : UIWindow
{
    public GameObject SearchBarTutorialObject;

    public const string WindowLocation = "UI/UIWindows/EditorTutorialWindow";

    public static EditorTutorialWindow ActiveUIWindow { get; private set; }

    private Button _backButton;

    public static EditorTutorialWindow OpenWindow()
    {
        // Closing the previous window first means only the newest copy is tracked in
        // ActiveUIWindow.
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<EditorTutorialWindow>(WindowLocation), canvasGameObject.transform);

        return ActiveUIWindow;
    }

    public override void Start()
    {
        base.Start();
    }
    
    public void Update()
    {
        // A button press on any Rewired controller closes the window, with no check of which
        // button it was.
        if (ReInput.controllers.GetAnyButtonDown())
        {
            Close();
        }

        // Focus is forced back to the back button every frame, so navigation can't move it
        // elsewhere; _backButton is assigned in Open, so this depends on Open having run.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject !=
            _backButton.gameObject)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_backButton.gameObject);
        }
    }

    public override void Open()
    {
        base.Open();
        _backButton = transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(Close);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_backButton.gameObject);
    }

    public override void Close()
    {
        // The mode is reset even when there is no active instance to destroy.
        GameManager.CurrentMode = CurrentState.CreateMode;
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
}
