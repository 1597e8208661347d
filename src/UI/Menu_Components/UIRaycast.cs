using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the mouse pointer is over: the UI objects under it (the EventSystem's raycast), or a clickable object of the map.
/// </summary>
public static class UIRaycast
{
    /// <summary>
    /// True when the pointer is over a UI object with a T component and one of the given names
    /// </summary>
    public static bool CheckIfHit<T>(List<string> names) where T : Component
    {
        foreach (RaycastResult result in RaycastUnderPointer())
        {
            if (result.gameObject.GetComponent<T>() && names.Contains(result.gameObject.name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the pointer is over a UI object that can be selected (a button, a toggle, a field...)
    /// </summary>
    public static bool CheckIfOnSelectable()
    {
        foreach (RaycastResult result in RaycastUnderPointer())
        {
            if (result.gameObject.GetComponentInParent<Selectable>())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the pointer is over an object of the map that reacts to a click in play (an InteractableObject)
    /// </summary>
    public static bool CheckIfInteractable()
    {
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero))
        {
            if (hit.collider.GetComponentInParent<InteractableObject>())
            {
                return true;
            }
        }
        return false;
    }

    private static List<RaycastResult> RaycastUnderPointer()
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);
        return results;
    }
}
