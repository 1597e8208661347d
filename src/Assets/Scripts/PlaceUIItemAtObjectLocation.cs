/*
 * Keeps this UI element at the screen position of the center of the followed object's child
 * polygon collider, and destroys the element once that target is gone or a pause window is open.
 */
using UnityEngine;

public class PlaceUIItemAtObjectLocation : MonoBehaviour
{
    public GameObject ObjectToFollow { get; set; }

    private void Update()
    {
        if (ObjectToFollow && CameraMovement.MainCamera && ObjectToFollow.GetComponentInChildren<PolygonCollider2D>()) {
            transform.position = CameraMovement.MainCamera.WorldToScreenPoint(ObjectToFollow.GetComponentInChildren<PolygonCollider2D>().bounds.center);
        } else {
            Destroy(gameObject);
        }
        // This check runs even after the first Destroy call, because Unity only removes the object
        // at the end of the frame.
        if(IngamePauseUIWindow.ActiveUIWindow != null) {
            Destroy(gameObject);
        }
    }
}
