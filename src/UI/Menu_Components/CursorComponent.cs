/*
 * Drives the pointer graphics for mouse and controller. With a mouse it sets the OS cursor texture
 * and hides the on-screen image. With a controller it hides the OS cursor, swaps the image sprite
 * and keeps the image inside screen margins. It also pans the camera when the image is pushed past
 * an inner margin. _currentMouseState remembers the last graphic applied, so each graphic is set
 * only on a state change; resetting the state to nothing forces a reapply.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CursorComponent : MonoBehaviour
{
    //Sprites for cursor graphics
    public Sprite DragSprite;
    public Sprite ClickSprite;
    public Sprite MoveSprite;
    public Sprite PointSprite;

    //Texture for cursor graphics
    public Texture2D DragTexture;
    public Texture2D ClickTexture;
    public Texture2D MoveTexture;
    public Texture2D PointTexture;

    //Image
    public Image CursorImage;

    /// <summary>
    /// These are fractions of screen size, so 0.1 on x means a 192 pixel margin on a 1920 wide
    /// screen. The drag margin forms the inner rectangle that starts camera panning. The edge
    /// distance forms the outer limit used while panning.
    /// </summary>
    public Vector2 EdgeDragDistancePercentage = Vector2.zero;
    public Vector2 EdgeDistancePercentage = Vector2.zero;
    /// <summary>
    /// Multiplier that turns pixels past the inner margin into the camera move amount.
    /// </summary>
    public float EdgeDragSpeed = 0.5f;

    bool _edgeDragging;
    bool _mouseDragging;
    /// <summary>
    /// False until FirstDrag has recomputed the margins for the current edge drag.
    /// </summary>
    bool _firstDrag;

    /// <summary>
    /// Outer clamp rectangle in screen pixels, used while edge dragging.
    /// </summary>
    Vector2 _minXminY = Vector2.zero;
    Vector2 _maxXmaxY = Vector2.one;

    /// <summary>
    /// Inner rectangle. The cursor is clamped to it when not edge dragging, and being beyond it
    /// pans the camera.
    /// </summary>
    Vector2 _dragMinXMinY = Vector2.zero;
    Vector2 _dragMaxXMaxY = Vector2.one;

    MouseState _currentMouseState;

    void Start()
    {
        PlayerInput playerInput = GameManager.Instance.PlayerInputComponent;
        playerInput.ControllerChanged += ControllerUpdate;
        Vector2 edgeDistanceScreenPercentage = EdgeDistancePercentage;
        Vector2 edgeDragScreenPercentage = EdgeDragDistancePercentage;
        if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
        {
            // In play mode the horizontal margins are a quarter of the set fraction; e.g. 0.1
            // becomes 0.025, or 48 of 1920 pixels.
            edgeDistanceScreenPercentage.x = edgeDistanceScreenPercentage.x / 4;
            edgeDragScreenPercentage.x = edgeDragScreenPercentage.x / 4;
        }
        _minXminY = new Vector2(Screen.width * edgeDistanceScreenPercentage.x, Screen.height * edgeDistanceScreenPercentage.y);
        _maxXmaxY = new Vector2(Screen.width - (Screen.width * edgeDistanceScreenPercentage.x), Screen.height - (Screen.height * edgeDistanceScreenPercentage.y));

        _dragMinXMinY = new Vector2(Screen.width * edgeDragScreenPercentage.x, Screen.height * edgeDragScreenPercentage.y);
        _dragMaxXMaxY = new Vector2(Screen.width - (Screen.width * edgeDragScreenPercentage.x), Screen.height - (Screen.height * edgeDragScreenPercentage.y));

        PlayerManager.Instance.CenterCursorOnScreen();
    }

    void FirstDrag()
    {
        // Repeats the margin setup from Start with the current screen size and mode, then centres
        // the cursor. It runs again only after Update clears _firstDrag.
        Vector2 edgeDistanceScreenPercentage = EdgeDistancePercentage;
        Vector2 edgeDragScreenPercentage = EdgeDragDistancePercentage;
        if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
        {
            edgeDistanceScreenPercentage.x = edgeDistanceScreenPercentage.x / 4;
            edgeDragScreenPercentage.x = edgeDragScreenPercentage.x / 4;
        }
        _minXminY = new Vector2(Screen.width * edgeDistanceScreenPercentage.x, Screen.height * edgeDistanceScreenPercentage.y);
        _maxXmaxY = new Vector2(Screen.width - (Screen.width * edgeDistanceScreenPercentage.x), Screen.height - (Screen.height * edgeDistanceScreenPercentage.y));

        _dragMinXMinY = new Vector2(Screen.width * edgeDragScreenPercentage.x, Screen.height * edgeDragScreenPercentage.y);
        _dragMaxXMaxY = new Vector2(Screen.width - (Screen.width * edgeDragScreenPercentage.x), Screen.height - (Screen.height * edgeDragScreenPercentage.y));

        PlayerManager.Instance.CenterCursorOnScreen();
        _firstDrag = true;
    }

    void ControllerUpdate()
    {
        // Clearing the state makes the next sprite or texture check apply its graphic, even if the
        // state is unchanged.
        _currentMouseState = MouseState.nothing;
    }

    void Update()
    {
        // The OS cursor is shown only while no controller is in use.
        if (Cursor.visible && PlayerInput.UsingController)
            Cursor.visible = false;
        else if (!Cursor.visible && !PlayerInput.UsingController)
            Cursor.visible = true;

        //Check if dragging object 
        if (LevelEditorPlayer.CurrentSelectedObjects != null && LevelEditorPlayer.CurrentSelectedObjects.Count > 0)
        {
            // Dragging is true if any selected object's click-and-drag component reports movement.
            _mouseDragging = false;

            foreach (SelectedObject selectedObject in LevelEditorPlayer.CurrentSelectedObjects)
            {
                if (selectedObject.ClickAndDragComponent && selectedObject.ClickAndDragComponent.IsMoving())
                {
                    _mouseDragging = true;
                }
            }
        }
        else
        {
            _mouseDragging = false;
        }



        //check which device in use
        if (PlayerInput.UsingController)
        {
            ChangeSpriteController();
            // Edge panning runs only outside menus and UI hovers, and only while a level builder
            // or objective window is open.
            if (!(GameManager.IsInMenu || GameManager.HoveringOverUI) && (LevelBuilderUIWindow.ActiveUIWindow != null || ObjectiveUI.ActiveUIWindow != null))
            {
                CalculateEdgeDrag();
            }
            else if (GameManager.ConfirmationWindow == null || GameManager.ErrorWindow == null || GameManager.InputWindow == null)
            {
                // Clearing the flag makes the next edge drag call FirstDrag again.
                _firstDrag = false;
            }
            LockInScreen();
            PlayerInput.CameraLocked = _edgeDragging;
            if (PlayerInput.UsingController)
            {
                // The controller image is shown under the same conditions that allow edge panning.
                if ((GameManager.IsInMenu || GameManager.HoveringOverUI || (LevelBuilderUIWindow.ActiveUIWindow == null && ObjectiveUI.ActiveUIWindow == null)) && CursorImage.enabled)
                    CursorImage.enabled = false;
                else if (!(GameManager.IsInMenu || GameManager.HoveringOverUI) && (LevelBuilderUIWindow.ActiveUIWindow != null || ObjectiveUI.ActiveUIWindow != null) && !CursorImage.enabled)
                    CursorImage.enabled = true;
            }
            else if (!CursorImage.enabled)
            {
                CursorImage.enabled = true;
            }
        }
        else
        {
            // Mouse users get the OS cursor, so the image is hidden.
            ChangeSpriteMouse();
            if (CursorImage.enabled)
            {
                CursorImage.enabled = false;
            }
        }

        // Losing focus clears the state, so the cursor graphic is reapplied when focus returns.
        if (!Application.isFocused)
            _currentMouseState = MouseState.nothing;
    }

    public void ChangeSpriteController()
    {
        // Priority is drag, then the held selection button, then point. The sprite is assigned
        // only when the state changes.
        if (_mouseDragging)
        {
            if (_currentMouseState != MouseState.drag)
            {
                _currentMouseState = MouseState.drag;
                CursorImage.sprite = DragSprite;
            }
        }
        else if (GameManager.Instance.RewiredPlayer.GetButton("DragSelectionControllerButton"))
        {
            if (_currentMouseState != MouseState.Click)
            {
                _currentMouseState = MouseState.Click;
                CursorImage.sprite = ClickSprite;
            }
        }
        else
        {
            if (_currentMouseState != MouseState.point)
            {
                _currentMouseState = MouseState.point;
                CursorImage.sprite = PointSprite;
            }
        }
    }

    void LockInScreen()
    {
        Vector2 cursorPos = this.transform.position;
        // When idle the cursor is clamped to the inner rectangle, and while panning to the outer
        // one. This lets the cursor stand in the band between them, and CalculateEdgeDrag uses how
        // deep it is in that band as the pan amount.
        if (!_edgeDragging)
        {
            cursorPos.x = Mathf.Clamp(cursorPos.x, _dragMinXMinY.x, _dragMaxXMaxY.x);
            cursorPos.y = Mathf.Clamp(cursorPos.y, _dragMinXMinY.y, _dragMaxXMaxY.y);
        }
        else
        {
            cursorPos.x = Mathf.Clamp(cursorPos.x, _minXminY.x, _maxXmaxY.x);
            cursorPos.y = Mathf.Clamp(cursorPos.y, _minXminY.y, _maxXmaxY.y);
        }
        // The transform and PlayerManager's controller position are written only when clamping
        // changed something.
        if (cursorPos != (Vector2)this.transform.position)
        {
            this.transform.position = cursorPos;
            PlayerManager.Instance.ControllerPos = cursorPos;
        }
    }

    void CalculateEdgeDrag()
    {
        if (!_firstDrag)
            FirstDrag();

        float xAxis = GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveHorizontal");
        float yAxis = GameManager.Instance.RewiredPlayer.GetAxis("Controller_MoveVertical");
        Vector2 cursorPos = this.transform.position;
        // The signed distance past the inner edge drives the pan. A cursor at x 20 with an inner
        // minimum of 48 moves the camera by -28 times EdgeDragSpeed, which is -14 at 0.5.
        if (cursorPos.x < _dragMinXMinY.x)
        {
            CameraDragX(cursorPos.x - _dragMinXMinY.x);
        }
        else if (cursorPos.x > _dragMaxXMaxY.x)
        {
            CameraDragX(cursorPos.x - _dragMaxXMaxY.x);
        }
        else
        {
            if (_edgeDragging)
            {
                GameManager.Instance.PlayerInputComponent.CameraStopMoveHorizontal();
            }
        }
        // The top edge only starts a pan once the cursor is more than 0.001 past it.
        if (cursorPos.y < _dragMinXMinY.y)
        {
            CameraDragY(cursorPos.y - _dragMinXMinY.y);
        }
        else if (cursorPos.y > _dragMaxXMaxY.y + 0.001f)
        {
            CameraDragY(cursorPos.y - _dragMaxXMaxY.y);
        }
        else
        {
            if (_edgeDragging)
            {
                GameManager.Instance.PlayerInputComponent.CameraStopMoveVertical();
            }
        }
        // Panning ends when both stick axes are inside a 0.1 dead zone, even if the cursor still
        // sits in the band. This line can only clear the flag.
        _edgeDragging = _edgeDragging && ((xAxis > 0.1f || xAxis < -0.1f) || (yAxis > 0.1f || yAxis < -0.1f));
    }

    void CameraDragX(float distance)
    {
        GameManager.Instance.PlayerInputComponent.CameraMoveHorizontal(distance * EdgeDragSpeed);
        _edgeDragging = true;
    }

    void CameraDragY(float distance)
    {
        GameManager.Instance.PlayerInputComponent.CameraMoveVertical(distance * EdgeDragSpeed);
        _edgeDragging = true;
    }

    //function for changing cursor to pointer
    public void ChangeSpriteMouse()
    {
        if (_mouseDragging)
        {
            if (_currentMouseState != MouseState.drag)
            {
                _currentMouseState = MouseState.drag;
                // Each hotspot is the texture centre, using integer halves of its size, and
                // software mode is forced.
                Cursor.SetCursor(DragTexture, new Vector2(DragTexture.width / 2, DragTexture.height / 2), CursorMode.ForceSoftware);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // The click texture appears only over a selectable UI element, or in play mode over an
            // interactable. Otherwise, holding the button keeps the current texture.
            if (((EventSystem.current.IsPointerOverGameObject() && UIRaycast.CheckIfOnSelectable()) || GameManager.Instance.IsInPlayMode && UIRaycast.CheckIfInteractable()) && _currentMouseState != MouseState.Click)
            {
                _currentMouseState = MouseState.Click;
                Cursor.SetCursor(ClickTexture, new Vector2(ClickTexture.width / 2, ClickTexture.height / 2), CursorMode.ForceSoftware);
            }
        }
        else
        {
            if (_currentMouseState != MouseState.point)
            {
                _currentMouseState = MouseState.point;
                Cursor.SetCursor(PointTexture, new Vector2(PointTexture.width / 2, PointTexture.height / 2), CursorMode.ForceSoftware);
            }
        }
    }
}
