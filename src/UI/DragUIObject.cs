/*
 * Lets the pointer drag a target RectTransform. Pressing stores the offset between the pointer and
 * the target. Each frame while held, the target follows the pointer minus that offset, and
 * releasing stops it. The attached Button is switched off while a controller is in use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragUIObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform DraggingObject;
    Button _currentButton;
    bool _draggingButton;

    float _startPosX;
    float _startPosY;

    // Use this for initialization
    void Start()
    {
        _currentButton = this.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_draggingButton)
        {
            Vector3 mousePosition = PlayerInput.GetInputPosition();
            DraggingObject.transform.position = new Vector3(mousePosition.x - _startPosX, mousePosition.y - _startPosY, 0);
        }

        if (PlayerInput.UsingController == _currentButton.enabled)
            _currentButton.enabled = !PlayerInput.UsingController;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _draggingButton = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _draggingButton = true;
        Vector3 mousePosition = PlayerInput.GetInputPosition();
        // Keeping the offset stops the target from snapping its pivot under the pointer. For
        // example, a pointer at x 300 on a target at 250 gives 50, so moving the pointer to 400
        // puts the target at 350.
        _startPosX = (mousePosition.x - DraggingObject.transform.position.x);
        _startPosY = (mousePosition.y - DraggingObject.transform.position.y);
    }
}
