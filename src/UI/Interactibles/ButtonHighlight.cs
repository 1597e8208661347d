using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells its listeners when the pointer enters or leaves this UI object, passing the object:
/// the menus highlight their buttons with it, the editor shows its tooltips.
/// </summary>
public class ButtonHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public event Action<GameObject> OnPointerEntered;

    public event Action<GameObject> OnPointerExited;

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEntered?.Invoke(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExited?.Invoke(gameObject);
    }
}
