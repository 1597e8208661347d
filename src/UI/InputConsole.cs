/*
 * At start, hides the linked button and makes the linked input field interactable for typing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputConsole : MonoBehaviour, IDeselectHandler
{
    public InputField ConnectedIputField;
    public Button ConnectedButton;

    // Use this for initialization
    void Start()
    {
        ConnectedButton.gameObject.SetActive(false);
        ConnectedIputField.interactable = true;
    }

    void ButtonPressed()
    {

    }

    public void OnDeselect(BaseEventData eventData)
    {

    }
}
