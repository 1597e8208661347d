using TMPro;
using UnityEngine;

/// <summary>
/// Shows the name of the current map at the top of the screen, in the editor and in play. The editor's top bar takes its
/// place while an object is selected: Close hides the display, CreateMapNameDisplay shows it again.
/// </summary>
public class MapNameDisplay : MonoBehaviour
{
    public const string SpawnLocation = "Canvas/SafeArea";
    public const string WindowLocation = "UI/LevelEditorUI/MapNameDisplay";

    public static MapNameDisplay ActiveUIWindow { get; private set; }

    /// <summary>Shows the display with the current map's name, creating it the first time.</summary>
    public static MapNameDisplay CreateMapNameDisplay()
    {
        if (!ActiveUIWindow)
        {
            GameObject spawnParent = GameObject.Find(SpawnLocation);
            ActiveUIWindow = Instantiate(Resources.Load<MapNameDisplay>(WindowLocation), spawnParent.transform);
        }

        string mapName = GameManager.Instance.CurrentLevelNameTranslated;
        if (string.IsNullOrEmpty(mapName))
        {
            mapName = GameManager.Instance.CurrentLevelName;
        }
        ActiveUIWindow.transform.Find("MapNameText").GetComponent<TextMeshProUGUI>().text = mapName;
        ActiveUIWindow.gameObject.SetActive(true);

        return ActiveUIWindow;
    }

    /// <summary>Hides the display.</summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
