/*
 * Shows an objective button's tooltip in ObjectiveUI when the button becomes selected, and hides
 * it on deselect or pointer exit. Pointer enter selects the button, so mouse hover and controller
 * focus go through the same OnSelect path. A mouse click also highlights this button in
 * SelectionColor and resets every other objective button to white.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectiveButtonInteractions : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerExitHandler, IPointerEnterHandler
{
    public Color SelectionColor;

    public string Tooltip { get; set; }
    public bool IsTranslationKey { get; set; }

    public void OnSelect(BaseEventData eventData)
    {
        ObjectiveUI.ActiveUIWindow.ShowTooltip(Tooltip, transform.position, IsTranslationKey);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        ObjectiveUI.ActiveUIWindow.HideTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ObjectiveUI.ActiveUIWindow.HideTooltip();

        if (EventSystem.current.currentSelectedGameObject != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Selecting the button raises OnSelect, which shows the tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    /// <summary>
    /// Skipped when using a controller. ColorBlock is a struct, so each one is copied, changed and
    /// assigned back. Every button is reset to white first, so only this one keeps SelectionColor.
    /// </summary>
    public void OnButtonClick()
    {
        if (!PlayerInput.UsingController && ObjectiveUI.ActiveUIWindow)
        {
            foreach (GameObject obj in ObjectiveUI.ActiveUIWindow.ObjectivesUIList)
            {
                ColorBlock cb = obj.GetComponent<Button>().colors;
                cb.normalColor = Color.white;
                obj.GetComponent<Button>().colors = cb;
            }
            ObjectiveUI.ActiveUIWindow.ShowTooltip(Tooltip, transform.position, IsTranslationKey);

            ColorBlock cb2 = GetComponent<Button>().colors;
            cb2.normalColor = SelectionColor;
            GetComponent<Button>().colors = cb2;
        }
    }
}
