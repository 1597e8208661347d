/*
 * Holds the game settings in the static Options object, stores them in
 * SaveFiles/Settings/Cache.txt and applies them to the engine. Saving turns Options into JSON,
 * serializes that string with BinaryFormatter and writes it as Base64. Loading undoes those steps,
 * falls back to reading the file as plain JSON, and rewrites the file from the current Options
 * when both fail. Every save and every load path ends in SetLoadedOptions, which pushes
 * run-in-background, vsync, language, resolution and volume to Unity.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class OptionsSaveLoad : MonoBehaviour
{
    /// <summary>
    /// FromJson builds a new instance, so these initial values are the defaults both for a new file
    /// and for fields missing from an older file. The resolution defaults are read from the screen
    /// when the object is built.
    /// </summary>
    [System.Serializable]
    public class OptionsToSave
    {
        public bool ShowMinimap;
        public bool ContinueAtEnd;
        public bool RunInBackground = true;
        public bool VSync;
        public int ResolutionWidth = Screen.currentResolution.width;
        public int ResolutionHeight = Screen.currentResolution.height;
        public bool FullScreenMode = true;
        /// <summary>
        /// Position in LocalizationManager.GetAllLanguages(false), which SetLoadedOptions looks up.
        /// </summary>
        public int Language;
        public bool HasShownNextLevelWarning;
        public bool HasSeenTutorial;
        public bool HasShownPrivacyWarning;
        public bool HasSetInitialLanguage;

        public bool MasterSoundEnabled = true;
        public int MasterSoundVolume = 50;

        public bool AmbientSoundEnabled = true;
        public int AmbientSoundVolume = 50;

        public bool MusicEnabled = true;
        public int MusicVolume = 35;

        public bool EnableAutoSave = true;

        public bool XEnter = true;


        /// <summary>
        /// Maps a level data name to its last played level, as read by GetLastPlayedLevel.
        /// </summary>
        public SerializableStringIntDictionary LastPlayedInLevelData = new SerializableStringIntDictionary();
        public List<TimePeriode> HiddenDLCCards = new List<TimePeriode>();

        /// <summary>
        /// Returns 0 both for a missing name and for a stored 0, so callers cannot tell these
        /// apart.
        /// </summary>
        public int GetLastPlayedLevel(string levelDataName)
        {
            int LastPlayedLevel = 0;
            if (LastPlayedInLevelData.TryGetValue(levelDataName, out LastPlayedLevel))
            {
                return LastPlayedLevel;
            }
            else
            {
                return 0;
            }
        }
    }
    public static bool CorruptedSaveFile = false;
    public static OptionsToSave Options = new OptionsToSave();
    static string _folderLocation = Application.persistentDataPath + "/SaveFiles/Settings";
    static string _fileName = "Cache.txt";

    /// <summary>
    /// Sets the first language before building the JSON, so the first file already stores it. A
    /// failed write is only logged, and SetLoadedOptions still applies the settings in memory.
    /// </summary>
    public static void SaveOptions()
    {
        StaticFunctions.CreateFolder(_folderLocation);

        string location = _folderLocation + "/" + _fileName;
        AutomaticallySetLanguage();
        var data = JsonUtility.ToJson(Options);

        BinaryFormatter formatter = new BinaryFormatter();
        using (var stream = new MemoryStream())
        {
            formatter.Serialize(stream, data);

            var encryptedData = System.Convert.ToBase64String(stream.ToArray());
            try
            {
                File.WriteAllText(location, encryptedData);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to write to options file, msg: " + e.Message);
            }
        }
        SetLoadedOptions();
    }

    /// <summary>
    /// Runs only until HasSetInitialLanguage is saved as true, so later saves keep the player's own
    /// choice. The numbers are the positions SetLoadedOptions uses, and any language not listed
    /// gets 0, the same as English.
    /// </summary>
    static void AutomaticallySetLanguage()
    {
        if (!Options.HasSetInitialLanguage)
        {
            switch (Application.systemLanguage)
            {

                case SystemLanguage.Dutch:
                    Options.Language = 2;
                    break;
                case SystemLanguage.English:
                    Options.Language = 0;
                    break;
                case SystemLanguage.French:
                    Options.Language = 4;
                    break;
                case SystemLanguage.German:
                    Options.Language = 1;
                    break;
                case SystemLanguage.Italian:
                    Options.Language = 7;
                    break;
                case SystemLanguage.Japanese:
                    Options.Language = 8;
                    break;
                case SystemLanguage.Korean:
                    Options.Language = 9;
                    break;
                case SystemLanguage.Polish:
                    Options.Language = 5;
                    break;
                case SystemLanguage.Portuguese:
                    Options.Language = 12;
                    break;
                case SystemLanguage.Russian:
                    Options.Language = 6;
                    break;
                case SystemLanguage.Spanish:
                    Options.Language = 3;
                    break;
                case SystemLanguage.Turkish:
                    Options.Language = 13;
                    break;
                case SystemLanguage.ChineseSimplified:
                    Options.Language = 11;
                    break;
                case SystemLanguage.ChineseTraditional:
                    Options.Language = 10;
                    break;
                default:
                    Options.Language = 0;
                    break;
            }
            Options.HasSetInitialLanguage = true;
        }

    }

    /// <summary>
    /// A missing file is created from the current Options and applied. Otherwise the Base64 and
    /// BinaryFormatter path is tried. Any exception there, such as bad Base64 or a payload that is
    /// not a string, falls back to reading the text as raw JSON.
    /// </summary>
    public static IEnumerator LoadOptions()
    {
        string body = null;

        StaticFunctions.CreateFolder(_folderLocation);
        string location = _folderLocation + "/" + _fileName;

        if (!File.Exists(location))
        {
            SaveOptions();
            Debug.Log("Options save file didnt exist: " + location);

            yield break;
        }
        body = File.ReadAllText(location);

        string json = "";
        try
        {

            using (var stream = new MemoryStream(System.Convert.FromBase64String(body)))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                json = (string)formatter.Deserialize(stream);
            }
            Options = JsonUtility.FromJson<OptionsToSave>(json);
        }
        catch
        {
            // An empty file, or one that is not JSON either, is replaced by saving the current
            // Options. SaveOptions applies them, so the method ends here.
            if (body != string.Empty)
            {
                try
                {
                    Options = JsonUtility.FromJson<OptionsToSave>(body);
                }
                catch (System.Exception)
                {
                    SaveOptions();
                    yield break;
                }
            }
            else
            {
                SaveOptions();
                yield break;
            }
        }

        SetLoadedOptions();
    }

    static IEnumerator LoadOptionsPS4()
    {
        yield break;
    }

    static IEnumerator SaveOptionsPs4()
    {
        yield break;
    }

    static IEnumerator SaveOptionsXbox()
    {
        yield break;
    }

    static IEnumerator LoadOptionsXBOX()
    {
        yield break;
    }
    /// <summary>
    /// An Options.Language at or beyond the number of languages makes the index throw. The
    /// SoundManager test skips the volume update while no instance exists yet.
    /// </summary>
    public static void SetLoadedOptions()
    {
        Application.runInBackground = Options.RunInBackground;
        QualitySettings.vSyncCount = Options.VSync ? 1 : 0;
        I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.GetAllLanguages(false)[Options.Language];
        Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.FullScreenMode);
        if (SoundManager.Instance)
        {
            SoundManager.Instance.UpdateVolume();
        }
    }
}
