/*
 * Asset listing mission resource files, grouping file names under each folder name; new instances
 * are made from the Create menu under Data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "GameMissionFiles", menuName = "Data/GameMissionFiles", order = 1)]
public class GameMissionFilesScriptableObject : ScriptableObject {
    [SerializeField]
    public List<SaveFileLocations> ResourceLocationPaths = new List<SaveFileLocations>();
    [System.Serializable]
    public class SaveFileLocations
    {
        public string FolderName;
        public List<string> FileNames = new List<string>();
    }
}
