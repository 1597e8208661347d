/*
 * Maps each time period to a Steam DLC app ID, where 0 marks a period that needs no DLC. Both
 * checks return early when Steam is not initialized or the period has no entry. Opening the store
 * also raises DLCManager.DLCStateUpdated.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;

public class DLCManagerSteam {
    private const uint VikingDlcAppId = 1000001u;
    private const uint JapanDlcAppId = 1000002u;

    static DLCManagerSteam() {
        DLCSteamAppIds = new Dictionary<TimePeriode, uint>() {
            { TimePeriode.Egypt, 0 },
            { TimePeriode.MiddleAges, 0 },
            { TimePeriode.Prehistory, 0 },
            { TimePeriode.Western, 0 },
            { TimePeriode.Viking, VikingDlcAppId },
            { TimePeriode.Japan, JapanDlcAppId }
        };
    }

    public static bool IsDLCTimeperiodAvailable(TimePeriode timePeriod) {
        if (!SteamManager.Initialized || !DLCSteamAppIds.ContainsKey(timePeriod)) return false;

        // Egypt maps to 0, so it returns true without asking Steam.
        if (DLCSteamAppIds[timePeriod] == 0) return true;

        return SteamApps.BIsDlcInstalled(new AppId_t(DLCSteamAppIds[timePeriod]));
    }

    public static void ShowDLCStorePrompt(TimePeriode timePeriod) {
        // Periods with ID 0 have no store page, so nothing opens and no event is raised.
        if (!SteamManager.Initialized || !DLCSteamAppIds.ContainsKey(timePeriod) || DLCSteamAppIds[timePeriod] == 0) return;

        SteamFriends.ActivateGameOverlayToStore(new AppId_t(DLCSteamAppIds[timePeriod]), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);

        DLCManager.DLCStateUpdated?.Invoke();
    }

    private static Dictionary<TimePeriode, uint> DLCSteamAppIds;
}
