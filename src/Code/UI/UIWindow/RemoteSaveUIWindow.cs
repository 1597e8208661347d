/*
 * Lets the player name the current level and upload it to the server. Open sets
 * GameManager.IsInMenu, fills the name field with the current level name and wires the save and
 * cancel buttons; Close clears IsInMenu and destroys the instance. SaveRemote checks the name
 * locally and, if it passes, starts LoginBeforeUploadChecks on GameManager. That coroutine
 * connects and queries whether the level exists, and it returns to editor mode whenever the online
 * state is Offline. AllowSave is a public coroutine that sends the map data and closes the window
 * unless the state ends up Offline.
 */
using System.Collections;
using Crosstales.BWF.Manager;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class RemoteSaveUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/RemoteSaveUIWindow";

    private Button _remoteSaveBtn;
    private Button _cancelSaveBtn;

    private InputField _mapNameInputField;
    
    public static RemoteSaveUIWindow ActiveUIWindow { get; private set; }

    public static RemoteSaveUIWindow OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }
        GameObject parent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<RemoteSaveUIWindow>(WindowLocation), parent.transform);
        return ActiveUIWindow;
    }
    
    public override void Open()
    {
        base.Open();
        GameManager.IsInMenu = true;
        
        _remoteSaveBtn = transform.Find("RemoteSaveButton").GetComponent<Button>();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_remoteSaveBtn.gameObject);


        _remoteSaveBtn.onClick.AddListener(SaveRemote);
        _remoteSaveBtn.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
        
        _mapNameInputField = transform.Find("RemoteSaveMapName").GetComponent<InputField>();
        _mapNameInputField.text = GameManager.Instance.CurrentLevelName;
        
        _cancelSaveBtn = transform.Find("Cancel").GetComponent<Button>();
        // Cancel plays the click sound itself and returns to editor mode before closing.
        _cancelSaveBtn.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayButtonClickSound();
            GameManager.Instance.OpenEditorMode();
            Close();
        });
    }
    
    public override void Close()
    {
        GameManager.IsInMenu = false;
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }
    
    private void SaveRemote()
    {
        // Rejects empty names and names with a leading or trailing space. The Length test comes
        // first, so the index lookups are never reached on an empty field.
        if (_mapNameInputField.text.Length == 0 || _mapNameInputField.text[0] == ' ' || _mapNameInputField.text[_mapNameInputField.text.Length - 1] == ' ')
        {
            GameManager.CreateErrorWindow(() =>
            {

            }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT");
            return;
        }
        // The length must be 5 to 24 characters: "maps" (4) fails, a 24-character name passes and
        // a 25-character name fails.
        if (StaticFunctions.ContainsIllegalCharacters(_mapNameInputField.text) || _mapNameInputField.text.Length < 5 || _mapNameInputField.text.Length >= 25)
        {
            GameManager.CreateErrorWindow(() =>
            {

            }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT");
            return;
        }
        
        // A name flagged by BadWordManager also clears the field, while the earlier checks leave
        // the typed text in place.
        if (BadWordManager.Contains(_mapNameInputField.text))
        {
            GameManager.CreateErrorWindow(() =>
            {
                
            }, "INVALID_FILE_NAME_TEXT", "ERROR_TITLE_TEXT");
            _mapNameInputField.text = "";
            return;
        }

        // Started on GameManager rather than this window, so the coroutine keeps running after
        // this window is destroyed.
        GameManager.Instance.StartCoroutine(LoginBeforeUploadChecks());
    }

    private IEnumerator LoginBeforeUploadChecks()
    {
        Debug.Log("Attempting to login before performing remote save");
        yield return GameManager.Instance.ConnectOnline(false);
        // When the connection attempt leaves the state Offline, the loading screen is closed if
        // present, an error is shown and editor mode is reopened before this window closes.
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                LoadingScreenUIWindow.ActiveUIWindow.Close();
            }
            GameManager.CreateErrorWindow(()=>
            {

            },"UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE");
            GameManager.Instance.OpenEditorMode();
            Close();
            yield break;
        }

        yield return DBManager.LevelExists(_mapNameInputField.text);

        // Repeats the same Offline check after the existence query.
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                LoadingScreenUIWindow.ActiveUIWindow.Close();
            }
            GameManager.CreateErrorWindow(() =>
            {

            }, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE");
            GameManager.Instance.OpenEditorMode();
            Close();
            yield break;
        }
    }

    public IEnumerator AllowSave()
    {
        // Sends the text currently in the field as the map name.
        yield return GameManager.Instance.SendMapDataToServer(_mapNameInputField.text);
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
        {
            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                LoadingScreenUIWindow.ActiveUIWindow.Close();
            }
            GameManager.CreateErrorWindow(()=>
            {

            },"UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE");
            GameManager.Instance.OpenEditorMode();
            // On this path only editor mode is reopened and the window is not closed; Close runs
            // only when the send leaves the state other than Offline.
            yield break;
        }
        Close();
    }

}
