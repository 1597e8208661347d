/*
 * Lists the signed-in user's published maps, fetched from the server, as buttons that each open a
 * details window or delete the map. OpenWindow closes any existing instance and spawns the prefab
 * under the spawn-location object. Open then starts the load coroutine on the GameManager and
 * wires the back button. Update maps controller or keyboard input to the back action, which closes
 * an open details window before leaving for the online menu. Close destroys the active instance,
 * closes any loading screen and clears the static reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyMapsUIWindow : UIWindow
{
    /// <summary>
    /// Each row's button listeners look up their map here by a fixed index, so the list must keep
    /// its order once the buttons are built.
    /// </summary>
    private List<MapInfo> _mapButtons = new List<MapInfo>();
    private GameObject _exampleButton;
    private Button _backButton;

    public const string WindowLocation = "UI/UIWindows/MyMapsUIWindow";

    public static MyMapsUIWindow ActiveUIWindow { get; private set; }

    public static MyMapsUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }
        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<MyMapsUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }

    public override void Open()
    {
        base.Open();
        // The coroutine runs on the GameManager instance rather than on this window.
        GameManager.Instance.StartCoroutine( LoadCurrentUserMapsFromDB());
        _backButton = transform.Find("BackButton").GetComponent<Button>();
        _backButton.onClick.AddListener(ReturnToMainMenu);
        _backButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
    }
    
    private void Update()
    {
        // While an error, confirmation or loading window is showing, back input is ignored so it
        // cannot act behind that window.
        if (GameManager.ErrorWindow || GameManager.ConfirmationWindow || LoadingScreenUIWindow.ActiveUIWindow)
        {
            return;
        }
        if (PlayerInput.UsingController)
        {
            // On a controller the on-screen back button cannot be clicked, only the Xbox glyph is
            // shown, and "Deselect" acts as back.
            _backButton.interactable = false;
            _backButton.transform.Find("XBOX").gameObject.SetActive(true);
            _backButton.transform.Find("PS4").gameObject.SetActive(false);
            _backButton.transform.Find("Switch").gameObject.SetActive(false);

            if (GameManager.Instance.RewiredPlayer.GetButtonDown("Deselect"))
            {
                if (MapInformationUIWindow.ActiveUIWindow)
                {
                    MapInformationUIWindow.ActiveUIWindow.Close();
                } else {
                    ReturnToMainMenu();
                }
            }
        }
        else
        {
            // Without a controller, "OpenMenu" acts as back and all controller glyphs are hidden.
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("OpenMenu"))
            {
                if (MapInformationUIWindow.ActiveUIWindow)
                {
                    MapInformationUIWindow.ActiveUIWindow.Close();
                }
                else
                {
                    ReturnToMainMenu();
                }
            }
            _backButton.interactable = true;
            _backButton.transform.Find("XBOX").gameObject.SetActive(false);
            _backButton.transform.Find("PS4").gameObject.SetActive(false);
            _backButton.transform.Find("Switch").gameObject.SetActive(false);
        }       
    }

    public override void Close()
    {
        Debug.Log("Close my maps window");
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
        
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        ActiveUIWindow = null;
    }

    private void ReturnToMainMenu()
    {
        // The online menu is opened before this window is destroyed.
        OnlineMenuUIWindow.OpenWindow();
        Close();
    }
    
    public IEnumerator LoadCurrentUserMapsFromDB()
    {
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_PUBLISHED_MAPS"));
        transform.Find("SelectionGroup/Scroll View/Viewport/Content/NoneAvailableText").gameObject.SetActive(false);
        _exampleButton = transform.Find("SelectionGroup/Scroll View/Viewport/Content/ExampleButton").gameObject;
        _exampleButton.SetActive(false);
        bool success = false;
        string[] data = null;

        Debug.Log("Fetching my maps from the server");
        // The callback only copies the results into these locals, which are checked once the
        // download has finished.
        yield return DBManager.DownloadCurrentUserMapsFromDB((DBsuccess, DBdata) =>
        {
            success = DBsuccess;
            data = DBdata;
        });

        if (!success || data == null)
        {
            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE","FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        // Element 0 is skipped and each map takes the next seven fields, in the order of the
        // initializer below. For example, 15 elements give two maps, starting at i = 1 and i = 8.
        for (int i = 1; i < data.Length; i+= 7)
        {
            MapInfo mapInfo = new MapInfo
            {
                LevelName = data[i], 
                MapId = int.Parse(data[i + 1]), 
                Username = data[i + 2], 
                Likes = int.Parse(data[i + 3]), 
                Dislikes = int.Parse(data[i + 4]), 
                AmountPlayed = int.Parse(data[i + 5]),
                AmountCleared = int.Parse(data[i + 6]), 
            };
            _mapButtons.Add(mapInfo);
            // Waits one frame after each parsed map.
            yield return null;
        }
        
        _mapButtons.Sort(SortByScore);

        Transform parent = transform.Find("SelectionGroup/Scroll View/Viewport/Content");
        for (int i = 0; i < _mapButtons.Count; i++)
        {
            GameObject prefabButton = Instantiate(_exampleButton, parent);
            _mapButtons[i].LinkedButton = prefabButton;
            prefabButton.SetActive(true);
            
            // Likes is divided by a float, so this is real division, and the denominator is at
            // least 1, so zero votes gives 0. For example, 3 likes and 1 dislike give 0.75.
            float score = Mathf.Clamp(_mapButtons[i].Likes / Mathf.Max(1f, _mapButtons[i].Likes + _mapButtons[i].Dislikes), 0, float.MaxValue);
            // The percentage is truncated; for example, 3 clears out of 8 plays gives 37. When
            // nothing has been played, the label shows "-" instead.
            int clearedPerc = _mapButtons[i].AmountPlayed == 0 ? 0 : (int)((float)_mapButtons[i].AmountCleared / _mapButtons[i].AmountPlayed * 100);
            Image[] images = prefabButton.transform.Find("MapInfoButton/Likes").GetComponentsInChildren<Image>();
            
            // Each image stands for 0.2 of the score: full if more than 0.2 remains, half if more
            // than 0.1 remains, otherwise empty. With five images, 0.75 gives full, full, full,
            // half, empty.
            for (int j = 0; j < images.Length; j++)
            {
                if (score > 0.2f)
                {
                    images[j].fillAmount = 1;
                }
                else if (score > 0.1f)
                {
                    images[j].fillAmount = 0.5f;
                }
                else
                {
                    images[j].fillAmount = 0;
                }
                score -= 0.2f;
            }
            
            prefabButton.transform.Find("MapInfoButton/NameOfTheMap").GetComponent<TextMeshProUGUI>().text = _mapButtons[i].LevelName;
            prefabButton.transform.Find("MapInfoButton/ClearPercent").GetComponent<TextMeshProUGUI>().text = _mapButtons[i].AmountPlayed == 0 ? "-" : clearedPerc + "%";

            // Copies the loop index so that each row's listeners capture their own row.
            int idx = i;
            prefabButton.transform.Find("MapInfoButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                GameManager.Instance.PlayButtonClickSound();
                MapInformationUIWindow.OpenWindow();
                MapInformationUIWindow.ActiveUIWindow.Init(_mapButtons[idx].Likes, _mapButtons[idx].Dislikes, _mapButtons[idx].AmountPlayed, _mapButtons[idx].AmountCleared, _mapButtons[idx].LevelName);

            });
            prefabButton.transform.Find("DeleteButton").GetComponent<Button>().onClick.AddListener(delegate
            {
                GameManager.Instance.PlayButtonClickSound();
                // Deletion runs only on confirm; the cancel callback does nothing.
                GameManager.CreateConfirmationWindow(() =>
                {
                    DeleteMap(idx);
                }, () =>
                {
                    //cancel
                }, "DELETE_MAP_FROM_DATABASE", "REMOVE_MAP_TITLE");
            });

            yield return null;
        }
        
        // With no maps, the placeholder text hidden at load start is shown again.
        if (_mapButtons.Count <= 0)
        {
            transform.Find("SelectionGroup/Scroll View/Viewport/Content/NoneAvailableText").gameObject.SetActive(true);
        }

        LoadingScreenUIWindow.ActiveUIWindow?.Close();
        
    }

    /// <summary>
    /// Sorts by likes in descending order; List.Sort is not stable, so the order of tied maps is
    /// not fixed.
    /// </summary>
    private static int SortByScore(MapInfo p1, MapInfo p2)
    {
        return p2.Likes.CompareTo(p1.Likes);
    }

    private void DeleteMap(int idx)
    {
        // Shows a loading screen, then starts removing the map by its server id; the list and its
        // buttons are not changed here.
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/REMOVE_MAP_TITLE"));
        GameManager.Instance.StartCoroutine(DBManager.RemovemapFromDatabase(_mapButtons[idx].MapId));
    }
}
