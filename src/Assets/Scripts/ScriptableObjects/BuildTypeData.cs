using UnityEngine;

/// <summary>Data about the kind of build the game is (Resources/Data/BuildTypeData); the options window loads it.</summary>
[CreateAssetMenu(fileName = "BuildTypeData", menuName = "Data/BuildTypeData", order = 1)]
public class BuildTypeData : ScriptableObject
{
}
