using System.Collections;
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Reads the Rewired player each frame and raises delegate callbacks. The static flags are shared
/// with other systems.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    #region Static Properties
    
    /// <summary>
    /// Set from the last active Rewired controller being a Joystick. It gates mouse-only and
    /// controller-only paths throughout the game.
    /// </summary>
    public static bool UsingController = false;

    public static bool CameraLocked = false;

    public static bool IsMovingCamera = false;

    public static bool IsZoomingCamera = false;

    /// <summary>
    /// Captured before ClickMenuDeactivation runs, because the handler may change it.
    /// </summary>
    public static bool StartMenuBehaviorController = true;

    private enum Direction
    {
        UP = 1,
        DOWN = 2,
        LEFT = 3,
        RIGHT = 4
    }

    #endregion

    #region Properties

    /// <summary>
    /// Callbacks are multicast delegates that subscribers add with +=. Invoking one with no
    /// subscriber throws, so most calls check for null first.
    /// </summary>
    public delegate void OnButtonPressed();

    public OnButtonPressed ClickDragButtonPressed
    {
        get;
        set;
    }

    public OnButtonPressed ClickDragButtonReleased
    {
        get;
        set;
    }
    
    public OnButtonPressed ClickScaleUp
    {
        get;
        set;
    }

    public OnButtonPressed ClickScaleDown
    {
        get;
        set;
    }

    public OnButtonPressed ClickScaleUpRelease
    {
        get;
        set;
    }

    public OnButtonPressed ClickScaleDownRelease
    {
        get;
        set;
    }

    public OnButtonPressed ClickUndo
    {
        get;
        set;
    }

    public OnButtonPressed ClickRedo
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuActivationLeft
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuActivationRight
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuActivationBottom
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuActivationTop
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuCycle
    {
        get;
        set;
    }

    public OnButtonPressed ClickMenuDeactivation
    {
        get;
        set;
    }

    public OnButtonPressed ClickDelete
    {
        get;
        set;
    }

    public OnButtonPressed ClickCopy
    {
        get;
        set;
    }

    public OnButtonPressed ClickPaste
    {
        get;
        set;
    }

    public OnButtonPressed ClickCopyPaste
    {
        get;
        set;
    }

    public OnButtonPressed ClickDeSelect
    {
        get;
        set;
    }

    public OnButtonPressed ClickMultiSelect
    {
        get;
        set;
    }

    public OnButtonPressed ClickMultiPaste
    {
        get;
        set;
    }

    public OnButtonPressed ClickFlip
    {
        get;
        set;
    }

    /// <summary>
    /// MiddleMouseButtonDown/Up, CameraStopMoveHorizontal/Vertical and CameraMoveZoom are invoked
    /// without a null check. They need a subscriber, such as CameraMovement.Start, before Update
    /// reaches them.
    /// </summary>
    public OnButtonPressed MiddleMouseButtonDown
    {
        get;
        set;
    }

    public delegate void OnButtonReleased();

    public OnButtonReleased MiddleMouseButtonUp
    {
        get;
        set;
    }

    public delegate void OnAxisMoved(float axisValue);

    public OnAxisMoved CameraMoveHorizontal
    {
        get;
        set;
    }

    public OnButtonReleased CameraStopMoveHorizontal
    {
        get;
        set;
    }

    public OnButtonReleased CameraStopMoveVertical
    {
        get;
        set;
    }

    public OnAxisMoved CameraMoveVertical
    {
        get;
        set;
    }
    
    public OnAxisMoved ControllerMoveHorizontal
    {
        get;
        set;
    }

    public OnAxisMoved ControllerMoveVertical
    {
        get;
        set;
    }

    public OnButtonReleased ControllerStopMoveHorizontal
    {
        get;
        set;
    }

    public OnButtonReleased ControllerStopMoveVertical
    {
        get;
        set;
    }

    public OnButtonPressed SimpleCameraMovement
    {
        get;
        set;
    }

    public OnAxisMoved CameraMoveZoom
    {
        get;
        set;
    }

    public OnControllerChanged ControllerChanged
    {
        get;
        set;
    }

    private bool _oldControllerValue = false;

    public delegate void OnControllerChanged();

    public OnButtonPressed OpenMenu
    {
        get;
        set;
    }

    public OnButtonPressed OpenPauseMenu
    {
        get;
        set;
    }

    /// <summary>
    /// These names must match the action names defined in Rewired.
    /// </summary>
    public static string MENU_HORIZONTAL_INPUT = "MenuHorizontal";

    public static string MENU_VERTICAL_INPUT = "MenuVertical";

    public static string MENU_UP_INPUT = "MenuUp";

    public static string MENU_DOWN_INPUT = "MenuDown";

    public static string MENU_LEFT_INPUT = "MenuLeft";

    public static string MENU_RIGHT_INPUT = "MenuRight";

    public static string MENU_CONFIRM_INPUT = "MenuConfirm";

    public static string SLIDER_HORIZONTAL_INPUT = "SliderHorizontal";

    public static string MENU_BACK_INPUT = "MenuBack";
    
    #endregion

    #region Mono Methods

    // Use this for initialization
    void Start ()
    {
        Debug.Log("InputManager start");

        CheckIfUsingController();

        // Baseline for the comparison, so ControllerChanged fires only on a real switch.
        _oldControllerValue = UsingController;
    }

    // Update is called once per frame
    void Update ()
    {
        if(SplashScreenManager.Instance || LoadingScreenUIWindow.ActiveUIWindow)
        {
            // We dont want to update the input when we are in the splah and loading screen
            return;
        }

        // While a modal window is open, only controller detection and UI navigation run.
        if(GameManager.ErrorWindow != null || GameManager.ConfirmationWindow != null || GameManager.InputWindow)
        {
            CheckIfUsingController();

            NavigationController();

            return;
        }

        // We have to check if RewiredPlayer in GameManager is null to prevent errors.
        if(GameManager.Instance.RewiredPlayer == null)
        {
            return;
        }

        // If the player was in a menu, the rest of the frame is skipped so the same press does not
        // also act on the game.
        if(GameManager.Instance.RewiredPlayer.GetButtonDown("BackToGame"))
        {
            if(ClickMenuDeactivation != null)
            {
                bool isInMenu = StartMenuBehaviorController;

                ClickMenuDeactivation();

                if (isInMenu)
                {
                    return;
                }
            }
        }

        // The else-if means one press opens at most one menu: the main menu in MainMenu mode, the
        // pause menu otherwise.
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("OpenMenu") && OpenMenu != null && GameManager.CurrentMode == CurrentState.MainMenu)
        {
            OpenMenu();
        }
        else if (GameManager.Instance.RewiredPlayer.GetButtonDown("OpenPauseMenu") && OpenPauseMenu != null && GameManager.CurrentMode != CurrentState.MainMenu)
        {
            OpenPauseMenu();
        }

        if(!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying)
        {
            if(GameManager.Instance.RewiredPlayer.GetButtonDown("SaveLevel"))
            {
                // Saves only in edit mode and only when both name and folder are set. Returning
                // ends input for that frame.
                if(GameManager.Instance.CurrentLevelName != "" && GameManager.Instance.FolderLocation != "")
                {
                    LevelEditorSaveLoad.SaveLevel(GameManager.Instance.FolderLocation, GameManager.Instance.CurrentLevelName);
                    return;
                }
            }
        }

        // Runs before the menu early-returns below, so button releases are always delivered and a
        // camera drag cannot stay stuck.
        HandleUpInput();

        CheckIfUsingController();

        NavigationController();

        // A controller in a menu, or anyone in the main menu, gets navigation only.
        if ((GameManager.IsInMenu && UsingController) || GameManager.CurrentMode == CurrentState.MainMenu)
        {
            return;
        }

        NormalInput();

        if (GameManager.IsInMenu)
        {
            return;
        }

        EditorInput();

        FingerSupport();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Order matters: the object release is checked before MiddleMouseButtonUp clears
    /// HasDraggedCamera. Swapped, releasing a camera drag would also drop an object.
    /// </summary>
    public void HandleUpInput()
    {
        // Drag Object Up
        if (GameManager.Instance.RewiredPlayer.GetButtonUp("ClickAndDrag"))
        {
            if(ClickDragButtonReleased != null && !CameraMovement.Instance.HasDraggedCamera)
            {
                ClickDragButtonReleased();
            }
        }

        // Check for camera up
        // If it is up then invoke the camera up event
        if(GameManager.Instance.RewiredPlayer.GetButtonUp("ClickAndDrag") || GameManager.Instance.RewiredPlayer.GetButtonUp("Deselect"))
        {
            MiddleMouseButtonUp();
        }

        // If it is up then invoke the camera up event
        if(GameManager.Instance.RewiredPlayer.GetButtonUp("MiddleMouseDown"))
        {
            MiddleMouseButtonUp();
        }
    }

    /// <summary>
    /// Contains all the normal input for a player
    /// </summary>
    private void NormalInput()
    {
        // If we are not using a controller we have to do a check if the mouse position is on the game and isn't in a menu
        if (!UsingController)
        {
            Rect viewportRect = new Rect(0, 0, Screen.width, Screen.height);

            if (!viewportRect.Contains(GetInputPosition()) || !GameManager.GameIsFocussed || GameManager.IsInMenu || EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
        }
        
        // If the eventsystem isn't null, the current selected object not null and the current input is an input field we return to cancel all the input of the player (except pause).
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())
        {
            return;
        }

        #region Camera Input

        // Check for horizontal axis on the camera
        // If it is not 0 invoke the camera movement event else we invoke the camera stop movement event
        if ((GameManager.Instance.RewiredPlayer.GetAxis("CameraHorizontal") > 0.1f || GameManager.Instance.RewiredPlayer.GetAxis("CameraHorizontal") < -0.1f)
            && CameraMoveHorizontal != null && GameManager.ErrorWindow == null && GameManager.InputWindow == null && GameManager.ConfirmationWindow == null && !CameraLocked)
        {
            CameraMoveHorizontal(GameManager.Instance.RewiredPlayer.GetAxis("CameraHorizontal"));
        }
        else
        {
            CameraStopMoveHorizontal();
        }

        // Check for vertical axis on the camera
        // If it is not 0 invoke the camera movement event else we invoke the camera stop movement event
        if ((GameManager.Instance.RewiredPlayer.GetAxis("CameraVertical") > 0.1f || GameManager.Instance.RewiredPlayer.GetAxis("CameraVertical") < -0.1f)
            && CameraMoveVertical != null && GameManager.ErrorWindow == null && GameManager.InputWindow == null && GameManager.ConfirmationWindow == null && !CameraLocked)
        {
            CameraMoveVertical(GameManager.Instance.RewiredPlayer.GetAxis("CameraVertical"));
        }
        else
        {
            CameraStopMoveVertical();
        }

        #endregion
        #region Controller input

        // Controller input
        if (UsingController)
        {
            // Check for horizontal axis on the camera
            // If it is not 0 invoke the camera movement event else we invoke the camera stop movement event
            if (GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveHorizontal") > 0.1f || GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveHorizontal") < -0.1f)
            {
                if (ControllerMoveHorizontal != null  && GameManager.ErrorWindow == null && GameManager.InputWindow == null && GameManager.ConfirmationWindow == null)
                {
                    ControllerMoveHorizontal(GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveHorizontal"));
                }
            }
        }

        // Controller input
        if (UsingController)
        {
            // Check for vertical axis on the camera
            // If it is not 0 invoke the camera movement event else we invoke the camera stop movement event
            if (GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveVertical") > 0.1f || GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveVertical") < -0.1f)
            {
                if (ControllerMoveVertical != null && GameManager.ErrorWindow == null && GameManager.InputWindow == null && GameManager.ConfirmationWindow == null)
                {
                    ControllerMoveVertical(GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveVertical"));
                }
            }
        }
        #endregion
        #region Camera Zoom

        // Check for the axis on the camera zoom
        // If it is not 0 then invoke the camera zoom event
        if (GameManager.Instance.RewiredPlayer.GetAxis("CameraZoom") > 0.1f || GameManager.Instance.RewiredPlayer.GetAxis("CameraZoom") < -0.1f)
        {
            if (CameraMoveZoom != null)
            {
                CameraMoveZoom(GameManager.Instance.RewiredPlayer.GetAxis("CameraZoom"));
            }
        }

        #endregion
        #region Mouse input

        // If we are not using a controller, or no level builder menu is open, we allow the dragging behaviour
        if (!UsingController || LevelBuilderUIWindow.ActiveUIWindow == null || LevelBuilderUIWindow.CurrentMenuState == BuilderMenuState.None)        
        {
            // Check for clickAndDrag down
            // if it is down then invoke the drag and drop event
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("ClickAndDrag"))
            {
                if(ClickDragButtonPressed != null)
                {
                    // Priority is MultiSelect held, then LeftShift, then a plain drag, and only
                    // one fires. None fire unless ClickDragButtonPressed has a subscriber.
                    if (GameManager.Instance.RewiredPlayer.GetButton("MultiSelect") && ClickMultiSelect != null)
                    {
                        ClickMultiSelect();
                    }
                    else if (Input.GetKey(KeyCode.LeftShift) && ClickMultiPaste != null)
                    {
                        ClickMultiPaste();
                    }
                    else
                    {
                        ClickDragButtonPressed();
                    }
                }
            }
        }

        // Check if Flip button is pressed
        if(GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
        {
            if(ClickFlip != null)
            {
                ClickFlip();
            }
        }

        #endregion
        #region Buttons

        // Controller only button behaviours
        if (UsingController && LevelBuilderUIWindow.CurrentMenuState == BuilderMenuState.None)
        {
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("MenuActivationBottom"))
            {
                if (ClickMenuActivationBottom != null)
                {
                    ClickMenuActivationBottom();
                }
            }
            
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("MenuActivationTop"))
            {
                if (ClickMenuActivationTop != null)
                {
                    ClickMenuActivationTop();
                }
            }
            
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("MenuActivationLeft"))
            {
                if (ClickMenuActivationLeft != null)
                {
                    ClickMenuActivationLeft();
                }
            }

            if (GameManager.Instance.RewiredPlayer.GetButtonDown("MenuActivationRight"))
            {
                if (ClickMenuActivationRight != null)
                {
                    ClickMenuActivationRight();
                }
            }
        }

        // Check if deselect button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
        {
            if(ClickDeSelect != null)
            {
                ClickDeSelect();
            }
        }

        if (GameManager.CurrentMode == CurrentState.MainMenu)
        {
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("ClickAndDrag"))
            {
                if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying || LevelEditorPlayer.CheckHittingFirstObjectIsGround())
                {
                    MiddleMouseButtonDown();
                }
            }
        }
       
        // Check if middle mouse is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("MiddleMouseDown") || (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect")))
        {
            MiddleMouseButtonDown();
        }

        #endregion
    }

    /// <summary>
    /// All the editor input is here
    /// </summary>
    private void EditorInput()
    {
        if(GameManager.IsInMenu)
        {
            return;
        }

        // We don't want any input when we are playing.
        if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
        {
            return;
        }

        // If we are not using a controller we have to do a check if the mouse position is on the game and isn't in a menu
        if (!UsingController)
        {
            Rect viewportRect = new Rect(0, 0, Screen.width, Screen.height);

            if (!viewportRect.Contains(GetInputPosition()) || !GameManager.GameIsFocussed || GameManager.IsInMenu)
            {
                return;
            }
        }
        
        #region Keyboard input

        // Check if undo button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Undo"))
        {
            if(ClickUndo != null)
            {
                ClickUndo();
            }
        }

        // Check if redo button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Redo"))
        {
            if (ClickRedo != null)
            {
                ClickRedo();
            }
        }

        // Check if delete button is pressed
        if(GameManager.Instance.RewiredPlayer.GetButtonDown("Delete"))
        {
            if(ClickDelete != null)
            {
                ClickDelete();
            }
        }

        // Check if copy button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Copy"))
        {
            if(ClickCopy != null)
            {
                ClickCopy();
            }
        }

        // Check if paste button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("Paste"))
        {
            if(ClickPaste != null)
            {
                ClickPaste();
            }
        }

        // Check if copy paste button is pressed
        if (GameManager.Instance.RewiredPlayer.GetButtonDown("CopyPaste"))
        {
            if (ClickCopyPaste != null)
            {
                ClickCopyPaste();
            }
        }
        #endregion
    }

    /// <summary>
    /// In here we check it the current input is from a controller or not
    /// Using the last active controller and it's type
    /// </summary>
    private void CheckIfUsingController()
    {
        if(GameManager.Instance.RewiredPlayer != null)
        {
            if (GameManager.Instance.RewiredPlayer.controllers != null)
            {
                if(GameManager.Instance.RewiredPlayer.controllers.GetLastActiveController() != null)
                {
                    UsingController = GameManager.Instance.RewiredPlayer.controllers.GetLastActiveController().type == ControllerType.Joystick;                    
                    
                    // _oldControllerValue is updated only when a subscriber exists, so a change is
                    // reported once someone listens.
                    if(_oldControllerValue != UsingController)
                    {
                        if(ControllerChanged != null)
                        {
                            _oldControllerValue = UsingController;
                            Debug.Log("Controller changed invoke!");
                            ControllerChanged();
                        }
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Always the mouse position in screen pixels, with the origin at the bottom left.
    /// </summary>
    public static Vector3 GetInputPosition()
    {
        return Input.mousePosition;
    }

    /// <summary>
    /// Uses only the first touch and returns zero when there are no touches.
    /// </summary>
    public static Vector3 GetDeltaInputPosition()
    {
        if(Input.touchCount > 0)
        {
            return Input.GetTouch(0).deltaPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Negative because it is compared with _firstTouchTime - Time.time, which is minus the time
    /// since the touch began.
    /// </summary>
    private const float MINIMUM_WAIT_TIME_FOR_CAM_MOVE = -0.3f;
    private float _firstTouchTime = 0.0f;

    private void FingerSupport()
    {
        // Cleared every frame, so it is true only in frames that reach the two-finger block.
        IsZoomingCamera = false;

        if (GameManager.IsInMenu)
        {
            return;
        }

        if (GeneralOptionsUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if (SaveUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if (EditorLevelSelectionUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if (OnlineMenuUIWindow.ActiveUIWindow != null)
        {
            return;
        }       

        if (MyMapsUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if(MapInformationUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if(LoadUIWindow.ActiveUIWindow != null)
        {
            return;
        }

        if (GameManager.HoveringOverUI)
        {
            return;
        }
        
        // de-selecteer de camera movement als alle vingers van het scherm af zijn
        if (IsMovingCamera && Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                IsMovingCamera = false;
                MiddleMouseButtonUp();

                _firstTouchTime = 0;
            }
        }

        if(IsMovingCamera && Input.touchCount == 0)
        {
            IsMovingCamera = false;
            MiddleMouseButtonUp();            
        }

        // Als we meer dan 1 touch hebben wordt er gedeselecteerd
        if (Input.touchCount > 1)
        {
            Debug.Log("2 fingers on touch, deselecting");

            for(int i = 0; i < LevelEditorPlayer.CurrentSelectedObjects.Count; i++)
            {
                LevelEditorPlayer.CurrentSelectedObjects[i].DeSelect();
            }

            LevelEditorPlayer.CurrentSelectedObjects.Clear();
        }

        // Als we ene object hebben, bekijken we of de dragging moet gebeuren
        if (Input.touchCount == 1)
        {
            // Kijken of het de eerste keer is dat we op het scherm drukken
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // laten we eerst kijken of we in play mode zijn, als dit het geval is moeten we niet kijken naar de hovering over UI of de laatste geselecteerde objects
                // we zullen dan bewegen met de vinger.
                if(GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
                {
                    _firstTouchTime = Time.time;
                    return;
                }
                // Kijken als we hoveren over UI of dat we iets geselecteerd hebben, zal dit de sleepbeweging verhinderen als we op UI klikken.
                else if (GameManager.HoveringOverUI || LevelEditorPlayer.CurrentSelectedObjects != null && LevelEditorPlayer.CurrentSelectedObjects.Count >= 1)
                {
                    // Doe niets
                }
                else
                {
                    _firstTouchTime = Time.time;
                    return;
                }
            }
        }

        // Als er op het scherm gedrukt word kijken we of we moeten camera movement triggeren of dat we willen sleepen
        if (Input.touchCount == 1)
        {
            // Kijken of de vinger over het scherm beweegt
            if(Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Als het verschil tussen de eerste aanraking en nu groter is dan de minimale wachttijd starten we de camera movement
                if (_firstTouchTime - Time.time > MINIMUM_WAIT_TIME_FOR_CAM_MOVE)
                {
                    // Called on every Moved frame inside the 0.3 s window. Each call re-anchors
                    // the drag in BeginCameraDrag.
                    IsMovingCamera = true;
                    MiddleMouseButtonDown();
                }
            }
        }

        // Als we 2 vingers gebruiken bij het zoomen
        if (Input.touchCount == 2)
        {
            IsZoomingCamera = true;

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Fingers moving apart make the difference negative, so the zoom value is positive and
            // the view zooms in. Example: fingers 50 px closer send -2, which zooms out.
            if(deltaMagnitudeDiff > 0.1f || deltaMagnitudeDiff < -0.1f)
            {
                CameraMoveZoom(-(deltaMagnitudeDiff / 25));
            }
        }
    }

    /// <summary>
    /// _axisInUse stays set for 0.2 s after each step, so a held direction repeats every 0.2 s.
    /// _buttenPressed stops a held confirm from submitting again.
    /// </summary>
    private bool _axisInUse = false;
    private bool _buttenPressed = false;

    private void NavigationController()
    {
        // Runs for controller input, or for any input while in the main menu.
        if (!UsingController && GameManager.CurrentMode != CurrentState.MainMenu)
        {
            return;
        }

        bool isIngame = false;

        // The analog stick navigates only when neither the objective nor the level builder window
        // is open. The direction buttons always navigate.
        if (ObjectiveUI.ActiveUIWindow == null && LevelBuilderUIWindow.ActiveUIWindow == null)
        {
            isIngame = true;
        }

        // Check first if we only press  the input always, and don't use the menu axis
        if (GameManager.Instance.RewiredPlayer.GetButton(MENU_UP_INPUT))
        {
            if (!_axisInUse)
            {
                FindNextButton(Direction.UP);
            }
        }
        else if (GameManager.Instance.RewiredPlayer.GetButton(MENU_DOWN_INPUT))
        {
            if (!_axisInUse)
            {
                FindNextButton(Direction.DOWN);
            }
        }
        else if (GameManager.Instance.RewiredPlayer.GetButton(MENU_RIGHT_INPUT))
        {
            // For non-controller input, left/right navigation is skipped while an InputField is
            // selected.
            if ((UsingController || (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())))
            {
                if (!_axisInUse)
                {
                    FindNextButton(Direction.RIGHT);
                }
            }
        }
        else if (GameManager.Instance.RewiredPlayer.GetButton(MENU_LEFT_INPUT))
        {
            if ((UsingController || (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())))
            {
                if (!_axisInUse)
                {
                    FindNextButton(Direction.LEFT);
                }
            }
        }
        // Check more in dept which slider we are using (vertical and horizontal) so we can use the both at the same time
        // Check if the axis of the controller is up
        // If isn't we are going to look for the new object
        // Also check for the values on the analog stick to prevent weird results
        else if (isIngame && GameManager.Instance.RewiredPlayer.GetAxisRaw(MENU_VERTICAL_INPUT) > .8f)
        {
            if (!_axisInUse)
            {
                FindNextButton(Direction.UP);
            }
        }
        // Check if the axis of the controller is down
        // If isn't we are going to look for the new object
        // Also check for the values on the analog stick to prevent weird results
        else if (isIngame && GameManager.Instance.RewiredPlayer.GetAxisRaw(MENU_VERTICAL_INPUT) < -.8f)
        {
            if (!_axisInUse)
            {
                FindNextButton(Direction.DOWN);
            }
        }
        // Check if the axis of the controller is right
        // If isn't we are going to look for the new object
        // Also check for the values on the analog stick to prevent weird results
        else if (isIngame && GameManager.Instance.RewiredPlayer.GetAxisRaw(MENU_HORIZONTAL_INPUT) > .8f)
        {
            if((UsingController || (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())))
            {
                if (!_axisInUse)
                {
                    FindNextButton(Direction.RIGHT);
                }
            }
        }
        // Check if the axis of the controller is left
        // If isn't we are going to look for the new object
        // Also check for the values on the analog stick to prevent weird results
        else if (isIngame && GameManager.Instance.RewiredPlayer.GetAxisRaw(MENU_HORIZONTAL_INPUT) < -.8f)
        {
            if((UsingController || (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())))
            {
                if (!_axisInUse)
                {
                    FindNextButton(Direction.LEFT);
                }
            }
        }
        // _axisInUse will block the controller from moving every frame
        // This way we can't select the next button without removing the controller from the stick
        else if (_axisInUse)
        {
            // With nothing held, this cancels the pending 0.2 s lock so the next press acts at
            // once. StopAllCoroutines also stops any other coroutine on this component.
            StopAllCoroutines();
            _axisInUse = false;
        }

        // Check for the button down on submit
        if (GameManager.Instance.RewiredPlayer.GetButtonDown(MENU_CONFIRM_INPUT))
        {
            // Fires the submit handler of the selected UI object once per press.
            if (EventSystem.current.currentSelectedGameObject != null && !_buttenPressed)
            {
                // Execute the submit button
                ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, null, ExecuteEvents.submitHandler);

                _buttenPressed = true;
            }
        }
        else
        {
            _buttenPressed = false;
        }
    }

    /// <summary>
    /// Find the next button in a given direction
    /// </summary>
    /// <param name="direction">The direction we want to select a new button in</param>
    private void FindNextButton(Direction direction)
    {
        // Check if we have a selected object, if not find one
        if (!FindHighlighteGameObject())
        {
            if (EventSystem.current.currentSelectedGameObject)
            {
                // Get the selectable object from the current selected one
                Selectable startingPoint = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

                if (startingPoint == null)
                {
                    return;
                }

                // Switch on the direction we want to go
                switch (direction)
                {
                    // If we need to check for up
                    case Direction.UP:

                        // Check if we have a valid selectable on the selectable
                        if (startingPoint.FindSelectableOnUp() != null)
                        {
                            // Change the selectable if we have found a valid one
                            startingPoint = startingPoint.FindSelectableOnUp();
                        }

                        break;

                    // If we need to check for down
                    case Direction.DOWN:

                        // Check if we have a valid selectable on the selectable
                        if (startingPoint.FindSelectableOnDown() != null)
                        {
                            // Change the selectable if we have found a valid one
                            startingPoint = startingPoint.FindSelectableOnDown();
                        }

                        break;

                    // If we need to check for left
                    case Direction.LEFT:

                        // Check if we have a valid selectable on the selectable
                        if (startingPoint.FindSelectableOnLeft() != null)
                        {
                            // Change the selectable if we have found a valid one
                            startingPoint = startingPoint.FindSelectableOnLeft();
                        }

                        break;

                    // If we need to check for right
                    case Direction.RIGHT:

                        // Check if we have a valid selectable on the selectable
                        if (startingPoint.FindSelectableOnRight() != null)
                        {
                            // Change the selectable if we have found a valid one
                            startingPoint = startingPoint.FindSelectableOnRight();
                        }

                        break;
                }
                // An inactive target is not selected. When no neighbour exists, the current object
                // is selected again.
                if (startingPoint != null && startingPoint.gameObject.activeSelf)
                    // Select the new selectable (if we have one, otherwise it will be the same as before)
                    startingPoint.Select();
            }
        }

        StartCoroutine(DissableController());
    }

    /// <summary>
    /// Deactivate the controller for a set amount of time
    /// </summary>
    /// <returns></returns>
    private IEnumerator DissableController()
    {
        _axisInUse = true;
        yield return new WaitForSeconds(.2f);
        _axisInUse = false;
    }

    /// <summary>
    /// Find the selected game object that is in use right now
    /// </summary>
    /// <returns></returns>
    private bool FindHighlighteGameObject()
    {
        if (Selectable.allSelectablesArray.Length == 0 || EventSystem.current.currentSelectedGameObject != null)
        {
            return false;
        }

        for (int i = 0; i < Selectable.allSelectablesArray.Length; i++)
        {
            if (Selectable.allSelectablesArray[i].name != "Blocker" &&
                Selectable.allSelectablesArray[i].name != "InputBlocker")
            {
                Selectable.allSelectablesArray[i].Select();
                return true;
            }
        }
        return false;
    }
    #endregion
}
