/// <summary>
/// The game's achievements. Each name is the achievement's id in Steam (SteamAchievementManager sends ToString()).
/// </summary>
public enum AchievementNames {
    FindAnObjective,
    FindTenObjectives,
    FindTwentyFiveObjectives,
    FindFiftyObjectives,
    FindOneHundredObjectives,
    FindAllObjectivesOfAMap,
    FindAllObjectivesOfFiveMaps,
    FindAllObjectivesOfTenMaps,
    FindAllObjectivesOfFifteenMaps,
    FindAllCavemenObjectives,
    FindAllMedievalObjectives,
    FindAllEgyptianObjectives,
    FindAllWesternObjectives,
    CompleteAnOnlineMap,
    CompleteFiveOnlineMaps,
    CompleteTenOnlineMaps,
    CompleteTwentyFiveOnlineMaps,
    CompleteFiftyOnlineMaps,
    FindAllVikingStoryObjectives,
    FindAllStoryObjectives
}
