using UnityEngine;

public class CameraTrackBounds : MonoBehaviour
{
    public Camera CurrentCamera;

    private DrawingCanvas _canvas;

    void Start()
    {
        UpdateCanvas();
    }

    void Update()
    {
        UpdateCamera();
    }

    public void UpdateCamera()
    {
        if (_canvas)
        {
            Bounds _bounds = _canvas.GetCorrectMesh().bounds;
            float screenRatio = (float)Screen.width / Screen.height;
            float targetRatio = _bounds.size.x / _bounds.size.y;
            if (screenRatio >= targetRatio)
            {
                CurrentCamera.orthographicSize = _bounds.size.y / 2;
            }
            else
            {
                float differenceInSize = targetRatio / screenRatio;
                CurrentCamera.orthographicSize = _bounds.size.y / 2 * differenceInSize;
            }
            transform.position = new Vector3(_bounds.center.x, _bounds.center.y, -1);
        }
    }

    public void UpdateCanvas()
    {
        if(GameManager.Instance && GameManager.Instance.CanvasPanel)
        {
            _canvas = GameManager.Instance.CanvasPanel.GetComponent<DrawingCanvas>();
        }
    }
}
