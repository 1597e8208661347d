using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A story: its maps in the order they are played, the map selection window that shows them, its music and the
/// achievement for clearing all of its maps. The base game's story is Resources/Data/LevelData.
/// </summary>
[CreateAssetMenu(fileName = "LevelData", menuName = "Hidden Through Time/Level Data", order = 1)]
public class LevelData : ScriptableObject
{
    /// <summary>The maps of the story, in order.</summary>
    public List<LevelTypeData> LevelCollection = new List<LevelTypeData>();

    /// <summary>The map selection window of the story (a prefab).</summary>
    public MapSelectionUIWindow MapSelectionUI;

    /// <summary>The music of the story's maps; when empty the game music plays.</summary>
    public List<AudioClip> StoryBackgroundAudioClips = new List<AudioClip>();

    /// <summary>Unlocked when every map of the story is cleared.</summary>
    public AchievementNames CompletedLevelDataAchievement;

    /// <summary>One map of the story.</summary>
    [System.Serializable]
    public class LevelTypeData
    {
        /// <summary>The map's name in progress files and achievements.</summary>
        public string DisplayName;
        /// <summary>The map's file under SaveLoad/SaveFiles/ (its folder is in Data/GameMissionFiles).</summary>
        public string FileName;
        /// <summary>The term of the map's shown name (under "InGame/").</summary>
        public string TranslationKey;
        /// <summary>The age the map belongs to, for the age achievements ("Cavemen", "Medieval", "Egypt", "Western").</summary>
        public string AgeName;
        /// <summary>How many objectives the map has.</summary>
        public int ObjectivesInMap;
        /// <summary>How many objectives of the story must be found before the map opens.</summary>
        public int RequiredFinds;
        /// <summary>Where the camera starts on the map.</summary>
        public Vector2 CameraStartLocation;
    }
}
