/*
 * Keeps one of two backdrops active, an edit one and a play one, and scales the play backdrop to
 * fit the level. Start turns the UI canvas aspect ratio into a minimum play size and a padding.
 * SetPlayField then widens that size for each placed object with a sprite and applies it. The
 * color methods reach the MeshRenderer under either backdrop.
 */
using UnityEngine;

public class DrawingCanvas : MonoBehaviour
{
    public Color ResetColor = Color.white;

    public GameObject Grid;
    public GameObject PlayObject;
    public GameObject EditObject;

    //wait for canvas to initalize (have to do inside canvas)
    public void Start()
    {
        RectTransform canvasSize = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // Height is twice CameraMaxZoom and width is that times the canvas aspect ratio; e.g. a
        // max zoom of 10 on a 1920x1080 canvas at scale 1 gives 35.56 by 20.
        Vector3 DefaultSize = new Vector3(CameraMovement.CameraMaxZoom * 2f * ((canvasSize.sizeDelta.x * canvasSize.localScale.x) / (canvasSize.sizeDelta.y * canvasSize.localScale.y)), CameraMovement.CameraMaxZoom * 2f, 0.1f);
        _minBoundsY = DefaultSize.y;
        _minBoundsX = DefaultSize.x;
        // Replaces the inspector value of ExtraBounds with twice CameraMinZoom times the same
        // aspect ratio.
        ExtraBounds = CameraMovement.CameraMinZoom * 2f * ((canvasSize.sizeDelta.x * canvasSize.localScale.x) / (canvasSize.sizeDelta.y * canvasSize.localScale.y));
    }

    //function for toggling grid
    public void ToggleGrid(bool enable)
    {
        Grid.SetActive(enable);
    }

    //find placed objects sizes and adjust the canvas accordingly
    public void SetPlayField()
    {
        SelectedObject[] placedObjects = FindObjectsOfType<SelectedObject>();
        EditObject.SetActive(false);
        PlayObject.SetActive(true);
        float X = _minBoundsX;
        float Y = _minBoundsY;

        //find object(s) which are to far from players vision
        foreach (SelectedObject placedObject in placedObjects)
        {
            SpriteRenderer BoundsSprite = placedObject.GetComponentInChildren<SpriteRenderer>();
            if (BoundsSprite)
            {
                // Width that a field centred on the origin needs to hold this sprite: a 4 wide
                // sprite at x = -15 needs 4 + 2*15 = 34, which is kept only if it is larger than
                // the current X.
                float tempX = BoundsSprite.bounds.size.x + Mathf.Abs(placedObject.transform.position.x) * 2;
                float tempY = BoundsSprite.bounds.size.y + Mathf.Abs(placedObject.transform.position.y) * 2;

                if (X < Mathf.Abs(tempX))
                {
                    X = Mathf.Abs(tempX);
                }
                if (Y < Mathf.Abs(tempY))
                {
                    Y = Mathf.Abs(tempY);
                }
            }
        }
        // The same padding is added to both axes, and z stays 1.
        PlayObject.transform.localScale = new Vector3(X + ExtraBounds, Y + ExtraBounds, 1);
    }

    //set the drawingcanvas sprite to editor canvas
    public void SetEditField()
    {
        EditObject.SetActive(true);
        PlayObject.SetActive(false);
    }

    public MeshRenderer GetCorrectMesh()
    {
        // Either play flag selects the play backdrop; otherwise the edit one is used.
        if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
        {
            return PlayObject.GetComponentInChildren<MeshRenderer>();
        }
        else
        {
            return EditObject.GetComponentInChildren<MeshRenderer>();
        }
    }

    public void ChangeColorEditor(Color newColor)
    {
        EditObject.GetComponentInChildren<MeshRenderer>().material.color = newColor;
    }

    public void ChangeColorPlay(Color newColor)
    {
        PlayObject.GetComponentInChildren<MeshRenderer>().material.color = newColor;
    }

    public void ResetColors()
    {
        EditObject.GetComponentInChildren<MeshRenderer>().material.color = ResetColor;
        PlayObject.GetComponentInChildren<MeshRenderer>().material.color = ResetColor;
    }

    /// <summary>
    /// Fallback minimums, replaced in Start by the canvas-derived size.
    /// </summary>
    float _minBoundsX = 21.0f;
    float _minBoundsY = 13.0f;

    public float ExtraBounds = 8f;
}
