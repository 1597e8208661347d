/*
 * Holds one online map's listing data plus its UI button. It converts to and from
 * OnlineMapDataSaveLoad.DownloadedMapInfo by copying the same ten fields in both directions.
 */
using UnityEngine;

public class MapInfo
{
    public GameObject LinkedButton;

    public string LevelName;
    public int MapId;
    public string Username;
    public int Likes;
    public int Dislikes;
    public int AmountPlayed;
    public int AmountCleared;
    public int CreationTime;

    public bool Played;
    public bool Completed;

    /// <summary>
    /// LinkedButton is not part of the serializable form, so a round trip through DownloadedMapInfo
    /// drops it.
    /// </summary>
    public OnlineMapDataSaveLoad.DownloadedMapInfo GetSerializableMapInfo()
    {
        return new OnlineMapDataSaveLoad.DownloadedMapInfo
        {
            LevelName = this.LevelName,
            MapId = this.MapId,

            AmountCleared = this.AmountCleared,
            AmountPlayed = this.AmountPlayed,
            CreationTime = this.CreationTime,
            Dislikes = this.Dislikes,
            Likes = this.Likes,
            Username = this.Username,
            Played = this.Played,
            Completed = this.Completed
        };
    }

    public MapInfo()
    {
    }

    /// <summary>
    /// Builds the info from downloaded data; LinkedButton stays unset until assigned.
    /// </summary>
    public MapInfo(OnlineMapDataSaveLoad.DownloadedMapInfo downloadedInfo)
    {
        LevelName = downloadedInfo.LevelName;
        MapId = downloadedInfo.MapId;

        AmountCleared = downloadedInfo.AmountCleared;
        AmountPlayed = downloadedInfo.AmountPlayed;
        CreationTime = downloadedInfo.CreationTime;
        Dislikes = downloadedInfo.Dislikes;
        Likes = downloadedInfo.Likes;
        Username = downloadedInfo.Username;

        Played = downloadedInfo.Played;
        Completed = downloadedInfo.Completed;
    }
}
