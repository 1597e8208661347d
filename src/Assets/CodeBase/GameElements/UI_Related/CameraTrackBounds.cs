/*
 * Sets CurrentCamera every frame so the whole canvas mesh is visible and centred. The canvas is
 * cached once by UpdateCanvas at Start, so it must be called again if the canvas was missing then.
 */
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
            Bounds bounds = _canvas.GetCorrectMesh().bounds;
            float screenRatio = (float)Screen.width / Screen.height;
            float targetRatio = bounds.size.x / bounds.size.y;
            // Wider screens fit height; narrower ones grow the size by the aspect ratio gap: a 2:1
            // canvas on 16:9 gives 1.125, size 11.25 and half width 20.
            if (screenRatio >= targetRatio)
            {
                CurrentCamera.orthographicSize = bounds.size.y / 2;
            }
            else
            {
                float differenceInSize = targetRatio / screenRatio;
                CurrentCamera.orthographicSize = bounds.size.y / 2 * differenceInSize;
            }
            transform.position = new Vector3(bounds.center.x, bounds.center.y, -1);
        }
    }

    public void UpdateCanvas()
    {
        if(GameManager.Instance && GameManager.Instance.CanvasPanel)
        {
            _canvas = GameManager.Instance.CanvasPanel;
        }
    }
}
