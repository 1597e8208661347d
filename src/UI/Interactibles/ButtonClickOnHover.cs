/*
 * Presses the attached Button as soon as it gains selection, but only while a controller is in
 * use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickOnHover : MonoBehaviour, ISelectHandler
{
    Button _currentButton;

    public void Start()
    {
        // Left null when no Button is attached, and OnSelect then does nothing.
        _currentButton = GetComponent<Button>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if(PlayerInput.UsingController)
        {
            if (_currentButton)
            {
                _currentButton.onClick.Invoke();
            }
        }
    }
}
