using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens when an online map has been cleared: the player likes or dislikes the map, the vote goes to the server
/// and the game returns to the online maps.
/// </summary>
public class VotingUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/VotingWindow";

    private Button _likeButton;
    private Button _dislikeButton;

    public static VotingUIWindow ActiveUIWindow { get; private set; }

    public static VotingUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<VotingUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();

        _likeButton = transform.Find("LikeButton").GetComponent<Button>();
        _likeButton.onClick.AddListener(LikeMap);
        _likeButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        _dislikeButton = transform.Find("DislikeButton").GetComponent<Button>();
        _dislikeButton.onClick.AddListener(DislikeMap);
        _dislikeButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_likeButton.gameObject);
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    private void LikeMap()
    {
        GameManager.Instance.StartCoroutine(VoteAndReturn(DBManager.LikeGameAndReturnToMenu()));
        Close();
    }

    private void DislikeMap()
    {
        GameManager.Instance.StartCoroutine(VoteAndReturn(DBManager.DislikeGameAndReturnToMenu()));
        Close();
    }

    /// <summary>
    /// Sends the vote, then goes back to the online maps (when the server was out of reach, the vote has already
    /// returned to the main menu)
    /// </summary>
    private static IEnumerator VoteAndReturn(IEnumerator vote)
    {
        yield return vote;
        if (GameManager.Instance.CurrentNetworkState == OnlineState.Online)
        {
            yield return DBManager.GoBackToOnlineMaps();
        }
    }
}
