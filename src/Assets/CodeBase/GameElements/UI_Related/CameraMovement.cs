/*
 * Pans and zooms the orthographic main camera from player input events and keeps the view inside
 * the drawing canvas mesh, using only the mesh's size and treating it as centred on the origin.
 * Start subscribes handlers to the PlayerInputComponent events. Most handlers only record state: a
 * drag start, an eased target for each axis, or a target zoom in 0..1. Update applies that state
 * each frame as grab-and-pan, eased axis movement and a stepped zoom, which SetCameraZoom turns
 * into an orthographic size anchored under the cursor. Touch panning moves the camera directly
 * when its event fires. Each path clamps or stops the camera at canvas borders recomputed from the
 * current size and screen aspect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMovement : MonoBehaviour
{
    private float _cameraSpeed = 2.0f;
    /// <summary>
    /// Margin in world units taken off the canvas border by the axis, touch and zoom clamps, so
    /// those paths stop one unit sooner than dragging and SetCameraPosition.
    /// </summary>
    private float _extraBounds = 1f;

    /// <summary>
    /// Controller zoom rate per second; mouse zoom uses _cameraZoomSpeed per event without
    /// Time.deltaTime.
    /// </summary>
    private float _cameraZoomSpeedController = 1;
    private float _cameraZoomSpeed = 0.05f;
    /// <summary>
    /// Rate per second at which the applied zoom value steps toward the target in Update: at 1.2, a
    /// full sweep from 0 to 1 takes about 0.83 s.
    /// </summary>
    private float _cameraZoomLerpSpeed = 5f * 0.24f;

    private float _mobileSpeedReducer = 12;

    /// <summary>
    /// Ease factor: each frame the axis value closes _cameraMoveSpeed * deltaTime of the remaining
    /// gap to its target.
    /// </summary>
    private float _cameraMoveSpeed = 1.9f;

    /// <summary>
    /// Is the MouseInput "dragging" the Camera ?
    /// </summary>
    /// <value><c>true</c> if dragging the camera; otherwise, <c>false</c>.</value>
    public bool HasDraggedCamera { get; set; }

    private bool _isDragging;
    /// <summary>
    /// World point under the cursor when the drag began; it is not refreshed during the drag, so
    /// the grabbed point stays pinned under the cursor.
    /// </summary>
    private Vector3 _initialMousePos;
    /// <summary>
    /// Screen position at drag start, used only for the 10 pixel threshold that sets
    /// HasDraggedCamera.
    /// </summary>
    private Vector3 _startMousePos;


    /// <summary>
    /// Target zoom in 0..1 set by CameraZoom; 0 maps to CameraMinZoom and 1 to CameraMaxZoom.
    /// </summary>
    private float _currentZoomValue;
    /// <summary>
    /// Zoom value actually applied; it is stepped toward _currentZoomValue in Update, and any
    /// difference between the two starts the zoom block.
    /// </summary>
    private float _previousZoomValue;

    /// <summary>
    /// The getter re-reads Camera.main whenever this cache is unset or destroyed, since Unity's
    /// bool conversion is false for destroyed objects.
    /// </summary>
    static Camera _mainCamera;

    public static float CameraMaxZoom = 10f;
    public static float CameraMinZoom = 2f;

    public float GetCameraZoom() {
        return MainCamera.orthographicSize;
    }

    public float GetCameraMaxZoom()
    {
        return CameraMaxZoom;
    }

    public static Camera MainCamera
    {
        get
        {
            if (!_mainCamera)
            {
                _mainCamera = Camera.main;
            }
            return _mainCamera;
        }
    }

    /// <summary>
    /// Eased state per axis: the last applied value, whether easing is active, and the target from
    /// the input event.
    /// </summary>
    private float _lastUsedMoveValueHorizontal;
    private bool _startHorizontalCameraMovement;
    private float _maxHorizontalValue;
    private float _lastUsedMoveValueVertical;
    private bool _startVerticalCameraMovement;
    private float _maxVerticalValue;



    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static CameraMovement Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }


    void Start()
    {
        // Without player input no handler is subscribed, and only the public methods can move or
        // zoom the camera.
        if (GameManager.Instance.HasPlayerInput) {
            var input = GameManager.Instance.PlayerInputComponent;
            input.CameraMoveHorizontal += StartCameraMovementHorizontal;
            input.CameraMoveVertical += StartCameraMovementVertical;
            input.CameraMoveZoom += CameraZoom;


            input.SimpleCameraMovement += SimpleTouchMovement;

            input.MiddleMouseButtonUp += EndCameraDrag;
            input.MiddleMouseButtonDown += BeginCameraDrag;

            input.CameraStopMoveHorizontal += StopCameraMovementHorizontal;
            input.CameraStopMoveVertical += StopCameraMovementVertical;
        }
    }

    /// <summary>
    /// Both zoom values are set to 0.5 together so Update sees no difference and does not animate;
    /// the size jumps straight to the midpoint, 6 with the default 2..10 range.
    /// </summary>
    public void EngageGameCamera()
    {
        _currentZoomValue = 0.5f;
        _previousZoomValue = _currentZoomValue;
        SetCameraZoom();
    }

    public void SetCameraPosition(Vector3 position, bool resetZoom = true) {
        // Zoom is reset first because the borders below depend on the orthographic size.
        if (resetZoom) {
            EngageGameCamera();
        }

        position.z = transform.position.z;

        float screenRatio = (float)Screen.width / (float)Screen.height;
        float orthographicSize = MainCamera.orthographicSize;
        float orthographicWidth = screenRatio * orthographicSize;
        // Border is half the canvas width minus half the view width: a canvas 40 wide on a 16:9
        // screen at size 6 gives 20 - 10.67, so x is clamped to about ±9.33, with no _extraBounds.
        float X_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth;
        float Y_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - orthographicSize;


        position.x = Mathf.Clamp(position.x, -X_Border, X_Border);
        position.y = Mathf.Clamp(position.y, -Y_Border, Y_Border);
        transform.position = position;
    }


    void Update()
    {
        if (_isDragging)
        {
            // Moving more than 10 screen pixels from the press marks it as a drag rather than a
            // click; the flag stays set until EndCameraDrag.
            if (Vector2.Distance(PlayerInput.GetInputPosition(), _startMousePos) > 10f)
            {
                HasDraggedCamera = true;
            }

            Vector3 currentMousePos = MainCamera.ScreenToWorldPoint(PlayerInput.GetInputPosition());
            // Shifting the camera by the gap between the grabbed and current world points puts the
            // grabbed point back under the cursor.
            Vector3 difference = (_initialMousePos - currentMousePos);
            difference.z = 0;
            Vector3 newPos = transform.position + difference;

            float screenRatio = (float)Screen.width / (float)Screen.height;
            float orthographicSize = MainCamera.orthographicSize;
            float orthographicWidth = screenRatio * orthographicSize;
            float X_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth;
            float Y_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - orthographicSize;
            newPos.x = Mathf.Clamp(newPos.x, -X_Border, X_Border);
            newPos.y = Mathf.Clamp(newPos.y, -Y_Border, Y_Border);


            transform.position = newPos;
        }

        if (_startHorizontalCameraMovement)
        {
            // Exponential ease toward the target: with factor 1.9 and deltaTime 0.02, each frame
            // closes 3.8% of the gap, starting from 0 after StartCameraMovementHorizontal.
            _lastUsedMoveValueHorizontal = Mathf.Lerp(_lastUsedMoveValueHorizontal, _maxHorizontalValue, _cameraMoveSpeed * Time.deltaTime);
            CameraMovedHorizontal(_lastUsedMoveValueHorizontal);
        }

        if (_startVerticalCameraMovement)
        {
            _lastUsedMoveValueVertical = Mathf.Lerp(_lastUsedMoveValueVertical, _maxVerticalValue, _cameraMoveSpeed * Time.deltaTime);
            CameraMovedVertical(_lastUsedMoveValueVertical);
        }

        if (_previousZoomValue != _currentZoomValue)
        {
            Vector3 newPos = transform.position;

            int plusOrMinus = _currentZoomValue > _previousZoomValue ? 1 : -1;
            // Steps by 1.2 * deltaTime toward the target (0.024 at 50 fps) and snaps onto it once
            // past, so the animation ends exactly on the target.
            _previousZoomValue += plusOrMinus * _cameraZoomLerpSpeed * Time.deltaTime;

            if (plusOrMinus == 1)
            {
                if (_previousZoomValue >= _currentZoomValue)
                {
                    _previousZoomValue = _currentZoomValue;
                }
            }
            else
            {
                if (_previousZoomValue <= _currentZoomValue)
                {
                    _previousZoomValue = _currentZoomValue;
                }
            }


            // Clamps with the size from the previous frame, before SetCameraZoom changes it;
            // SetCameraZoom then clamps again with the new size.
            float screenRatio = (float)Screen.width / (float)Screen.height;
            float orthographicSize = MainCamera.orthographicSize;
            float orthographicWidth = screenRatio * orthographicSize;
            float x_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth;
            float y_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - orthographicSize;
            newPos.x = Mathf.Clamp(newPos.x, -x_Border, x_Border);
            newPos.y = Mathf.Clamp(newPos.y, -y_Border, y_Border);

            transform.position = newPos;

            SetCameraZoom();
        }
    }

    /// <summary>
    /// Only the first call of a press resets the eased value to 0; later calls just retarget, so
    /// repeated input events do not restart the ramp.
    /// </summary>
    private void StartCameraMovementHorizontal(float maxValue)
    {
        if (!_startHorizontalCameraMovement)
        {
            _lastUsedMoveValueHorizontal = 0;
            _startHorizontalCameraMovement = true;
        }
        _maxHorizontalValue = maxValue;
    }

    /// <summary>
    /// Stops easing at once; the next start ramps up from 0 again.
    /// </summary>
    private void StopCameraMovementHorizontal()
    {
        _startHorizontalCameraMovement = false;
    }


    /// <summary>
    /// Applies one frame of horizontal panning. It only refuses movement further past the border
    /// (with _extraBounds), so the camera can overshoot by one step and can always move back
    /// inward.
    /// </summary>
    private void CameraMovedHorizontal(float moveValue)
    {
        if (!GameManager.Instance.CanvasPanel)
        {
            return;
        }

        var cameraPos = MainCamera.transform.position;

        var screenRatio = (float)Screen.width / (float)Screen.height;
        var orthographicSize = MainCamera.orthographicSize;
        var orthographicWidth = screenRatio * orthographicSize;
        var x_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth - _extraBounds;

        if ((cameraPos.x > x_Border && moveValue > 0) || // Camera can't move right anymore
            (cameraPos.x < -x_Border && moveValue < 0))  // Camera can't move left anymore
        {
            return;
        }

        // Left Shift doubles speed, and scaling by orthographicSize pans faster in world units
        // when zoomed out: moveValue 1, deltaTime 0.02 and size 6 give 2 * 0.02 * 6 = 0.24 units.
        var speedMultiplier = _cameraSpeed * (Input.GetKey(KeyCode.LeftShift) ? 2 : 1);
        cameraPos.x += moveValue * Time.deltaTime * speedMultiplier * MainCamera.orthographicSize;

        MainCamera.transform.position = cameraPos;
    }

    private void StartCameraMovementVertical(float maxValue)
    {
        if (!_startVerticalCameraMovement)
        {
            _lastUsedMoveValueVertical = 0;
            _startVerticalCameraMovement = true;
        }
        _maxVerticalValue = maxValue;
    }

    private void StopCameraMovementVertical()
    {
        _startVerticalCameraMovement = false;
    }

    /// <summary>
    /// Vertical counterpart of CameraMovedHorizontal; the vertical border needs no aspect ratio,
    /// since orthographicSize is already the half height.
    /// </summary>
    private void CameraMovedVertical(float moveValue)
    {
        if (!GameManager.Instance.CanvasPanel)
        {
            return;
        }

        var orthographicSize = MainCamera.orthographicSize;
        var y_Border = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - orthographicSize - _extraBounds;

        var cameraPos = MainCamera.transform.position;

        if ((cameraPos.y > y_Border && moveValue > 0) || // Camera can't move up anymore
            (cameraPos.y < -y_Border && moveValue < 0))  // Camera can't move down anymore
        {
            return;
        }

        var speedMultiplier = _cameraSpeed * (Input.GetKey(KeyCode.LeftShift) ? 2 : 1);
        cameraPos.y += moveValue * Time.deltaTime * speedMultiplier * MainCamera.orthographicSize;

        MainCamera.transform.position = cameraPos;
    }

    /// <summary>
    /// Changes only the target, which Update animates. Controller input is scaled by deltaTime as a
    /// held axis; mouse scroll 1 lowers the target by 0.05, which zooms in because a lower value
    /// means a smaller orthographic size. The result is clamped to 0..1.
    /// </summary>
    public void CameraZoom(float zoom)
    {
        if (PlayerInput.UsingController)
        {
            _currentZoomValue -= zoom * _cameraZoomSpeedController * Time.deltaTime;
        }
        else
        {
            _currentZoomValue -= zoom * _cameraZoomSpeed;
        }

        if (_currentZoomValue > 1f)
        {
            _currentZoomValue = 1f;
        }

        if (_currentZoomValue < 0f)
        {
            _currentZoomValue = 0f;
        }
    }

    private void SetCameraZoom()
    {
        // Maps the applied zoom onto the size range: 0.5 gives Lerp(2, 10, 0.5) = 6.
        var newSize = Mathf.Lerp(CameraMinZoom, CameraMaxZoom, _previousZoomValue);

        // World point under the cursor before the resize; afterwards the camera shifts by the
        // difference so that point stays under the cursor. Controllers skip this and zoom about
        // the view centre.
        var mousePos = PlayerInput.GetInputPosition();
        mousePos = MainCamera.ScreenToWorldPoint(mousePos);

        MainCamera.orthographicSize = Mathf.Clamp(newSize, CameraMinZoom, CameraMaxZoom);

        if (!PlayerInput.UsingController)
        {
            var diff_mousePos = PlayerInput.GetInputPosition();
            diff_mousePos = MainCamera.ScreenToWorldPoint(diff_mousePos);
            var move = mousePos - diff_mousePos;
            move.z = 0;
            transform.position += move;
        }

        // Re-clamps with the new size and _extraBounds; myCurrentPos is read once after the cursor
        // shift, so the x check below still sees that position.
        var yPos = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - MainCamera.orthographicSize - _extraBounds;
        var myCurrentPos = MainCamera.transform.position;

        if (myCurrentPos.y > yPos)
        {
            transform.position = new Vector3(transform.position.x, yPos, transform.position.z);
        }
        else if (myCurrentPos.y < -yPos)
        {
            transform.position = new Vector3(transform.position.x, -yPos, transform.position.z);
        }



        var screenRatio = (float)Screen.width / (float)Screen.height;
        var orthographicSize = MainCamera.orthographicSize;
        var orthographicWidth = screenRatio * orthographicSize;
        var xPos = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth - _extraBounds;

        if (myCurrentPos.x > xPos)
        {
            transform.position = new Vector3(xPos, transform.position.y, transform.position.z);
        }
        else if (myCurrentPos.x < -xPos)
        {
            transform.position = new Vector3(-xPos, transform.position.y, transform.position.z);
        }
    }


    private void SimpleTouchMovement()
    {
        if (!GameManager.Instance.CanvasPanel)
        {
            return;
        }

        // Pans with exactly one finger; no touch or a multi-finger touch leaves the camera alone.
        if (Input.touchCount != 1)
        {
            return;
        }

        var orthographicSize = MainCamera.orthographicSize;
        var yPos = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.y / 2 - orthographicSize - _extraBounds;

        var touch = Vector2.zero;

        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0).deltaPosition;
        }

        var myCurrentPos = MainCamera.transform.position;

        // The camera moves opposite to the finger, so a negative touch.y moves it up; only
        // movement further past a border is refused.
        if ((myCurrentPos.y > yPos && touch.y < 0) || // Camera can't move up anymore
            (myCurrentPos.y < -yPos && touch.y > 0))  // Camera can't move down anymore
        {
            return;
        }

        var screenRatio = (float)Screen.width / (float)Screen.height;
        var orthographicWidth = screenRatio * orthographicSize;
        var xPos = GameManager.Instance.CanvasPanel.GetCorrectMesh().bounds.size.x / 2 - orthographicWidth - _extraBounds;

        if ((myCurrentPos.x > xPos && touch.x < 0) || // Camera can't move right anymore
            (myCurrentPos.x < -xPos && touch.x > 0))  // Camera can't move left anymore
        {
            return;
        }

        // Pixel delta times deltaTime times size / 12: a 10 px delta at deltaTime 0.02 and size 6
        // moves 0.1 units.
        transform.Translate((-touch.x * Time.deltaTime) * (MainCamera.orthographicSize / _mobileSpeedReducer), (-touch.y * Time.deltaTime) * (MainCamera.orthographicSize / _mobileSpeedReducer), 0);
    }

    public void BeginCameraDrag()
    {
        // Under controller input no drag state is set.
        if (PlayerInput.UsingController)
        {
            return;
        }

        _startMousePos = PlayerInput.GetInputPosition();
        _isDragging = true;
        _initialMousePos = MainCamera.ScreenToWorldPoint(_startMousePos);
    }


    public void EndCameraDrag()
    {
        _isDragging = false;
        // HasDraggedCamera is cleared too, so it only describes the current press.
        HasDraggedCamera = false;
    }
}
