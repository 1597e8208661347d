/*
 * Shows one popup with a map's like, dislike, played and cleared counts and its name. OpenWindow
 * closes any open window, loads the prefab from Resources and instantiates it under the object
 * found by SpawnLocation, keeping it in the static ActiveUIWindow. The caller must then call Init,
 * which finds child widgets by name before SetValues writes to them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapInformationUIWindow : UIWindow
{
    /// <summary>
    /// Shared by all instances; Close on any instance destroys the window held here.
    /// </summary>
    public static MapInformationUIWindow ActiveUIWindow { get; private set; }

    Button _closeButton;

    public const string WindowLocation = "UI/UIWindows/MyMapsInformationUIWindow";

    TextMeshProUGUI _likeText;

    TextMeshProUGUI _dislikeText;

    TextMeshProUGUI _playedText;

    TextMeshProUGUI _clearedText;

    TextMeshProUGUI _levelName;

    public static MapInformationUIWindow OpenWindow()
    {
        // Unity's bool check is false for a destroyed window as well as null, so a closed window
        // is skipped.
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject spawnLocaton = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<MapInformationUIWindow>(WindowLocation), spawnLocaton.transform);

        return ActiveUIWindow;
    }

    public void Init(int likeCount, int dislikeCount, int playedCount, int clearedCount, string levelName)
    {
        _closeButton = transform.Find("Close_Btn").GetComponent<Button>();
        _closeButton.onClick.AddListener(Close);
        _closeButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _likeText = transform.Find("LikeText").GetComponent<TextMeshProUGUI>();
        _dislikeText = transform.Find("DislikeText").GetComponent<TextMeshProUGUI>();
        _playedText = transform.Find("PlayedText").GetComponent<TextMeshProUGUI>();
        _clearedText = transform.Find("ClearedText").GetComponent<TextMeshProUGUI>();
        _levelName = transform.Find("LevelName").GetComponent<TextMeshProUGUI>();

        SetValues(likeCount, dislikeCount, playedCount, clearedCount, levelName);
    }

    /// <summary>
    /// Needs Init to have cached the text fields first, or they are still null.
    /// </summary>
    public void SetValues(int likeCount, int dislikeCount, int playedCount, int clearedCount, string levelName)
    {
        _likeText.text = likeCount.ToString();
        _dislikeText.text = dislikeCount.ToString();
        _playedText.text = playedCount.ToString();
        _clearedText.text = clearedCount.ToString();
        _levelName.text = levelName;
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            // The static is not cleared, but the Unity bool check then treats it as absent.
            Destroy(ActiveUIWindow.gameObject);
        }
    }
}
