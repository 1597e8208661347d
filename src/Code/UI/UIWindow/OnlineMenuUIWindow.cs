/*
 * Presents the online menu, a window whose three buttons lead to the online map list, the player's
 * own maps, or back to the main menu. OpenWindow closes any current instance, loads the prefab
 * from Resources under the spawn parent and stores it in the static ActiveUIWindow. Open then
 * looks up and wires the buttons and the two arrow markers, and it has to run before any hover
 * event arrives, because the hover handlers use those arrows. Hovering a button swaps its text
 * material and moves both arrows to its height. The two map buttons run coroutines that connect
 * online before opening the next window and closing this one.
 */
using System;
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class OnlineMenuUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/OnlineMenuUIWindow";

    private Button _onlineMapsButton;
    private Button _myMapsButton;
    private Button _backButton;
    private GameObject _leftArrow;
    private GameObject _rightArrow;
    private TextMeshProUGUI _versionText;

    public Material NormalMaterial;
    public Material HighlightMaterial;

    /// <summary>
    /// Holds the instance OpenWindow last created; Close destroys the object this points to.
    /// </summary>
    public static OnlineMenuUIWindow ActiveUIWindow { get; private set; }

    /// <summary>
    /// Closes any previous instance first, so only one menu created through this method is live at
    /// a time.
    /// </summary>
    public static OnlineMenuUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }
        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<OnlineMenuUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();
        _onlineMapsButton = transform.Find("LayoutGroup/OnlineButton").GetComponent<Button>();
        // Every button gets the same hover pair, so a single set of arrows follows whichever
        // button is under the pointer.
        _onlineMapsButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _onlineMapsButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        // The coroutine is started on this window, so Unity stops it if this object is destroyed
        // before it finishes.
        _onlineMapsButton.onClick.AddListener(() => StartCoroutine(OpenOnlineMapsWindow()));
        _onlineMapsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _myMapsButton = transform.Find("LayoutGroup/MyMapsButton").GetComponent<Button>();
        _myMapsButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _myMapsButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _myMapsButton.onClick.AddListener(() => StartCoroutine(OpenMyMapsWindow()));
        _myMapsButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _backButton = transform.Find("LayoutGroup/BackButton").GetComponent<Button>();
        _backButton.GetComponent<ButtonHighlight>().OnPointerEntered += PointerEntered;
        _backButton.GetComponent<ButtonHighlight>().OnPointerExited += PointerExited;
        _backButton.onClick.AddListener(BackToMainMenu);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _leftArrow = transform.Find("ArrowL").gameObject;
        _rightArrow = transform.Find("ArrowR").gameObject;
        // The arrows stay hidden until a button is hovered.
        _leftArrow.SetActive(false);
        _rightArrow.SetActive(false);

        _versionText = StaticFunctions.FindDeepChild(transform, "VersionText").GetComponent<TextMeshProUGUI>();
        // The version label is written only when a TextMeshProUGUI was found on the child.
        if (_versionText)
        {
            _versionText.text = Application.version;
        }

        // Preselects the online maps button so keyboard or controller navigation starts there.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_onlineMapsButton.gameObject);
    }

    private void PointerEntered(GameObject obj)
    {
        obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().fontSharedMaterial = HighlightMaterial;
        _leftArrow.SetActive(true);
        _rightArrow.SetActive(true);
        // Only the y coordinate comes from the hovered button, and each arrow keeps its own x. For
        // example, a button at y 120 moves arrows at x 40 and x 600 to (40,120) and (600,120).
        _rightArrow.transform.position = new Vector2(_rightArrow.transform.position.x, obj.transform.position.y);
        _leftArrow.transform.position = new Vector2(_leftArrow.transform.position.x, obj.transform.position.y);
    }
    
    private void PointerExited(GameObject obj)
    {
        // Restores the normal material and hides both arrows; the next hover places them again.
        obj.transform.Find("Text").GetComponent<TextMeshProUGUI>().fontSharedMaterial = NormalMaterial;
        _leftArrow.SetActive(false);
        _rightArrow.SetActive(false);
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    private IEnumerator OpenOnlineMapsWindow()
    {
        // Connects, then lets 15 frames pass before signing in; each yield return null waits one
        // frame.
        yield return GameManager.Instance.ConnectOnline(false);
        for (int i = 0; i < 15; i++)
        {
            yield return null;
        }
        yield return DBManager.SigninPlayer(false);
        // The next window is opened before this one is destroyed.
        EditorLevelSelectionUIWindow.OpenWindow();
        Close();
    }
    
    public IEnumerator OpenMyMapsWindow()
    {
        yield return GameManager.Instance.ConnectOnline(false);
        // If the state is not Online, an error window with an empty callback is shown, the loading
        // screen is closed and this menu stays open.
        if (GameManager.Instance.CurrentNetworkState != OnlineState.Online)
        {
            GameManager.CreateErrorWindow(() =>
            {

            }, "UNABLE_TO_CONNECT_TEXT", "ERROR_TITLE_TEXT");
            LoadingScreenUIWindow.ActiveUIWindow.Close();            
            yield break;
        }
        
        MyMapsUIWindow.OpenWindow();
        Close();
    }

    public void BackToMainMenu()
    {
        MainMenuUIWindow.OpenWindow();
        Close();
    }
}
