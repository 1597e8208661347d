/*
 * Saves the level editor's scene objects and rebuilds scenes from saved data, mostly as Unity
 * coroutines that callers run one after another. Saving groups every non-deleted object in
 * UniqueIdentificationComponent.AllUniqueObjects by prefab id into a SaveInfo. It turns that into
 * JSON, wraps the string with BinaryFormatter and Base64-encodes the bytes for a file or the
 * server. Loading reverses those steps from a file, a Resources asset, a SwitchClass save or
 * server bytes, then runs ClearPlayAreaOverTime before SpawnItemsFromSaveOverTime, and only after
 * that enters editor or play mode. Clearing fills the loading bar's first half and spawning its
 * second, and static flags such as LoadingMainMenuScene, CanLinkToParent and the translation
 * fields carry state across frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Every member is static, so saving and loading need no instance of this component in the scene.
/// </summary>
[Serializable]
public class LevelEditorSaveLoad : MonoBehaviour
{
    /// <summary>
    /// True from the start of LoadMainMenuScene until it finishes or fails, so other code can tell
    /// a main menu load is running.
    /// </summary>
    public static bool LoadingMainMenuScene { get; private set; } = false;
    
    /// <summary>
    /// Saves always write _newFileExtension; the file loaders try it first and fall back to this
    /// extension, reading both the same way.
    /// </summary>
    private const string _oldFileExtension = ".txt";
    private const string _newFileExtension = ".hidden";

    private const string mountName = "MySave";
    public static byte[] LoadLevelData;
    public static bool LoadingDone;
    /// <summary>
    /// Kept false while SpawnItemsFromSaveOverTime creates objects and set true once every saved
    /// object exists.
    /// </summary>
    public static bool CanLinkToParent = false;

    /// <summary>
    /// Builds a SaveInfo with HasBeenUploadedToServer true, encodes it exactly like SaveLevel and
    /// waits on DBManager.SaveLevelRemote with the Base64 text. The file loaders turn that true
    /// flag into CanSaveRemote false.
    /// </summary>
    public static IEnumerator RemoteSaveLevel(string levelName)
    {
        string level = JsonUtility.ToJson(new SaveInfo
        {
            LevelName = levelName,
            ObjectsSavingList = CollectObjectsToSave(),
            TimePeriodColor = (int)GameManager.LevelBuilderSettings.LastColor,
            HasBeenUploadedToServer = true
        });

        // BinaryFormatter writes the JSON as a single string record, which ReadSerializedString
        // reads back by hand.
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        using (stream)
        {
            bf.Serialize(stream, level);
        }

        // MemoryStream.ToArray still returns the written bytes after the using block has disposed
        // the stream.
        var encodedLevel = Convert.ToBase64String(stream.ToArray());
        yield return (DBManager.SaveLevelRemote(levelName, encodedLevel));
    }
    /// <summary>
    /// Unlike the file loaders, bytes here is the raw BinaryFormatter payload with no Base64 layer.
    /// On success the order is clear, spawn, report the load, count a play, start play mode, then
    /// mark the map id played. The loading screen closes one frame after IsInPlayMode is set.
    /// </summary>
    public static IEnumerator RemoteLoadLevel(byte[] bytes, string levelName)
    {
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_TEXT") +
                                         levelName, false);
        SaveInfo info;
        try
        {
            string data;
            using (var stream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(stream);
            }

            info = JsonUtility.FromJson<SaveInfo>(data);
        }
        catch
        {
            // UnableToLoadMap is reported only when offline; in every failure case the loading
            // screen switches to the main menu title and ReturnToMainMenu shows the error.
            if (GameManager.Instance.CurrentNetworkState == OnlineState.Offline)
            {
                GameManager.Instance.StartCoroutine(DBManager.UnableToLoadMap());
            }


            LoadingScreenUIWindow.OpenWindow("LOADING_MAIN_MENU_TITLE", true);
            DBManager.ReturnToMainMenu("ERROR_TITLE_TEXT", "FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        yield return ClearPlayAreaOverTime();
        // Passing false keeps the loading screen open until play mode has started.
        yield return SpawnItemsFromSaveOverTime(info, false);
        yield return DBManager.AbleToLoad();
        yield return (DBManager.AddPlaysToMap());
        yield return GameManager.Instance.StartPlayMode(null, levelName, false);
        yield return OnlineMapDataSaveLoad.MarkMapIdAsPlayed(DBManager.CurrentMapInfo.MapId);
        GameManager.Instance.IsInPlayMode = true;
        yield return null;
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }
    }

    /// <summary>
    /// leveldata is plain JSON here, parsed without Base64 or ReadSerializedString. CurrentMapInfo
    /// is filled from the arguments before spawning, so SpawnItemsFromSaveOverTime sees it set and
    /// collects objective tooltips for translation.
    /// </summary>
    public static IEnumerator LoadRandomRemoteLevel(string leveldata, string levelName, int mapId, string username,
        int likes, int dislikes, int amountPlayed, int amountCleared)
    {
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_TEXT") +
                                         levelName, false);
        SaveInfo info;
        try
        {
            info = JsonUtility.FromJson<SaveInfo>(leveldata);
        }
        catch
        {
            // On a parse failure the game goes straight back to the main menu and shows the error
            // window.
            GameManager.Instance.StartCoroutine(DBManager.UnableToLoadMap());
            LoadingScreenUIWindow.OpenWindow("LOADING_MAIN_MENU_TITLE", true);
            GameManager.Instance.ToggleMainMenu(true);
            GameManager.CreateErrorWindow(() => { }, "FAILED_TO_LOAD_ERROR_TEXT",
                "ERROR_TITLE_TEXT");
            yield break;
        }

        // Started without waiting, so it runs alongside the rest of this load.
        GameManager.Instance.StartCoroutine(DBManager.AbleToLoad());
        DBManager.CurrentMapInfo = new MapInfo
        {
            LevelName = levelName,
            MapId = mapId,
            Username = username,
            Likes = likes,
            Dislikes = dislikes,
            AmountCleared = amountCleared,
            AmountPlayed = amountPlayed
        };

        // A map with completed objectives stored under its name counts as played, so another
        // random map is requested instead. DBManager.MapsChecked, which this method only resets,
        // caps the retries: above 10, it returns to the main menu and shows the no-unplayed-map
        // error after half a second.
        if (ObjectivesSaveLoad.CollectCompletedObjectives(DBManager.CurrentMapInfo.LevelName).Count > 0)
        {
            if (DBManager.MapsChecked > 10)
            {
                DBManager.MapsChecked = 0;
                GameManager.Instance.ToggleMainMenu(true);

                yield return new WaitForSeconds(.5f);
                GameManager.CreateErrorWindow(() => { }, "UNABLE_TO_FIND_UNPLAYED_MAP_TEXT",
                    "ERROR_TITLE_TEXT");

                yield break;
            }

            // The new request runs in its own coroutine and this one ends, leaving the loading
            // screen open for it.
            GameManager.Instance.StartCoroutine(DBManager.LoadRandomRemoteLevel());
            yield break;
        }

        yield return ClearPlayAreaOverTime();
        yield return SpawnItemsFromSaveOverTime(info, false);
        yield return
            GameManager.Instance.StartPlayMode(null, DBManager.CurrentMapInfo.LevelName +
                                                     "\n" + DBManager.CurrentMapInfo.Username, false);
        yield return DBManager.AddPlaysToMap();
        yield return OnlineMapDataSaveLoad.MarkMapIdAsPlayed(DBManager.CurrentMapInfo.MapId);
        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        // Reached only after an unplayed map has loaded, so the retry count starts fresh for the
        // next request.
        DBManager.MapsChecked = 0;
        GameManager.Instance.IsInPlayMode = true;
    }

    /// <summary>
    /// Writes the scene as Base64 text to folderLocation/levelName plus _newFileExtension. The name
    /// "AutoSave" or a missing GameManager skips updating CurrentLevelName and FolderLocation, so
    /// an autosave does not change which level the game treats as open. HasBeenUploadedToServer
    /// keeps its default false here.
    /// </summary>
    public static void SaveLevel(string folderLocation, string levelName)
    {
        if (levelName != "AutoSave" && GameManager.Instance)
        {
            GameManager.Instance.CurrentLevelName = levelName;
            GameManager.Instance.FolderLocation = folderLocation;
        }


        // CreateFolder runs only for a non-null folder.
        if (folderLocation != null)
        {
            StaticFunctions.CreateFolder(folderLocation);
        }

        string filename = folderLocation + "/" + levelName + _newFileExtension;


        string level = JsonUtility.ToJson(new SaveInfo
        {
            LevelName = levelName,
            ObjectsSavingList = CollectObjectsToSave(),
            TimePeriodColor = (int) GameManager.LevelBuilderSettings.LastColor
        });

        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        using (stream)
        {
            bf.Serialize(stream, level);
        }

        var encodedLevel = Convert.ToBase64String(stream.ToArray());
        // Only ArgumentException is caught, so an invalid file name is just logged; other
        // exceptions from WriteAllText reach the caller.
        try
        {
            File.WriteAllText(filename, encodedLevel);
        }
        catch (ArgumentException)
        {
            Debug.LogError("File name is not allowed: " + filename);
        }
    }

    public static void SaveLevelSwitch(string levelName)
    {
    }

    public static IEnumerator SaveLevelPS4(string levelName)
    {
        yield break;
    }

    public static IEnumerator SaveLevelXBOX(string levelName)
    {
        yield break;
    }

    /// <summary>
    /// Returns one ObjectSavingInfo per distinct IdentificationNumber, in order of first
    /// appearance, each holding one SaveObjectSpecificData per non-deleted object with that id. For
    /// example, objects with ids 7, 3, 7 give two groups: id 7 with two entries and id 3 with one.
    /// </summary>
    private static List<ObjectSavingInfo> CollectObjectsToSave()
    {
        UniqueIdentificationComponent[] listObjs = UniqueIdentificationComponent.AllUniqueObjects.ToArray();

        List<ObjectSavingInfo> savingList = new List<ObjectSavingInfo>();

        // Every object, deleted or not, is first renamed to its index in the list, so ObjectName
        // and ParentObjId below are index strings; deleted objects still use up an index, so saved
        // names can skip numbers.
        int index = 0;
        foreach (UniqueIdentificationComponent obj in listObjs)
        {
            obj.name = index.ToString();
            index++;
        }

        foreach (UniqueIdentificationComponent obj in listObjs)
        {
            if (obj.IsDeleted)
            {
                continue;
            }

            bool objectAlreadyExistInSaveList = false;
            float adjustedScale;

            // Linear search for a group with the same id; when found, the entry is appended there
            // and the search stops.
            foreach (ObjectSavingInfo savingInfo in savingList)
            {
                if (savingInfo.ObjectId == obj.IdentificationNumber)
                {
                    List<PositionSave> movingPositionsSave = new List<PositionSave>();

                    var movingComponent = obj.GetComponent<CharacterMovebehaviour>();
                    if (movingComponent)
                    {
                        foreach (var pos in movingComponent.MoveLocations)
                        {
                            movingPositionsSave.Add(new PositionSave(pos.x, pos.y));
                        }
                    }

                    // For an object inside a building, the local x scale is multiplied by the
                    // building's local x scale: 0.5 inside a building scaled 2 is saved as 1. Only
                    // the x axis is read; on load, y becomes the absolute value of the stored x.
                    if (obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn)
                    {
                        adjustedScale = obj.transform.localScale.x *
                                        obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.transform
                                            .localScale.x;
                    }
                    else
                    {
                        adjustedScale = obj.transform.localScale.x;
                    }

                    // IsObjective, TooltipInfo and HasTranslationKey fall back to false or empty
                    // without an InteractableObject, and the tooltip is stored only for
                    // objectives. ParentObjId parses the building's name, which the renaming pass
                    // set to an index when the building is in AllUniqueObjects; -1 marks no
                    // building.
                    savingInfo.ObjectData.Add(new SaveObjectSpecificData()
                    {
                        Scale = adjustedScale,
                        ObjectName = obj.name,
                        IsObjective = obj.GetComponent<InteractableObject>()
                            ? obj.GetComponent<InteractableObject>().IsObjectiveToFind
                            : false,
                        Location = new PositionSave {x = obj.transform.position.x, y = obj.transform.position.y},
                        TooltipInfo = (obj.GetComponent<InteractableObject>() &&
                                       obj.GetComponent<InteractableObject>().IsObjectiveToFind)
                            ? obj.GetComponent<InteractableObject>().TooltipToFindObject
                            : "",
                        HasTranslationKey = obj.GetComponent<InteractableObject>() && obj.GetComponent<InteractableObject>().IsTranslationKey,
                        MovingLocations = movingPositionsSave,
                        AnimationType = (obj.GetComponent<AnimationHandler>()) 
                            ? obj.GetComponent<AnimationHandler>().CurrentAnimationType : AnimationTypes.Default, 
                        SkinIndex = (obj.GetComponent<AnimationHandler>() ) ? obj.GetComponent<AnimationHandler>().CurrentSkinIndex : 0,
                        DepthLayer = obj.GetComponent<UniqueIdentificationComponent>().DepthLayer,
                        ParentObjId = (obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn) ? int.Parse(obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.name) : -1
                    });
                    objectAlreadyExistInSaveList = true;
                    break;
                }
            }

            // Builds the same entry as above, but in a new group for an id not seen yet.
            if (!objectAlreadyExistInSaveList)
            {
                List<PositionSave> movingPositionsSave = new List<PositionSave>();

                var movingComponent = obj.GetComponent<CharacterMovebehaviour>();
                if (movingComponent)
                {
                    foreach (var pos in movingComponent.MoveLocations)
                    {
                        movingPositionsSave.Add(new PositionSave(pos.x, pos.y));
                    }
                }

                List<SaveObjectSpecificData> data = new List<SaveObjectSpecificData>();
                if (obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn)
                {
                    adjustedScale = obj.transform.localScale.x *
                                    obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.transform
                                        .localScale.x;
                }
                else
                {
                    adjustedScale = obj.transform.localScale.x;
                }
                
                data.Add(new SaveObjectSpecificData()
                {
                    Scale = adjustedScale,
                    ObjectName = obj.name,
                    IsObjective = obj.GetComponent<InteractableObject>()
                        ? obj.GetComponent<InteractableObject>().IsObjectiveToFind
                        : false,
                    Location = new PositionSave {x = obj.transform.position.x, y = obj.transform.position.y},
                    TooltipInfo = (obj.GetComponent<InteractableObject>() &&
                                   obj.GetComponent<InteractableObject>().IsObjectiveToFind)
                        ? obj.GetComponent<InteractableObject>().TooltipToFindObject
                        : "",
                    HasTranslationKey = obj.GetComponent<InteractableObject>() && obj.GetComponent<InteractableObject>().IsTranslationKey,
                    MovingLocations = movingPositionsSave,
                    AnimationType = (obj.GetComponent<AnimationHandler>()) 
                        ? obj.GetComponent<AnimationHandler>().CurrentAnimationType : AnimationTypes.Default, 
                    SkinIndex = (obj.GetComponent<AnimationHandler>() ) ? obj.GetComponent<AnimationHandler>().CurrentSkinIndex : 0,
                    DepthLayer = obj.GetComponent<UniqueIdentificationComponent>().DepthLayer,
                    ParentObjId = (obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn) ? int.Parse(obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.name) : -1
                });
                savingList.Add(new ObjectSavingInfo
                {
                    ObjectId = obj.IdentificationNumber,
                    ObjectData = data
                });
            }
        }

        return savingList;
    }


    /// <summary>
    /// JsonUtility-serializable 2D point that the save and spawn code copy Vector2 values into and
    /// out of; the parameterless constructor lets CollectObjectsToSave use object initializer
    /// syntax.
    /// </summary>
    [Serializable]
    public class PositionSave
    {
        public float x;
        public float y;

        public PositionSave(float xpos, float ypos)
        {
            x = xpos;
            y = ypos;
        }
        
        /// <summary>
        /// Sets both coordinates to the same value.
        /// </summary>
        public PositionSave(float pos)
        {
            x = pos;
            y = pos;
        }

        public PositionSave()
        {
        }
    }

    /// <summary>
    /// ParentObjId -1 means the object sits in no building; otherwise it holds the building's saved
    /// ObjectName as a number, which spawning passes to LinkObjectsToTheirParents.
    /// </summary>
    [Serializable]
    public class SaveObjectSpecificData
    {
        public string ObjectName;
        public bool IsObjective;
        public string TooltipInfo;
        public bool HasTranslationKey;
        public PositionSave Location;
        /// <summary>
        /// Waypoints copied from CharacterMovebehaviour.MoveLocations; empty for objects without
        /// that component.
        /// </summary>
        public List<PositionSave> MovingLocations = new List<PositionSave>();
        public float Scale = 1;  // default scale is 1
        public AnimationTypes AnimationType;
        public int SkinIndex;
        public int DepthLayer = -1; // -1 = not set, IsOnForeground is used instead
        public bool IsOnForeground;
        public int ParentObjId = -1;
    }

    /// <summary>
    /// Groups all saved instances of one prefab; ObjectId is matched against the
    /// IdentificationNumber of the prefabs under Resources/LevelEditorObjects when spawning.
    /// </summary>
    [Serializable]
    public class ObjectSavingInfo
    {
        public int ObjectId;
        public List<SaveObjectSpecificData> ObjectData;
    }

    /// <summary>
    /// TimePeriodColor is the int value of TimePeriodeColor and indexes
    /// GameManager.BackgroundColors on load; HasBeenUploadedToServer decides CanSaveRemote in the
    /// file loaders.
    /// </summary>
    [Serializable]
    public class SaveInfo
    {
        public string LevelName;
        public List<ObjectSavingInfo> ObjectsSavingList;
        public int TimePeriodColor;
        public bool HasBeenUploadedToServer;
    }

    /// <summary>
    /// Reads back the string that BinaryFormatter.Serialize wrote in the save methods without
    /// deserializing through BinaryFormatter. It checks both record type bytes, skips the fixed
    /// header fields and the object id, then calls BinaryReader.ReadString, whose 7-bit length
    /// prefix matches the string record's. Any other layout throws InvalidDataException and a short
    /// stream throws EndOfStreamException; every caller here catches both inside its try block.
    /// Passing leaveOpen true leaves disposal to the caller's using block.
    /// </summary>
    private static string ReadSerializedString(Stream stream)
    {
        using (var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
        {
            // Stream header: record type, root id, header id, major and minor version
            if (reader.ReadByte() != 0)
            {
                throw new InvalidDataException("Unexpected save data header");
            }

            // These 16 bytes are the four 32-bit header fields after the record type byte.
            reader.ReadBytes(16);

            // String record: record type, object id, length-prefixed value
            if (reader.ReadByte() != 6)
            {
                throw new InvalidDataException("Unexpected save data record");
            }

            // The object id is discarded; only the string value is needed.
            reader.ReadInt32();
            return reader.ReadString();
        }
    }

    /// <summary>
    /// Loads a randomly chosen level from Resources SaveLoad/SaveFiles/MainMenuMaps as the main
    /// menu scene. Random.Range with int bounds excludes the maximum, so the index stays inside the
    /// array. closeLoadingScreenMidProcess becomes SpawnItemsFromSaveOverTime's closeLoadingScreen,
    /// while closeLoadingScreenAfter controls the close at the end.
    /// </summary>
    public static IEnumerator LoadMainMenuScene(bool closeLoadingScreenMidProcess = true,
        bool closeLoadingScreenAfter = true)
    {
        LoadingMainMenuScene = true;
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_MAIN_MENU"), false);
        string folderLocation = @"SaveLoad/SaveFiles/MainMenuMaps";
        GameManager.Instance.CanvasPanel.SetPlayField();

        TextAsset[] levelDataResources = Resources.LoadAll<TextAsset>(folderLocation);
        TextAsset level = levelDataResources[UnityEngine.Random.Range(0, levelDataResources.Length)];

        SaveInfo mainMenuData;
        try
        {
            Byte[] bytes = Convert.FromBase64String(level.ToString());
            var data = "";
            using (var memStream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(memStream);
            }

            mainMenuData = JsonUtility.FromJson<SaveInfo>(data);

            // Kept inside the try, so a TimePeriodColor outside BackgroundColors throws into the
            // failure path.
            GameManager.Instance.CanvasPanel.ChangeColorPlay(
                GameManager.Instance.BackgroundColors[mainMenuData.TimePeriodColor]);
        }
        catch
        {
            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
            // Reset on the failure path too, so the flag does not stay set after an error.
            LoadingMainMenuScene = false;
            yield break;
        }

        yield return ClearPlayAreaOverTime();
        yield return SpawnItemsFromSaveOverTime(mainMenuData, closeLoadingScreenMidProcess);


        GameManager.IsInMainMenu = true;
        GameManager.Instance.CanvasPanel.SetPlayField();
        if (closeLoadingScreenAfter)
        {
            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                LoadingScreenUIWindow.ActiveUIWindow.Close();
            }
        }

        LoadingMainMenuScene = false;
    }

    /// <summary>
    /// Runs at first launch: clears FIRST_TIME_OPEN, loads options and opens the privacy window
    /// only when the options are not flagged corrupt and the warning has not been shown.
    /// </summary>
    public static IEnumerator FirstTimeOpen()
    {
        GameManager.FIRST_TIME_OPEN = false;
        yield return null;
        // Reset before LoadOptions, so the check below reflects only this load.
        OptionsSaveLoad.CorruptedSaveFile = false;
        yield return OptionsSaveLoad.LoadOptions();
        yield return null;
        if (!OptionsSaveLoad.CorruptedSaveFile && !OptionsSaveLoad.Options.HasShownPrivacyWarning)
        {
            PrivacyPolicyUIWindow.OpenWindow();
        }
    }

    /// <summary>
    /// Loads a bundled level from Resources SaveLoad/SaveFiles/folderLocation/levelName, optionally
    /// starts play mode, and records which entry of levelData.LevelCollection was played. A missing
    /// asset leaves level null, so ToString throws inside the try and the game returns to the main
    /// menu.
    /// </summary>
    public static IEnumerator LoadPremadeGame(string folderLocation, LevelData levelData, string levelName,
        bool openPlaymode = false)
    {
        TextAsset level = Resources.Load<TextAsset>(@"SaveLoad/SaveFiles/" + folderLocation + @"/" + levelName);

        SaveInfo info;
        try
        {
            Byte[] bytes = Convert.FromBase64String(level.ToString());

            var data = "";
            using (var stream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(stream);
            }

            info = JsonUtility.FromJson<SaveInfo>(data);
        }
        catch
        {
            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        yield return ClearPlayAreaOverTime();
        yield return SpawnItemsFromSaveOverTime(info, false);

        if (openPlaymode)
        {
            yield return GameManager.Instance.StartPlayMode(levelData, levelName, false);
        }

        if (LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        // The index is stored under levelData.name and options are saved at once: a levelName
        // matching the third entry stores 2. A name not found gives -1, and nothing is recorded.
        if (levelData)
        {
            int levelIndex = levelData.LevelCollection.FindIndex(levelType => levelType.FileName == levelName);
            if (levelIndex >= 0)
            {
                OptionsSaveLoad.Options.LastPlayedInLevelData[levelData.name] = levelIndex;
                OptionsSaveLoad.SaveOptions();
            }
        }
    }

    /// <summary>
    /// Opens a local save for editing: tries the new extension, then the old one, decodes the file,
    /// rebuilds the scene and switches to editor mode. The yield lets one frame pass after the
    /// loading screen opens, before the file work.
    /// </summary>
    public static IEnumerator LoadLevel(string folderLocation, string levelName)
    {
        LoadingScreenUIWindow.OpenWindow(
            LocalizationManager.GetTermTranslation("InGame/LOADING_LEVEL_EDITOR"), false);
        yield return null;
        string filename = folderLocation + "/" + levelName + _newFileExtension;

        if (!File.Exists(filename))
        {
            filename = folderLocation + "/" + levelName + _oldFileExtension;
            if (!File.Exists(filename))
            {
                Debug.LogError("File not found: " + filename);
                DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
                yield break;
            }
        }

        SaveInfo info;
        try
        {
            string level = File.ReadAllText(filename);
            Byte[] bytes = Convert.FromBase64String(level);

            var data = "";
            using (var stream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(stream);
            }

            info = JsonUtility.FromJson<SaveInfo>(data);
        }
        catch
        {
            if (PlayEditSwapUI.ActiveUIWindow)
            {
                PlayEditSwapUI.ActiveUIWindow.Close();
            }

            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        // Data written by RemoteSaveLevel carries HasBeenUploadedToServer true and blocks another
        // remote save; SaveLevel data leaves it false.
        GameManager.Instance.CanSaveRemote = !info.HasBeenUploadedToServer;
        yield return ClearPlayAreaOverTime();
        // The default closeLoadingScreen closes the loading screen once spawning is done.
        yield return SpawnItemsFromSaveOverTime(info);
        GameManager.Instance.CurrentLevelName = levelName;
        GameManager.Instance.FolderLocation = folderLocation;
        // Cleared because a level loaded from a file path belongs to no LevelData.
        GameManager.Instance.CurrentLevelData = null;
        GameManager.Instance.OpenEditorMode();
        LevelEditorPlayer.CurrentObjects.Clear(); //Extra safety needed for when coming from online maps
        // Rebuilt from every SelectedObject in the scene after spawning, so the editor list
        // matches the loaded objects.
        LevelEditorPlayer.CurrentObjects = FindObjectsOfType<SelectedObject>().ToList();
        GameManager.LevelBuilderSettings.LastColor = (TimePeriodeColor) info.TimePeriodColor;

        // The analytics editor session is ended and restarted for the newly loaded level.
        HiddenAnalytics.Instance.EndEditor();
        HiddenAnalytics.Instance.StartEditor();
    }

    /// <summary>
    /// Same file lookup and decoding as LoadLevel, but instead of opening the editor it clears the
    /// level's stored objective progress, starts play mode and then opens PlayEditSwapUI.
    /// </summary>
    public static IEnumerator LoadLevelPlayMode(LevelData levelData, string folderLocation,
        string levelName)
    {
        LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTermTranslation("InGame/LOADING_LEVEL_EDITOR_PLAY_MODE"), false);
        yield return null;
        string filename = folderLocation + "/" + levelName + _newFileExtension;

        if (!File.Exists(filename))
        {
            filename = folderLocation + "/" + levelName + _oldFileExtension;
            if (!File.Exists(filename))
            {
                Debug.LogError("File not found: " + filename);
                DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
                yield break;
            }
        }

        SaveInfo info;
        try
        {
            string level = File.ReadAllText(filename);
            Byte[] bytes = Convert.FromBase64String(level);

            var data = "";
            using (var stream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(stream);
            }

            info = JsonUtility.FromJson<SaveInfo>(data);
        }
        catch
        {
            if (PlayEditSwapUI.ActiveUIWindow)
            {
                PlayEditSwapUI.ActiveUIWindow.Close();
            }

            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        GameManager.Instance.CanSaveRemote = !info.HasBeenUploadedToServer;
        yield return ClearPlayAreaOverTime();
        yield return SpawnItemsFromSaveOverTime(info);
        yield return ObjectivesSaveLoad.ClearCurrentLevelProgress(levelName);
        yield return GameManager.Instance.StartPlayMode(levelData, levelName, false);
        PlayEditSwapUI.OpenWindow();
        HiddenAnalytics.Instance.EndEditor();
        HiddenAnalytics.Instance.StartEditor();
    }
    
    /// <summary>
    /// Reads the save through SwitchClass.LoadSwitch, adding SwitchClass.SwitchPrefix only when the
    /// name lacks it, so prefixed and plain names reach the same save. CurrentLevelName keeps the
    /// name as passed. playmode chooses between play mode with cleared objective progress and the
    /// editor.
    /// </summary>
    public static IEnumerator LoadLevelSwitch(LevelData levelData, string levelName, bool playmode = false)
    {
        LoadingScreenUIWindow.OpenWindow(
            LocalizationManager.GetTermTranslation("InGame/LOADING_LEVEL_EDITOR"), false);
        yield return null;

        SaveInfo info;
        try
        {
            string levelSave = SwitchClass.LoadSwitch(levelName.Contains(SwitchClass.SwitchPrefix)
                ? levelName
                : SwitchClass.SwitchPrefix + levelName);

            Byte[] bytes = Convert.FromBase64String(levelSave);

            var data = "";
            using (var stream = new MemoryStream(bytes))
            {
                data = ReadSerializedString(stream);
            }

            info = JsonUtility.FromJson<SaveInfo>(data);
            GameManager.Instance.CanSaveRemote = !info.HasBeenUploadedToServer;
        }
        catch
        {
            if (PlayEditSwapUI.ActiveUIWindow)
            {
                PlayEditSwapUI.ActiveUIWindow.Close();
            }

            DBManager.ReturnToMainMenu("FAILED_TO_LOAD_ERROR_TITLE", "FAILED_TO_LOAD_ERROR_TEXT");
            yield break;
        }

        yield return ClearPlayAreaOverTime();

        GameManager.Instance.CurrentLevelName = levelName;
        GameManager.Instance.CurrentLevelData = levelData;

        if (playmode)
        {
            GameManager.Instance.CanSaveRemote = !info.HasBeenUploadedToServer;
            yield return SpawnItemsFromSaveOverTime(info);
            yield return ObjectivesSaveLoad.ClearCurrentLevelProgress(levelName);
            yield return GameManager.Instance.StartPlayMode(levelData, GameManager.Instance.CurrentLevelName, false);
            PlayEditSwapUI.OpenWindow();
        }
        else
        {
            yield return SpawnItemsFromSaveOverTime(info);
            GameManager.Instance.OpenEditorMode();
        }
        // Applied after either branch, so the builder settings match the loaded level's colour.
        GameManager.LevelBuilderSettings.LastColor = (TimePeriodeColor) info.TimePeriodColor;

        HiddenAnalytics.Instance.EndEditor();
        HiddenAnalytics.Instance.StartEditor();
    }
    
    public static IEnumerator LoadLevelPS4(LevelData levelData, string levelName, bool playmode = false)
    {
        yield break;
    }

    public static IEnumerator LoadLevelXBOX(LevelData levelData, string levelName, bool playmode = false)
    {
        yield break;
    }

    /// <summary>
    /// Every prefab under Resources/LevelEditorObjects with a UniqueIdentificationComponent;
    /// spawning compares saved ObjectId values against their IdentificationNumber.
    /// </summary>
    private static UniqueIdentificationComponent[] CollectListOfSpawnables()
    {
        return Resources.LoadAll("LevelEditorObjects", typeof(UniqueIdentificationComponent)).Cast<UniqueIdentificationComponent>()
            .ToArray();
    }

    /// <summary>
    /// Destroys every tracked object from the end of AllUniqueObjects backwards, removing each
    /// entry so the shared list ends empty. Progress runs from 0 to 0.5: with 100 objects, after 50
    /// removals idx is 50 and progress is (1 - 50/100) / 2 = 0.25. A frame is yielded after every
    /// 26 removals. An empty list skips the loop, so a zero objectCount is never divided by.
    /// </summary>
    public static IEnumerator ClearPlayAreaOverTime()
    {
        yield return null;
        int index = 0;
        List<UniqueIdentificationComponent> objectList = UniqueIdentificationComponent.AllUniqueObjects;
        var objectCount = objectList.Count;
        var idx = objectCount;
        while (objectList.Count > 0)
        {
            var ind = objectList.Count - 1;
            // Entries whose object is already destroyed are removed without another Destroy.
            if (objectList[ind])
            {
                GameObject.Destroy(objectList[ind].gameObject);
            }
            objectList.RemoveAt(ind);

            idx--;
            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                LoadingScreenUIWindow.ActiveUIWindow.SetProgress((1f - ((float) idx / objectCount)) / 2f);
            }

            if (++index > 25)
            {
                index = 0;
                yield return null;
            }
        }

        // Every LineRenderer in the scene is destroyed too, not only those on tracked objects.
        var debugLines = FindObjectsOfType<LineRenderer>();
        foreach (var line in debugLines)
        {
            Destroy(line.gameObject);
        }
    }

    /// <summary>
    /// Instantiates each saved entry from the prefab whose IdentificationNumber matches its group,
    /// restoring name, position, scale, waypoints, objective data, animation, depth and parent
    /// link. It then optionally translates objective tooltips, applies the background colour and,
    /// after 15 frames, closes the loading screen if asked.
    /// </summary>
    private static IEnumerator SpawnItemsFromSaveOverTime(SaveInfo info, bool closeLoadingScreen = true)
    {
        yield return null;
        int index = 0;
        // Reset, then raised to the largest ObjectName number: names "0", "4" and "2" leave it at
        // 4.
        SelectedObject.CurrentObjectCount = 0;
        CanLinkToParent = false;
        var levelObjects = CollectListOfSpawnables();
        var objectCount = info.ObjectsSavingList.Count;
        var objectIndex = objectCount;
        // Starts above 25, so the first instantiate yields a frame; after that a frame is yielded
        // before every 26th instantiate.
        var prefabInstanceCounter = 100;
        var tooltipsToTranslate = string.Empty;
        List<InteractableObject> interactableObjects = new List<InteractableObject>();
        foreach (var savedObj in info.ObjectsSavingList)
        {
            if (savedObj is null)
            {
                continue;
            }

            // With index starting at 0, the first two groups run without pausing, then a frame is
            // yielded before every second group.
            if (index > 1)
            {
                index = 0;
                yield return null;
            }

            index++;

            if (LoadingScreenUIWindow.ActiveUIWindow)
            {
                // With 10 groups, the first shows 0.5 and the fifth, with objectIndex 6, shows 0.5
                // + (1 - 6/10) / 2 = 0.7. Null groups are skipped before this step and don't move
                // the bar.
                LoadingScreenUIWindow.ActiveUIWindow.SetProgress(0.5f + (1f - ((float) objectIndex / objectCount)) / 2f);
            }

            objectIndex--;

            foreach (UniqueIdentificationComponent levelObj in levelObjects)
            {
                if (levelObj == null)
                {
                    continue;
                }

                // A group whose ObjectId matches no prefab spawns nothing; the break stops at the
                // first matching prefab.
                if (savedObj.ObjectId == levelObj.IdentificationNumber)
                {
                    foreach (var objData in savedObj.ObjectData)
                    {
                        if (objData is null)
                        {
                            continue;
                        }

                        if (prefabInstanceCounter > 25)
                        {
                            prefabInstanceCounter = 0;
                            yield return null;
                        }

                        prefabInstanceCounter++;

                        var spawnedObj = Instantiate(levelObj, new Vector2(objData.Location.x, objData.Location.y),
                            Quaternion.identity);
                        // ObjectName must be an integer string, as CollectObjectsToSave writes;
                        // anything else throws and ends this coroutine.
                        int objectNumber = int.Parse(objData.ObjectName);
                        if (SelectedObject.CurrentObjectCount < objectNumber)
                        {
                            SelectedObject.CurrentObjectCount = objectNumber;
                        }

                        spawnedObj.name = objData.ObjectName;
                        // A negative x keeps the horizontal flip while y stays positive: a stored
                        // -1.5 gives (-1.5, 1.5, 1).
                        spawnedObj.transform.localScale = new Vector3(objData.Scale, Mathf.Abs(objData.Scale), 1f);
                        UniqueIdentificationComponent.AllUniqueObjects.Add(spawnedObj);

                        var movingComponent = spawnedObj.GetComponent<CharacterMovebehaviour>();
                        if (objData.MovingLocations.Count > 0 && movingComponent)
                        {
                            foreach (var pos in objData.MovingLocations)
                            {
                                movingComponent.MoveLocations.Add(new Vector2(pos.x, pos.y));
                            }
                        }

                        // An objective gets an InteractableObject, flagged AddedThroughCode, if
                        // the prefab has none. Tooltips are gathered for translation only while
                        // CurrentMapInfo is set; each is followed by '|' and its interactable is
                        // stored at the same index.
                        if (objData.IsObjective)
                        {
                            var interactable = spawnedObj.GetComponent<InteractableObject>();
                            if (!interactable)
                            {
                                interactable = spawnedObj.gameObject.AddComponent<InteractableObject>();
                                interactable.AddedThroughCode = true;
                            }

                            interactable.IsObjectiveToFind = objData.IsObjective;
                            if (DBManager.CurrentMapInfo != null)
                            {
                                tooltipsToTranslate += objData.TooltipInfo;
                                tooltipsToTranslate += "|";
                                interactableObjects.Add(interactable);
                            }

                            interactable.TooltipToFindObject = objData.TooltipInfo;
                            interactable.IsTranslationKey = objData.HasTranslationKey;
                        }

                        var animationHandler = spawnedObj.GetComponent<AnimationHandler>();
                        if (animationHandler)
                        {
                            animationHandler.CurrentAnimationType = objData.AnimationType;
                            animationHandler.CurrentSkinIndex = objData.SkinIndex;
                            animationHandler.IsLoadedIntoScene = true;
                        }

                        // -1 falls back to IsOnForeground: layer 1 for foreground, otherwise 0.
                        if (objData.DepthLayer == -1)
                        {
                            spawnedObj.ChangeDepthLayer(objData.IsOnForeground ? 1 : 0);
                        }
                        else
                        {
                            spawnedObj.ChangeDepthLayer(objData.DepthLayer);
                        }

                        if (objData.ParentObjId > -1)
                        {
                            spawnedObj.LinkObjectsToTheirParents(objData.ParentObjId);
                        }
                    }

                    break;
                }
            }
        }

        // Translation runs only when online and at least one tooltip was gathered; the joined text
        // goes to GoogleTranslation with the current language code, and TranslationReady waits at
        // most about 20 seconds.
        if (GameManager.Instance.CurrentOnlineState == OnlineState.Online && tooltipsToTranslate != string.Empty)
        {
            GoogleTranslation.Translate(tooltipsToTranslate, "", LocalizationManager.CurrentLanguageCode, OnTranslationReady);

            yield return TranslationReady();
            if (Translated && TranslatedTooltips != null)
            {
                // Pieces map back by position: "Find A|Find B|" splits into three, and the
                // trailing empty piece matches no object. If fewer pieces return, the remaining
                // objects keep the tooltip set from the save.
                string[] toolTipsSplit = TranslatedTooltips.Split('|');
                for (int i = 0; i < interactableObjects.Count(); i++)
                {
                    if (i < toolTipsSplit.Length)
                    {
                        interactableObjects[i].TooltipToFindObject = toolTipsSplit[i];
                    }
                }
            }

            // Reset so the next load waits for its own callback instead of seeing this result.
            Translated = false;
            TranslatedTooltips = String.Empty;
        }

        // Set only after all objects are spawned and any translation has finished.
        CanLinkToParent = true;

        GameManager.Instance.CanvasPanel.ChangeColorPlay(GameManager.Instance.BackgroundColors[info.TimePeriodColor]);

        GameManager.LevelBuilderSettings.LastColor = (TimePeriodeColor) info.TimePeriodColor;
        // Waits 15 frames after spawning before the optional close of the loading screen.
        for (int i = 0; i < 15; i++)
        {
            yield return null;
        }

        if (closeLoadingScreen)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }
    }


    /// <summary>
    /// Shared between the OnTranslationReady callback and the spawn coroutine that polls them.
    /// </summary>
    public static bool Translated = false;
    public static string TranslatedTooltips = String.Empty;

    /// <summary>
    /// Callback for GoogleTranslation.Translate: sets Translated for any outcome so the poll ends,
    /// logs a non-null error and stores result in TranslatedTooltips.
    /// </summary>
    public static void OnTranslationReady(string result, string error)
    {
        Translated = true;

        if (error != null)
        {
            Debug.LogError(error);
            TranslatedTooltips = String.Empty;
        }
        else
        {
            TranslatedTooltips = result;
        }

        TranslatedTooltips = result;
    }

    /// <summary>
    /// Polls every 0.1 seconds, at least once, until Translated is set or after 200 polls, about 20
    /// seconds, so a callback that never arrives cannot stall loading; the caller checks Translated
    /// itself afterwards.
    /// </summary>
    public static IEnumerator TranslationReady()
    {
        int counter = 0;
        do
        {
            counter++;
            yield return new WaitForSeconds(.1f);
        } while (!Translated && counter < 200);
    }

    /// <summary>
    /// Deletes the save under both extensions, skipping whichever file does not exist, so a level
    /// stored in only one format is still removed.
    /// </summary>
    public static void DeleteSaveFile(string folderLocation, string levelName, bool openLoadUiWindow = false)
    {
        string filename = folderLocation + "/" + levelName + _oldFileExtension;
        if (File.Exists(filename))
        {
            File.Delete(filename);
        }

        filename = folderLocation + "/" + levelName + _newFileExtension;
        if (File.Exists(filename))
        {
            File.Delete(filename);
        }
    }
}
