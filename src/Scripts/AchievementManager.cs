using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour {
    private static readonly string _fileName = "AchievementData.hidden";
    public static AchievementManager.AchievementSaveInfo AchievementsInfo = new AchievementManager.AchievementSaveInfo();
    private static float _dirtyAchievementInfoTimestamp = 0f;
    private static string _folderLocation;
    public static AchievementManager Instance;
    
    private void Start() {
        Instance = this;
        // Must be set before any load or flush, since both build their path from it.
        _folderLocation = Application.persistentDataPath + "/SaveFiles/Settings";
        DebugLog("Added AchievementManager");
        AchievementManager.AchievementsInfo = new AchievementManager.AchievementSaveInfo();
        AchievementManager.LoadAchievements();
        SteamAchievementManager.Init();
    }

    private void Update() {
        // A timestamp of 0 means nothing is pending. Each non-forced save moves the timestamp
        // forward, so a burst of saves becomes one write about a second after the last one.
        if(_dirtyAchievementInfoTimestamp > 0f && _dirtyAchievementInfoTimestamp + ACHIEVEMENT_FLUSH_INTERVAL <= Time.time) {
            FlushAchievementsInfo();
        }
    }

    public static void CompleteAchievement(AchievementNames name) {
        DebugLog("Attempting to complete Achievement " + name);
        SteamAchievementManager.UnlockAchievement(name);
    }

    public void ObjectiveFound(string mapName, string objectiveName) {
        // Objectives are keyed as "map_objective", so adding the same pair twice leaves the count
        // unchanged.
        if(!AchievementManager.AchievementsInfo.ObjectivesFound.Contains(mapName + "_" + objectiveName)) {
            AchievementManager.AchievementsInfo.ObjectivesFound.Add(mapName + "_" + objectiveName);
            AchievementManager.SaveAchievements();
        }

        DebugLog("Adding found objective " + mapName + "_" + objectiveName + " to tracked achievementinfo");
        // Runs on every call, even for a duplicate, so every threshold already reached is
        // requested again.
        UnlockAchievementForObjectivesFound(AchievementManager.AchievementsInfo.ObjectivesFound.Count);
    }

    public void MapCompleted(LevelData levelData, string mapName) {
        if(!levelData) return;

        int totalMapCount = levelData.LevelCollection.Count;
        // Maps are matched by DisplayName. An unknown name returns before anything is recorded or
        // saved.
        LevelData.LevelTypeData levelTypeData = levelData.LevelCollection.Find((LevelData.LevelTypeData levelEntry) => levelEntry.DisplayName == mapName);
        if(levelTypeData == null) return;

        bool saveNeeded = AchievementManager.AchievementsInfo.CompleteMap(levelTypeData);
        int completedMapCount = 0;

        // Totals maps across all ages, e.g. ages with 3 and 4 recorded maps give 7.
        foreach(AchievementManager.CompletedMaps completedMaps in AchievementsInfo.CompletedMapNames) {
            completedMapCount += completedMaps.MapNames.Count;
        }

        // AgeCompleted may also mark the data dirty, but the forced save below writes it at once
        // anyway.
        saveNeeded |= AgeCompleted(levelTypeData.AgeName);

        DebugLog("Completed map " + mapName + " in age " + levelTypeData.AgeName + " with " + completedMapCount + " maps completed of total " + totalMapCount);
        UnlockAchievementForMapsCompleted(completedMapCount, levelData);

        if(saveNeeded) {
            AchievementManager.SaveAchievements(true);
        }
    }

    public bool AgeCompleted(string ageName) {
        DebugLog("Checking " + ageName + "for completion");
        int ageMapCount = 0;
        // Counts maps per age from the Resources asset, not from the LevelData passed to
        // MapCompleted.
        LevelData data = Resources.Load<LevelData>("Data/LevelData");

        for(int i = 0; i < data.LevelCollection.Count; i++) {
            if(data.LevelCollection[i].AgeName == ageName) {
                ageMapCount++;
            }
        }

        bool isCompleted = false;
        foreach(AchievementManager.CompletedMaps completedMaps in AchievementsInfo.CompletedMapNames) {
            // An age counts as complete only when its recorded map count equals the asset's count
            // for that age.
            if(ageName == completedMaps.AgeName && completedMaps.MapNames.Count == ageMapCount) {
                isCompleted = true;
            }
        }

        if(!isCompleted) {
            DebugLog("We have not completed all maps for " + ageName);
            return false;
        }

        DebugLog("Completed all maps for " + ageName);
        UnlockAchievementForAge(ageName);

        // Returns true only the first time an age is recorded. The unlock above repeats on every
        // call.
        if(!AchievementManager.AchievementsInfo.CompletedAges.Contains(ageName)) {
            AchievementManager.AchievementsInfo.CompletedAges.Add(ageName);
            AchievementManager.SaveAchievements();
            return true;
        }

        return false;
    }

    public void OnlineMapCompleted(string mapName) {
        if(!AchievementManager.AchievementsInfo.CompletedOnlineMaps.Contains(mapName)) {
            AchievementManager.AchievementsInfo.CompletedOnlineMaps.Add(mapName);
            AchievementManager.SaveAchievements();
        }

        DebugLog("We completed an online map " + mapName + ", attempting to unlock online map achievements");
        // Thresholds are cumulative, so reaching 10 also requests the 1 and 5 achievements.
        if(AchievementManager.AchievementsInfo.CompletedOnlineMaps.Count >= 1)
            AchievementManager.CompleteAchievement(AchievementNames.CompleteAnOnlineMap);
        if(AchievementManager.AchievementsInfo.CompletedOnlineMaps.Count >= 5)
            AchievementManager.CompleteAchievement(AchievementNames.CompleteFiveOnlineMaps);
        if(AchievementManager.AchievementsInfo.CompletedOnlineMaps.Count >= 10)
            AchievementManager.CompleteAchievement(AchievementNames.CompleteTenOnlineMaps);
        if(AchievementManager.AchievementsInfo.CompletedOnlineMaps.Count >= 25)
            AchievementManager.CompleteAchievement(AchievementNames.CompleteTwentyFiveOnlineMaps);
        if(AchievementManager.AchievementsInfo.CompletedOnlineMaps.Count >= 50)
            AchievementManager.CompleteAchievement(AchievementNames.CompleteFiftyOnlineMaps);
    }
    
    /// <summary>
    /// Without force this only marks the data dirty, and Update writes it once
    /// ACHIEVEMENT_FLUSH_INTERVAL has passed. Force writes now and clears the dirty mark.
    /// </summary>
    public static void SaveAchievements(bool force = false) {
        if(force) {
            AchievementManager.FlushAchievementsInfo();
            return;
        }

        DebugLog("Dirtied achievement save file");
        _dirtyAchievementInfoTimestamp = Time.time;
    }

    private static void FlushAchievementsInfo() {
        DebugLog("Flushing achievement save file");
        // Cleared before writing, so a failed write is logged once and not retried until something
        // dirties the data again.
        _dirtyAchievementInfoTimestamp = 0f;

        string allText = JsonUtility.ToJson(AchievementManager.AchievementsInfo);

        using(MemoryStream memoryStream = new MemoryStream()) {
            WriteSerializedString(memoryStream, allText);

            try {
                StaticFunctions.CreateFolder(AchievementManager._folderLocation);
                string path = AchievementManager._folderLocation + "/" + AchievementManager._fileName;
                // The file holds the Base64 text of the binary frame, not the raw JSON.
                string dataString = Convert.ToBase64String(memoryStream.ToArray());

                File.WriteAllText(path, dataString);
            } catch(Exception ex) {
                Debug.LogError("Failed to achievement info data msg: " + ex.Message);
            }
        }
    }

    public static void LoadAchievements() {
        StaticFunctions.CreateFolder(AchievementManager._folderLocation);
        string path = AchievementManager._folderLocation + "/" + AchievementManager._fileName;

        // Start resets AchievementsInfo before loading, so a missing file is created right away
        // from empty defaults.
        if(!File.Exists(path)) {
            AchievementManager.DebugLogWarning("Achievements save file didnt exist: " + path);
            AchievementManager.SaveAchievements(true);
            return;
        }

        try {
            byte[] rawData = Convert.FromBase64String(File.ReadAllText(path));
            string allText = "";

            using(MemoryStream memoryStream = new MemoryStream(rawData)) {
                try {
                    allText = ReadSerializedString(memoryStream);
                } catch(Exception) {
                    // An unreadable frame is overwritten at once with the in-memory info, which is
                    // empty when called from Start.
                    AchievementManager.SaveAchievements(true);
                    return;
                }
            }

            AchievementManager.AchievementsInfo = JsonUtility.FromJson<AchievementManager.AchievementSaveInfo>(allText);
        } catch(Exception) {
            // Bad Base64 or bad JSON also overwrites the file. AchievementsInfo is only replaced
            // if FromJson succeeds.
            AchievementManager.SaveAchievements(true);
            return;
        }

        // Validation runs only after a successful load, and needs GameManager.Instance to exist by
        // then.
        GameManager.Instance.StartCoroutine(AchievementManager.ValidateAchievementInfo());
    }

    private static void WriteSerializedString(Stream stream, string value) {
        using(BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true)) {
            // Frame layout: one byte, four Int32s, one byte, one Int32, the length-prefixed UTF-8
            // JSON, then one trailing byte. ReadSerializedString depends on these exact sizes, so
            // change both together.
            writer.Write((byte)0);
            writer.Write(1);
            writer.Write(-1);
            writer.Write(1);
            writer.Write(0);
            writer.Write((byte)6);
            writer.Write(1);
            writer.Write(value);
            writer.Write((byte)11);
        }
    }

    private static string ReadSerializedString(Stream stream) {
        using(BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true)) {
            if(reader.ReadByte() != 0) throw new InvalidDataException("Unexpected header record");
            // Skips the four Int32s written after the first byte (4 × 4 = 16 bytes).
            reader.ReadBytes(16);
            if(reader.ReadByte() != 6) throw new InvalidDataException("Unexpected string record");
            // Skips the single Int32 written after the 6 byte. The trailing byte after the string
            // is never read or checked.
            reader.ReadInt32();
            return reader.ReadString();
        }
    }

    public static IEnumerator ValidateAchievementInfo() {
        LevelData levelData = Resources.Load<LevelData>("Data/LevelData");
        Dictionary<string, int> mapsPerAgeCollection = new Dictionary<string, int>();

        int completedMapCount = 0;

        foreach(LevelData.LevelTypeData levelTypeData in levelData.LevelCollection) {
            if (!mapsPerAgeCollection.ContainsKey(levelTypeData.AgeName)) {
                mapsPerAgeCollection.Add(levelTypeData.AgeName, 0);
            }

            mapsPerAgeCollection[levelTypeData.AgeName]++;

            // A map counts only if it is recorded under its own age, not just under the same name.
            if(AchievementsInfo.CompletedMapNames.Any(completedMap => completedMap.AgeName == levelTypeData.AgeName && completedMap.MapNames.Contains(levelTypeData.DisplayName))) {
                completedMapCount++;
            } else {
                // A map not yet recorded counts as complete if its objective save already holds at
                // least ObjectivesInMap objectives. It is then recorded and its objectives are
                // merged in.
                List<string> completedObjectives = ObjectivesSaveLoad.CollectCompletedObjectives(levelTypeData.DisplayName);

                if(completedObjectives.Count >= levelTypeData.ObjectivesInMap) {
                    AchievementManager.AchievementsInfo.CompleteMap(levelTypeData);
                    completedMapCount++;

                    foreach(string objName in completedObjectives) {
                        if(!AchievementManager.AchievementsInfo.ObjectivesFound.Contains(levelTypeData.DisplayName + "_" + objName)) {
                            AchievementManager.AchievementsInfo.ObjectivesFound.Add(levelTypeData.DisplayName + "_" + objName);
                        }
                    }
                }

                // Yields once per map not already recorded, spreading the objective lookups across
                // frames.
                yield return null;
            }
        }

        // Unlocks are held back until the Steam side reports it is initialized.
        while(!SteamAchievementManager.Initialized) {
            yield return null;
        }

        yield return null;

        UnlockAchievementForMapsCompleted(completedMapCount, levelData);

        yield return null;

        foreach(AchievementManager.CompletedMaps completedMaps in AchievementManager.AchievementsInfo.CompletedMapNames) {
            // Here, reaching the asset's map count for an age is enough (<=). Ages absent from the
            // asset are skipped.
            if(!AchievementManager.AchievementsInfo.CompletedAges.Contains(completedMaps.AgeName) && mapsPerAgeCollection.ContainsKey(completedMaps.AgeName) && mapsPerAgeCollection[completedMaps.AgeName] <= completedMaps.MapNames.Count) {
                AchievementManager.AchievementsInfo.CompletedAges.Add(completedMaps.AgeName);
                UnlockAchievementForAge(completedMaps.AgeName);
            }
        }

        yield return null;

        UnlockAchievementForObjectivesFound(AchievementManager.AchievementsInfo.ObjectivesFound.Count);
    }

    private static void UnlockAchievementForAge(string ageName) {
        // Age names must match AgeName in the level data exactly. Any other age unlocks nothing
        // here.
        if(ageName == "Cavemen") AchievementManager.CompleteAchievement(AchievementNames.FindAllCavemenObjectives);
        if(ageName == "Medieval") AchievementManager.CompleteAchievement(AchievementNames.FindAllMedievalObjectives);
        if(ageName == "Egypt") AchievementManager.CompleteAchievement(AchievementNames.FindAllEgyptianObjectives);
        if(ageName == "Western") AchievementManager.CompleteAchievement(AchievementNames.FindAllWesternObjectives);
    }

    private static void UnlockAchievementForMapsCompleted(int mapsCompleted, LevelData levelData) {
        if(mapsCompleted >= 1) AchievementManager.CompleteAchievement(AchievementNames.FindAllObjectivesOfAMap);
        if(mapsCompleted >= 5) AchievementManager.CompleteAchievement(AchievementNames.FindAllObjectivesOfFiveMaps);
        if(mapsCompleted >= 10) AchievementManager.CompleteAchievement(AchievementNames.FindAllObjectivesOfTenMaps);
        if(mapsCompleted >= 15) AchievementManager.CompleteAchievement(AchievementNames.FindAllObjectivesOfFifteenMaps);
        // Completing every map in the collection unlocks the achievement that this LevelData
        // names.
        if(mapsCompleted >= levelData.LevelCollection.Count) AchievementManager.CompleteAchievement(levelData.CompletedLevelDataAchievement);
    }

    private static void UnlockAchievementForObjectivesFound(int objectivesFound) {
        if(objectivesFound >= 1) AchievementManager.CompleteAchievement(AchievementNames.FindAnObjective);
        if(objectivesFound >= 10) AchievementManager.CompleteAchievement(AchievementNames.FindTenObjectives);
        if(objectivesFound >= 25) AchievementManager.CompleteAchievement(AchievementNames.FindTwentyFiveObjectives);
        if(objectivesFound >= 50) AchievementManager.CompleteAchievement(AchievementNames.FindFiftyObjectives);
        if(objectivesFound >= 100) AchievementManager.CompleteAchievement(AchievementNames.FindOneHundredObjectives);
    }

    /// <summary>
    /// These logging helpers have empty bodies, so their messages are discarded.
    /// </summary>
    private static void DebugLog(string msg) {
    }

    private static void DebugLogError(string msg) {
    }

    private static void DebugLogWarning(string msg) {
    }

    [Serializable]
    public class CompletedMaps {
        public string AgeName;
        public List<string> MapNames = new List<string>();

        /// <summary>
        /// Returns false for a map already recorded, so callers can tell whether a save is needed.
        /// </summary>
        public bool CompleteMap(LevelData.LevelTypeData levelInfo) {
            if(MapNames.Contains(levelInfo.DisplayName))
                return false;

            MapNames.Add(levelInfo.DisplayName);
            return true;
        }
    }

    [Serializable]
    public class AchievementSaveInfo {
        /// <summary>
        /// Keeps one CompletedMaps entry per age, creating it with this map on first use. Returns
        /// true only if a map was added.
        /// </summary>
        public bool CompleteMap(LevelData.LevelTypeData levelInfo) {
            foreach(AchievementManager.CompletedMaps completedMap in CompletedMapNames) {
                if(levelInfo.AgeName == completedMap.AgeName) {
                    return completedMap.CompleteMap(levelInfo);
                }
            }

            CompletedMapNames.Add(new AchievementManager.CompletedMaps() { AgeName = levelInfo.AgeName, MapNames = new List<string>() { levelInfo.DisplayName } });
            return true;
        }

        public List<string> ObjectivesFound = new List<string>();

        public List<AchievementManager.CompletedMaps> CompletedMapNames = new List<AchievementManager.CompletedMaps>();

        public List<string> CompletedAges = new List<string>();

        public List<string> CompletedOnlineMaps = new List<string>();
    }

    /// <summary>
    /// Seconds of Time.time between the last dirtying and the write.
    /// </summary>
    private const float ACHIEVEMENT_FLUSH_INTERVAL = 1f;
}
