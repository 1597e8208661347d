using System.Collections;
using UnityEngine;

/// <summary>
/// Holds all the information and handling for controller input to create and move the cursor
/// </summary>
public class PlayerManager : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Static instance of this class
    /// </summary>
    public static PlayerManager Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// The speed of the cursor movement
    /// </summary>
    public float CursorSpeed = 2;

    /// <summary>
    /// The scale of the cursor
    /// </summary>
    public float CursorScale = 1.8f;

    /// <summary>
    /// The position of the cursor when using a controller
    /// </summary>
    public Vector3 ControllerPos = Vector3.zero;

    /// <summary>
    /// The gameobject of the cursor itself
    /// </summary>
    public GameObject Cursor;

    /// <summary>
    /// The name of the gameobject we will spawn the cursor on
    /// </summary>
    public const string SpawnLocation = "Canvas/Dynamic";
    #endregion
    #region Methods
    /// <summary>
    /// Set the instance and start the initialization
    /// </summary>
    void Start()
    {
        // Set the Instance
        Instance = this;

        // Setup runs as a coroutine so it can wait for the spawn parent to exist. Instance is set
        // before that wait, so other scripts can reach this manager before the cursor exists.
        StartCoroutine(Init());
    }

    /// <summary>
    /// Init the function
    /// </summary>
    /// <returns></returns>
    private IEnumerator Init()
    {
        // Find the spawn location
        GameObject spawnLocation = GameObject.Find(SpawnLocation);

        // If the spawn location is null wait a frame and find it again until it is defined
        while (spawnLocation == null)
        {
            // Polls once per frame. If the path never appears, the coroutine keeps waiting and no
            // cursor is ever made.
            yield return null;
            spawnLocation = GameObject.Find(SpawnLocation);
        }

        // Instantiate the cursor on the spawn location
        Cursor = Instantiate(Cursor, spawnLocation.transform);
        // Multiplies the prefab's own scale, so a prefab scale of 1 becomes 1.8.
        Cursor.transform.localScale *= CursorScale;
        CenterCursorOnScreen();

        // Subscribes only once Cursor points at the spawned copy, because
        // ControllerChangedBehavior moves Cursor.
        GameManager.Instance.PlayerInputComponent.ControllerChanged += ControllerChangedBehavior;
        GameManager.Instance.PlayerInputComponent.ControllerMoveHorizontal += ControllerMoveHorizontalChanged;
        GameManager.Instance.PlayerInputComponent.ControllerMoveVertical += ControllerMoveVerticalChanged;

        // Its own canvas, with override sorting at 32767 (the largest sorting order Unity
        // accepts), draws the cursor above the other canvases.
        Canvas cursorCanvas = Cursor.AddComponent<Canvas>();
        if (cursorCanvas != null)
        {
            cursorCanvas.overrideSorting = true;
            cursorCanvas.sortingOrder = 32767;
        }

        // Called once directly because the event only fires when the controller state changes.
        ControllerChangedBehavior();
    }

    /// <summary>
    /// In here we are resetting the Instance value
    /// </summary>
    private void OnDestroy()
    {
        // Reset all instances
        Instance = null;
    }

    void Update()
    {
        if(!Cursor)
        {
            return;
        }

        if(!GameManager.Instance)
        {
            Debug.LogError("GameManager Instance not initiated!");
            return;
        }

        if (GameManager.Instance.HasPlayerInput && !PlayerInput.UsingController)
        {
            Vector3 pos = PlayerInput.GetInputPosition();
            pos.z = 1;
            Cursor.transform.position = pos;
        }

        // If we are using a controller and we are not in a menu we want to move the position
        if (PlayerInput.UsingController && GameManager.Instance.HasPlayerInput)
        {
            Vector3 pos = ControllerPos;
            pos.z = 1;
            Cursor.transform.position = pos;
        }
    }

    public void CenterCursorOnScreen()
    {
        // ControllerPos is in screen pixels; a 1920 by 1080 screen gives (960, 540, 0).
        ControllerPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    private void ControllerChangedBehavior()
    {        
        if (GameManager.Instance.HasPlayerInput && PlayerInput.UsingController)
        {
            Vector3 pos = Vector3.zero;
            pos.z = 1;
            Cursor.transform.localPosition = pos;
            CenterCursorOnScreen();
        }
    }

    private void ControllerMoveHorizontalChanged(float value)
    {
        // Find the position of the axis from the controller and move the ControllerPos according to the position
        // Using the camera speed variable and the time between frames
        ControllerPos.x += (CursorSpeed * value) * Time.deltaTime;
    }

    private void ControllerMoveVerticalChanged(float value)
    {
        // Find the position of the axis from the controller and move the ControllerPos according to the position
        // Using the camera speed variable and the time between frames
        ControllerPos.y += (CursorSpeed * value) * Time.deltaTime;
    }
    #endregion
}
