using System.Collections.Generic;

/// <summary>
/// The Nintendo Switch's save storage of maps. This build is not for the Switch: its storage holds no maps.
/// </summary>
public static class SwitchClass {
    /// <summary>The prefix of the map names in the Switch's storage.</summary>
    public const string SwitchPrefix = "Switch_";

    /// <summary>The names of the maps in the storage.</summary>
    public static IEnumerable<string> LoadMapFiles() {
        return new List<string>();
    }

    /// <summary>The saved text of a map in the storage.</summary>
    public static string LoadSwitch(string fileName) {
        return string.Empty;
    }
}
