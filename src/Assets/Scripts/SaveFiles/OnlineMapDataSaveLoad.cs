/*
 * Keeps the player's downloaded and favorite online maps on disk. The level text of each
 * downloaded map goes in its own file named level name, underscore, map id, with a .hidden
 * extension. The per-map details live in the static DownloadedMaps and FavoriteMaps lists. To save
 * a list, it is wrapped in a list class, turned into JSON with JsonUtility, serialized as a string
 * with BinaryFormatter and written as Base64 text. The Collect methods run that chain backwards
 * and replace the static list outright, which is why the favorite edits reload from disk first,
 * change the list, then save.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Rewired;
using System.Linq;

public class OnlineMapDataSaveLoad : MonoBehaviour
{
    static string _downloadedMapsLocation = Application.persistentDataPath + "/LocalFiles/DownloadedMaps";
    static string _favoriteMapsLocation = Application.persistentDataPath + "/SaveFiles/OnlineMapInfo/FavoriteMaps.hidden";
    static string _downloadedMapInfoLocation = Application.persistentDataPath + "/LocalFiles/OnlineMapInfo/DownloadedMapInfo.hidden";

    /// <summary>
    /// Shared by every caller. CollectDownloadedMaps replaces it outright, SaveDownloadedLevel
    /// appends to it and RemoveDownloadedMap removes from it.
    /// </summary>
    [SerializeField] public static List<DownloadedMapInfo> DownloadedMaps = new List<DownloadedMapInfo>();
    [SerializeField] public static List<DownloadedMapInfo> FavoriteMaps = new List<DownloadedMapInfo>();
    public static List<int> CompletedMaps = new List<int>();
    public static List<int> PlayedMaps = new List<int>();
    public static List<int> MapsReported = new List<int>();

    /// <summary>
    /// Copy of a MapInfo's fields in a form JsonUtility can write. MapId starts at -1, and
    /// CollectFavoriteMaps drops any entry that still has that value.
    /// </summary>
    [Serializable]
    public class DownloadedMapInfo
    {
        public string LevelName = "";
        public int MapId = -1;
        public string Username;
        public int Likes;
        public int Dislikes;
        public int AmountPlayed;
        public int AmountCleared;
        public int CreationTime;
        public bool Played;
        public bool Completed;
        /// <summary>
        /// Copies all ten fields from mapInfo unless Equals finds them already identical. It
        /// returns true only when something was overwritten, so a caller can skip a save when
        /// nothing changed.
        /// </summary>
        public bool Update(MapInfo mapInfo)
        {
            if (Equals(mapInfo))
            {
                return false;
            }
            else
            {
                LevelName = mapInfo.LevelName;
                MapId = mapInfo.MapId;
                AmountCleared = mapInfo.AmountCleared;
                AmountPlayed = mapInfo.AmountPlayed;
                CreationTime = mapInfo.CreationTime;
                Dislikes = mapInfo.Dislikes;
                Likes = mapInfo.Likes;
                Username = mapInfo.Username;
                Played = mapInfo.Played;
                Completed = mapInfo.Completed;
            }
            return true;
        }

        /// <summary>
        /// Compares the same ten fields one by one, with string == for the names. This overload
        /// takes a MapInfo, so it sits beside object.Equals and does not replace it.
        /// </summary>
        public bool Equals(MapInfo mapInfo)
        {
            return LevelName == mapInfo.LevelName && MapId == mapInfo.MapId && AmountCleared == mapInfo.AmountCleared &&
                   AmountPlayed == mapInfo.AmountPlayed && CreationTime == mapInfo.CreationTime && Dislikes == mapInfo.Dislikes &&
                   Likes == mapInfo.Likes && Username == mapInfo.Username && Played == mapInfo.Played && Completed == mapInfo.Completed;
        }
    }

    /// <summary>
    /// JsonUtility needs an object at the root and cannot write a bare List, so the list is wrapped
    /// in this class.
    /// </summary>
    [Serializable]
    public class DownloadedMapInfoList
    {
        [SerializeField] public List<DownloadedMapInfo> MapList;
    }

    [Serializable]
    public class FavoriteMapsList
    {
        [SerializeField] public List<DownloadedMapInfo> MapList;
    }

    /// <summary>
    /// Reloads favorites from the file first so the new entry joins what is stored, not a stale
    /// list. Nothing checks for the same MapId, so adding a map twice stores two entries.
    /// </summary>
    public static IEnumerator AddFavoriteMap(MapInfo mapInfo)
    {
        Debug.Log("ADD: " + mapInfo.MapId);
        yield return (CollectFavoriteMaps());

        FavoriteMaps.Add(mapInfo.GetSerializableMapInfo());
        yield return (SaveFavoriteMapIds());
    }

    /// <summary>
    /// Removes every entry with this id after reloading. If none match, the file is rewritten
    /// unchanged.
    /// </summary>
    public static IEnumerator RemoveAsFavorite(int mapid)
    {
        Debug.Log("REMOVE: " + mapid);
        yield return (CollectFavoriteMaps());

        FavoriteMaps.RemoveAll((DownloadedMapInfo mapInfo) => { return mapInfo.MapId == mapid; });
        yield return (SaveFavoriteMapIds());
    }

    /// <summary>
    /// Reloads DownloadedMaps as a side effect. For LevelName "Cave" and MapId 42 it reads
    /// DownloadedMaps/Cave_42.hidden, and it returns "" if that file is missing. Spaces in the
    /// level name are kept as they are.
    /// </summary>
    public static string GetDownloadedMapData(MapInfo info)
    {
        CollectDownloadedMaps();

        string location = _downloadedMapsLocation + "/" + info.LevelName + "_" + info.MapId + ".hidden";
        if (!File.Exists(location))
        {
            return "";
        }

        return File.ReadAllText(location);
    }

    /// <summary>
    /// Deletes the level file and the first list entry with the same MapId, then rewrites the
    /// details file even when nothing matched.
    /// </summary>
    public static void RemoveDownloadedMap(MapInfo info)
    {
        string location = _downloadedMapsLocation + "/" + info.LevelName + "_" + info.MapId + ".hidden";
        if (File.Exists(location))
        {
            File.Delete(location);
        }
        for (int i = 0; i < DownloadedMaps.Count; i++)
        {
            if (DownloadedMaps[i].MapId == info.MapId)
            {
                DownloadedMaps.RemoveAt(i);
                break;
            }
        }
        SaveDownloadedMap();
    }

    /// <summary>
    /// A static method has no instance to run a coroutine on, so GameManager.Instance hosts
    /// DBManager's download coroutine.
    /// </summary>
    public static void DownloadRemoteLevel(MapInfo info)
    {
        GameManager.Instance.StartCoroutine(DBManager.DownloadRemoteLevel(info));
    }

    /// <summary>
    /// Works on the lists already in memory, without reloading. A file is written only when Played
    /// changes from false to true, so repeated calls write nothing. Favorites are saved before the
    /// one-frame wait and downloads after it.
    /// </summary>
    public static IEnumerator MarkMapIdAsPlayed(int mapID)
    {
        var favMap = FavoriteMaps.FirstOrDefault(mapInfo => mapInfo.MapId == mapID);

        if (favMap != null && !favMap.Played)
        {
            favMap.Played = true;
            yield return SaveFavoriteMapIds();
        }

        yield return null;

        var downloadMap = DownloadedMaps.FirstOrDefault(mapInfo => mapInfo.MapId == mapID);

        if (downloadMap != null && !downloadMap.Played)
        {
            downloadMap.Played = true;
            SaveDownloadedMap();
        }

    }

    /// <summary>
    /// Same pattern as MarkMapIdAsPlayed, but for the Completed flag.
    /// </summary>
    public static IEnumerator MarkMapIdAsCompleted(int mapID)
    {
        var favMap = FavoriteMaps.FirstOrDefault(mapInfo => mapInfo.MapId == mapID);
        if (favMap != null && !favMap.Completed)
        {
            favMap.Completed = true;
            yield return SaveFavoriteMapIds();
        }

        yield return null;

        var downloadMap = DownloadedMaps.FirstOrDefault(mapInfo => mapInfo.MapId == mapID);

        if (downloadMap != null && !downloadMap.Completed)
        {
            downloadMap.Completed = true;
            SaveDownloadedMap();
        }
    }

    /// <summary>
    /// Writes the level text, then adds a details entry and saves the list. No check looks for an
    /// existing entry with this MapId, so downloading the map again adds another entry.
    /// </summary>
    public static void SaveDownloadedLevel(string data, MapInfo info)
    {
        StaticFunctions.CreateFolder(_downloadedMapsLocation);
        File.WriteAllText(_downloadedMapsLocation + "/" + info.LevelName + "_" + info.MapId + ".hidden", data);

        DownloadedMaps.Add(info.GetSerializableMapInfo());

        SaveDownloadedMap();
    }

    /// <summary>
    /// The file holds Base64 text of the BinaryFormatter bytes of the JSON string.
    /// CollectDownloadedMaps must undo these steps in reverse order.
    /// </summary>
    public static void SaveDownloadedMap()
    {
        DownloadedMapInfoList infoList = new DownloadedMapInfoList();
        infoList.MapList = DownloadedMaps;
        var infoString = JsonUtility.ToJson(infoList);

        BinaryFormatter formatter = new BinaryFormatter();

        using (var stream = new MemoryStream())
        {
            formatter.Serialize(stream, infoString);

            var encryptedData = Convert.ToBase64String(stream.ToArray());

            var file = new FileInfo(_downloadedMapInfoLocation);
            // File.WriteAllText does not create missing folders, so the parent folder is created
            // first.
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
            File.WriteAllText(_downloadedMapInfoLocation, encryptedData);
        }

    }

    /// <summary>
    /// With no file present, the list becomes empty. Bad Base64 or a bad payload throws out of this
    /// method, because nothing here catches it.
    /// </summary>
    public static void CollectDownloadedMaps()
    {
        if (!File.Exists(_downloadedMapInfoLocation))
        {
            DownloadedMaps = new List<DownloadedMapInfo>();
            return;
        }

        byte[] decodedData = Convert.FromBase64String(File.ReadAllText(_downloadedMapInfoLocation));

        BinaryFormatter formatter = new BinaryFormatter();

        string dataString = "";
        using (var stream = new MemoryStream(decodedData))
        {
            dataString = (string)formatter.Deserialize(stream);
        }
        var dataList = JsonUtility.FromJson<DownloadedMapInfoList>(dataString);
        DownloadedMaps = dataList.MapList;
    }

    /// <summary>
    /// Same format as SaveDownloadedMap, for the favorites file. It writes at once, then waits one
    /// frame.
    /// </summary>
    public static IEnumerator SaveFavoriteMapIds()
    {
        FavoriteMapsList infoList = new FavoriteMapsList();
        infoList.MapList = FavoriteMaps;
        var infoString = JsonUtility.ToJson(infoList);

        BinaryFormatter formatter = new BinaryFormatter();

        using (var stream = new MemoryStream())
        {
            formatter.Serialize(stream, infoString);

            var encryptedData = Convert.ToBase64String(stream.ToArray());

            var file = new FileInfo(_favoriteMapsLocation);
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
            File.WriteAllText(_favoriteMapsLocation, encryptedData);
        }
        yield return null;
    }

    public static IEnumerator CollectFavoriteMaps()
    {
        if (!File.Exists(_favoriteMapsLocation))
        {
            FavoriteMaps = new List<DownloadedMapInfo>();
            yield break;
        }

        byte[] decodedData = Convert.FromBase64String(File.ReadAllText(_favoriteMapsLocation));

        BinaryFormatter formatter = new BinaryFormatter();

        string dataString = "";
        using (var stream = new MemoryStream(decodedData))
        {
            dataString = (string)formatter.Deserialize(stream);
        }
        var dataList = JsonUtility.FromJson<FavoriteMapsList>(dataString);
        FavoriteMaps = dataList.MapList;

        // Entries whose MapId is still -1 were never filled from a MapInfo, so they are discarded
        // on every load.
        FavoriteMaps.RemoveAll((mapinfo) =>
        {
            return mapinfo.MapId == -1;
        });
    }

    /// <summary>
    /// Both platform methods end at once and load nothing.
    /// </summary>
    public static IEnumerator GetFavoritesPS4()
    {
        yield break;
    }

    public static IEnumerator GetFavoritesXBOX()
    {
        yield break;
    }
}
