using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The choice of story: a DlcStoryButton for the base game's story and one for each DLC story (each opens its story's
/// map selection, or asks to buy a locked DLC), and Back to the main menu.
/// </summary>
public class StorySelectionUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/StorySelectionWindow";

    private Button _backButton;

    public static StorySelectionUIWindow ActiveUIWindow { get; private set; }

    public static StorySelectionUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<StorySelectionUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _backButton = transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(BackToMainMenu);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        EventSystem.current.SetSelectedGameObject(GetComponentInChildren<DlcStoryButton>().gameObject);
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    public void BackToMainMenu()
    {
        MainMenuUIWindow.OpenWindow();
        Close();
    }
}
