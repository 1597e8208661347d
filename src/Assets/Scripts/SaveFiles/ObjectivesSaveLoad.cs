using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// basically saves the completed objectives that people have finished
/// Starts at application.persistentdata/SaveFiles
/// Then extends with Progress, then the name of the level../levelname.dat
/// </summary>

public class ObjectivesSaveLoad : MonoBehaviour
{
    /// <summary>
    /// Local progress files live here as LEVEL_NAME.dat. Levels with DBManager.CurrentMapInfo set
    /// use _remoteObjectiveSave instead, keyed by level name and map id.
    /// </summary>
    static string _fileLocation = Application.persistentDataPath + "/SaveFiles/Progress";
    static string _remoteObjectiveSave = Application.persistentDataPath + "/SaveFiles/RemoteProgress";
    public static void SaveCompletedObjective(string objectiveName, string fileName)
    {
        StaticFunctions.CreateFolder(_fileLocation);
        StaticFunctions.CreateFolder(_remoteObjectiveSave);
        // The existing list is read first so the whole list is written back with the new name
        // appended. An objective that is already present returns early without touching the file.
        var completedObjectives = CollectCompletedObjectives(fileName);
        if (completedObjectives.Contains(objectiveName))
        {
            return;
        }
        string location;
        //if the level is loaded up from a remote source then save in the other file
        if (DBManager.CurrentMapInfo != null)
        {
            // For remote maps the fileName argument is ignored. Example: LevelName "My Map" with
            // MapId 42 gives "My_Map_42.dat".
            string specificFileName = DBManager.CurrentMapInfo.LevelName + "_" + DBManager.CurrentMapInfo.MapId + ".dat";
            specificFileName = specificFileName.Replace(" ", "_"); //make sure no spaces between file name
            location = _remoteObjectiveSave + "/" + specificFileName;
        }
        else
        {
            fileName = fileName + ".dat";
            fileName = fileName.Replace(" ", "_"); //make sure no spaces between file name
            location = _fileLocation + "/" + fileName;
        }
        var file = new FileInfo(location);
        if (!file.Directory.Exists)
        {
            file.Directory.Create();
        }

        FileStream stream;
        if (File.Exists(location))
        {
            stream = File.OpenWrite(location);
        }
        else
        {
            stream = File.Create(location);
        }

        if (!stream.CanWrite)
        {
            GameManager.CreateErrorWindow(() => { }, "UNABLE_TO_SAVE_MAP_WRITE_FAIL_TEXT", "ERROR_TITLE_TEXT", false, true);
            return;
        }

        // The name is added only after the stream is known to be writable, so the in-memory list
        // matches what gets serialized.
        completedObjectives.Add(objectiveName);

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, completedObjectives);

        stream.Close();
    }

    public static IEnumerator ClearSpecificRemoteProgress(string name, int id)
    {
        // Builds the same name_id stem that SaveCompletedObjective uses for remote maps, so ("My
        // Map", 42) becomes "My_Map_42".
        name = name + "_" + id;
        name = name.Replace(" ", "_");
        yield return ClearCurrentLevelProgress(name);
    }
    //clear all of the levels
    public static IEnumerator ClearLocalProgress(LevelData levelData, System.Action AfterClearing = null, bool destroy = false)
    {
        if (levelData == null)
        {
            StaticFunctions.CreateFolder(_fileLocation);
            foreach (var p in StaticFunctions.GetAllFilesAtLocation(_fileLocation))
            {
                // Unity ".meta" companion files are skipped so only progress files are passed on.
                if (!p.Contains(".meta"))
                {
                    var pathName = p.Replace(_fileLocation, "").Replace(".dat", "");
                    pathName = pathName.Replace(" ", "_"); //some maps have spaces, an underscore saving means its a space
                    //the thing is in the form of /LEVELNAME.dat, want to exclude "/" and ".dat"
                    yield return ClearCurrentLevelProgress(pathName);
                }
            }
        }
        else
        {
            //clear progress for a datalevel in Story or dungeon
            foreach (LevelData.LevelTypeData level in levelData.LevelCollection)
            {
                // Story and dungeon progress is keyed by each level's DisplayName.
                yield return ClearCurrentLevelProgress(level.DisplayName, null, destroy);
            }
        }

        AfterClearing?.Invoke();
    }

    /// <summary>
    /// Deletes the file with this stem in both the remote and local folders, and a missing file is
    /// ignored. All work happens before the first yield, so it finishes in one step when chained.
    /// </summary>
    public static IEnumerator ClearCurrentLevelProgress(string fileName, System.Action AfterClearing = null, bool Destroy = false)
    {
        Debug.Log("Attempting to clear progress for " + fileName);

        var specificFileName = fileName + ".dat";
        specificFileName = specificFileName.Replace(" ", "_"); //make sure no spaces between file name

        var location = _remoteObjectiveSave + "/" + specificFileName;

        if (File.Exists(location))
        {
            File.Delete(location);
        }
        specificFileName = fileName + ".dat";
        specificFileName = specificFileName.Replace(" ", "_"); //make sure no spaces between file name

        location = _fileLocation + "/" + specificFileName;

        if (File.Exists(location))
        {
            File.Delete(location);
        }
        AfterClearing?.Invoke();
        yield break;
    }

    public static bool RemoteSaveFileExists()
    {
        // Unlike the other methods, this does not check DBManager.CurrentMapInfo for null.
        string levelFileName = DBManager.CurrentMapInfo.LevelName + "_" + DBManager.CurrentMapInfo.MapId + ".dat";
        levelFileName = levelFileName.Replace(" ", "_"); //make sure no spaces between file name
        if (File.Exists(_remoteObjectiveSave + "/" + levelFileName))
        {
            return true;
        }
        return false;
    }

    public static List<string> CollectCompletedObjectives(string fileName)
    {
        List<string> completedObjectives = new List<string>();

        string location;

        // This must pick the same path as SaveCompletedObjective, or saved objectives would never
        // be read back.
        if (DBManager.CurrentMapInfo != null)
        {
            string specificFileName = DBManager.CurrentMapInfo.LevelName + "_" + DBManager.CurrentMapInfo.MapId + ".dat";
            specificFileName = specificFileName.Replace(" ", "_"); //make sure no spaces between file name
            location = _remoteObjectiveSave + "/" + specificFileName;
        }
        else
        {
            fileName = fileName + ".dat";
            fileName = fileName.Replace(" ", "_"); //make sure no spaces between file name        
            location = _fileLocation + "/" + fileName;
        }

        if (!File.Exists(location))
        {
            return completedObjectives;
        }

        using (FileStream stream = File.OpenRead(location))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // A file that fails to deserialize is treated as having no completed objectives.
            try
            {
                completedObjectives = (List<string>)formatter.Deserialize(stream);
            }
            catch (System.Exception)
            {
                Debug.LogError("Failed to deserialize " + stream);
                return completedObjectives;
            }
        }
        Debug.Log("Found " + completedObjectives.Count + " completed objectives for " + fileName);
        return completedObjectives;
    }

    public static bool HasStartedMap(string fileName)
    {
        // Only the local progress folder is checked, never the remote one.
        return File.Exists(_fileLocation  + "/" + fileName.Replace(" ", "_") + ".dat");
    }
}
