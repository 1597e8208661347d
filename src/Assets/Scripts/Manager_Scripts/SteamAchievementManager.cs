/*
 * Unlocks Steam achievements once the current user's stats have arrived. The first access to any
 * static member, such as the empty Init, runs the static constructor. It starts a coroutine on
 * GameManager.Instance that waits for SteamManager, registers the stats callback and requests
 * current stats. The callback then marks the class initialized, and until that happens
 * UnlockAchievement does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

//This class handles unlocking steam achievements
public class SteamAchievementManager {

    protected static Callback<UserStatsReceived_t> UserStatsReceivedSteam;

    private enum InitState { Not_Initialized, Initializing, Initialized };
    private static InitState initState = InitState.Not_Initialized;

    public static bool Initialized => initState == InitState.Initialized;

    public static void Init()
    {
    }

    static SteamAchievementManager()
    {
        GameManager.Instance.StartCoroutine(InitializeSteamUserStats());
    }

    protected static IEnumerator InitializeSteamUserStats()
    {
        // Only proceeds from the Not_Initialized state.
        if (initState != InitState.Not_Initialized) yield break;
        //Wait till after SteamManager.Awake
        while (!SteamManager.Initialized)
            yield return null;

        DebugLog("Calling InitializeSteamUserStats");
        UserStatsReceivedSteam = Callback<UserStatsReceived_t>.Create(OnUserStatsReceivedSteam);

        if (!SteamUserStats.RequestCurrentStats())
            DebugLogError("We failed to RequestCurrentStats");
    }

    public static void UnlockAchievement(AchievementNames name)
    {
        // Calls made before stats are received are dropped, not queued.
        if (!Initialized) return;

        bool achieved;

        // The enum member's name is used as the Steam achievement API name.
        SteamUserStats.GetAchievement(name.ToString(), out achieved);

        // Already unlocked achievements are skipped, so repeat calls don't store stats again.
        if (!achieved)
        {
            SteamUserStats.SetAchievement(name.ToString());
            SteamUserStats.StoreStats();
        }
    }

    private static void OnUserStatsReceivedSteam(UserStatsReceived_t param)
    {
        DebugLog("Received user stats");
        initState = InitState.Initialized;
        
    }

    private static void DebugLog(string msg)
    {
    }

    private static void DebugLogError(string msg)
    {
    }

    private static void DebugLogWarning(string msg)
    {
    }
}
