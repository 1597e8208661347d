/*
 * Each frame, while the assigned selectable holds event-system focus, a horizontal menu axis past
 * 0.8 or a held left or right button moves the slider by one unit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControllerMoveScrolBar : MonoBehaviour
{
    public Slider SliderUI;
    public Selectable ButtonSelected;

    void Update()
    {
        // Checked every frame, so holding the input changes the value by one per frame, and the
        // else-if gives right priority when both directions are active.
        if (GameManager.Instance.RewiredPlayer.GetAxisRaw("MenuHorizontal") > 0.8f || GameManager.Instance.RewiredPlayer.GetButton("MenuRight"))
        {
            if (EventSystem.current != null && SliderUI != null && ButtonSelected != null && ButtonSelected.gameObject == EventSystem.current.currentSelectedGameObject)
            {
                SliderUI.value = SliderUI.value + 1;
            }
        }
        else if (GameManager.Instance.RewiredPlayer.GetAxisRaw("MenuHorizontal") < -0.8f || GameManager.Instance.RewiredPlayer.GetButton("MenuLeft"))
        {
            if (EventSystem.current != null && SliderUI != null && ButtonSelected != null && ButtonSelected.gameObject == EventSystem.current.currentSelectedGameObject)
            {
                SliderUI.value = SliderUI.value - 1;
            }
        }
    }
}
