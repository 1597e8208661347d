/*
 * Controller layout page reached from the general options. OpenWindow keeps one instance under the
 * spawn canvas. Open shows the Xbox page and the Xbox glyph on the back button by default. Both
 * the back button and the Rewired Deselect action open GeneralOptionsUIWindow first and then close
 * this window; only the button plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralControllerUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/GeneralControllerWindow";
    
    public static GeneralControllerUIWindow ActiveUIWindow { get; private set; }

    private Button _backButton;

    public GameObject _xboxPage;
    public GameObject _psPage;
    public GameObject _nintendoPage;
    public GameObject _tvOSPage;

    public static GeneralControllerUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject canvasGameObject = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<GeneralControllerUIWindow>(WindowLocation),
            canvasGameObject.transform);

        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        // Setup only runs when the Xbox, PlayStation and Nintendo pages are assigned; otherwise an
        // error is logged and _backButton stays unset.
        if (_xboxPage != null && _psPage != null && _nintendoPage != null)
        {
            _backButton = StaticFunctions.FindDeepChild(transform, "BackButton").GetComponent<Button>();

            _backButton.gameObject.SetActive(true);

            _backButton.onClick.AddListener(() =>
            {
                GameManager.Instance.PlayButtonClickSound();
                GeneralOptionsUIWindow.OpenWindow();
                Close();
            });

            // The Xbox page is the one shown by default; the other pages are hidden.
            _xboxPage.gameObject.SetActive(true);
            _psPage.gameObject.SetActive(false);
            _tvOSPage.gameObject.SetActive(false);
            _nintendoPage.gameObject.SetActive(false);

            // Only the Xbox glyph under the back button is shown, so it matches the page that is
            // active by default.
            _backButton.transform.Find("XBOX").gameObject.SetActive(true);
            _backButton.transform.Find("PS4").gameObject.SetActive(false);
            _backButton.transform.Find("Switch").gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("Wrong setup for controller page: GeneralControllerUIWindow");
        }
    }

    private void Update()
    {
        // Deselect does the same as the back button, except that it plays no click sound.
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
        {
            GeneralOptionsUIWindow.OpenWindow();
            Close();
        }
    }
    
    public override void Close()
    {
        // Destroys the statically tracked instance rather than referring to this object directly.
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
}
