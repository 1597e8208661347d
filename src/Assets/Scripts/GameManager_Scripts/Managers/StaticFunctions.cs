using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class StaticFunctions {
    #region Methods
    /// <summary>
    /// Finds a child in a parent that may be multiple generations removed
    /// </summary>
    /// <param name="aParent">The parent where the child will be found</param>
    /// <param name="aName">The name of the child</param>
    /// <returns></returns>
    public static Transform FindDeepChild(this Transform aParent, string aName)
    {
        // Breadth-first search, so the parent itself is checked first and the shallowest match
        // wins over deeper ones with the same name.
        var queue = new Queue<Transform>();
        queue.Enqueue(aParent);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            if (c.name == aName)
                return c;
            foreach (Transform t in c)
                queue.Enqueue(t);
        }
        return null;
    }

    public static string[] GetAllFoldersAtLocation(string location)
    {
        return Directory.GetDirectories(location);
    }

    public static string[] GetAllFilesAtLocation(string location)
    {
        return Directory.GetFiles(location);
    }

    public static string[] GetAllFilesWithPrefix(string prefix) {
        return Directory.GetFiles(Application.dataPath);
    }

    public static void CreateFolder(string folderLocation)
    {
        // An empty path is skipped because Directory.CreateDirectory throws on an empty string.
        if (!Directory.Exists(folderLocation) && folderLocation != "")
            Directory.CreateDirectory(folderLocation);
    }

    public static bool ContainsIllegalCharacters(string name)
    {
        // Allows letters from any script, digits 0-9 and whitespace. An empty name counts as
        // illegal because + needs at least one character.
        return !Regex.IsMatch(name, @"^[\p{L}0-9\s]+$");
    }
    #endregion
}
