using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of the game's windows. A window's static OpenWindow() instantiates its prefab under SpawnLocation and keeps it
/// in its own ActiveUIWindow; Unity then calls Start, which opens the window, where it finds and wires its children.
/// </summary>
public class UIWindow : MonoBehaviour
{
    /// <summary>The canvas object the windows are spawned under.</summary>
    public const string SpawnLocation = "Canvas/SafeArea";

    /// <summary>The window opened last, of whatever type.</summary>
    public static UIWindow ActiveUIWindow { get; private set; }

    /// <summary>Opens the window once it is in the scene.</summary>
    public virtual void Start()
    {
        Open();
    }

    /// <summary>Sets the window up; a window overrides it to find and wire its children.</summary>
    public virtual void Open()
    {
        ActiveUIWindow = this;
    }

    /// <summary>Closes the window by destroying it.</summary>
    public virtual void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>Hides the controller prompts (the XBOX, PS4 and Switch children) of a button.</summary>
    protected void DisableButtons(Button button)
    {
        button.transform.Find("XBOX").gameObject.SetActive(false);
        button.transform.Find("PS4").gameObject.SetActive(false);
        button.transform.Find("Switch").gameObject.SetActive(false);
    }

    /// <summary>Shows the Xbox controller prompt of a button.</summary>
    protected void EnableXboxButton(Button button)
    {
        button.transform.Find("XBOX").gameObject.SetActive(true);
        button.transform.Find("PS4").gameObject.SetActive(false);
        button.transform.Find("Switch").gameObject.SetActive(false);
    }

    /// <summary>Shows the PlayStation controller prompt of a button.</summary>
    protected void EnablePSButton(Button button)
    {
        button.transform.Find("XBOX").gameObject.SetActive(false);
        button.transform.Find("PS4").gameObject.SetActive(true);
        button.transform.Find("Switch").gameObject.SetActive(false);
    }

    /// <summary>Shows the Switch controller prompt of a button.</summary>
    protected void EnableSwitchButton(Button button)
    {
        button.transform.Find("XBOX").gameObject.SetActive(false);
        button.transform.Find("PS4").gameObject.SetActive(false);
        button.transform.Find("Switch").gameObject.SetActive(true);
    }
}
