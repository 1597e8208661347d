/*
 * Decides whether a time period's DLC is owned and walks the player from a confirmation window to
 * the Steam store. Both availability checks and opening the store are passed on to
 * DLCManagerSteam. The static ShowingStorePrompt flag lets only one prompt run at a time. It is
 * cleared on every path that gets past the first guard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "DLC", menuName = "Hidden Through Time/DLC Container", order = 1)]
public class DLCContainer : ScriptableObject {
    public TimePeriode TimePeriodToUnlock = TimePeriode.Egypt;
}

public class DLCManager {
    public delegate void OnDLCStateChanged();

    public static OnDLCStateChanged DLCStateUpdated;

    public static DLCLoadState DLCLoadState;

    static DLCManager() {

    }

    /// <summary>
    /// Returns at once if a load is already marked Loading; otherwise it sets Loaded straight away,
    /// with nothing to wait for.
    /// </summary>
    public static IEnumerator LoadDLC() {
        if(DLCLoadState == DLCLoadState.Loading) {
            Debug.LogWarning("Tried to load DLC while already performing load");
            yield break;
        }

        DLCLoadState = DLCLoadState.Loaded;
    }

    public static bool IsDLCTimeperiodAvailable(TimePeriode timePeriod) {
        return DLCManagerSteam.IsDLCTimeperiodAvailable(timePeriod);
    }

    public static IEnumerator ShowDLCStorePrompt(TimePeriode timePeriod, UnityAction<bool> StorePromptCompleteClbk = null) {
        if(IsDLCTimeperiodAvailable(timePeriod) || ShowingStorePrompt) yield break;

        yield return null; //For possible activate state change delay

        ShowingStorePrompt = true;

        // Either button sets the waiting flag so the loop below ends, but only YES sets
        // bConfirmedStore.
        bool bWaitingForStorePromptConfirmation = false;
        bool bConfirmedStore = false;

        GameManager.CreateConfirmationWindow(() => {
            bWaitingForStorePromptConfirmation = true;
            bConfirmedStore = true;
        }, () => {
            bWaitingForStorePromptConfirmation = true;
        }, "STORE_PROMPT_TEXT", "STORE_PROMPT_TITLE", false, "YES", "NO", true);

        while(!bWaitingForStorePromptConfirmation) yield return null;

        // Declining clears the guard so a later prompt can open, and the callback is never invoked
        // on this path.
        if(!bConfirmedStore) {
            ShowingStorePrompt = false;
            yield break;
        }

        DLCManagerSteam.ShowDLCStorePrompt(timePeriod);
        // Availability is read right after the overlay call, as the coroutine does not wait for
        // the overlay to close.
        StorePromptCompleteClbk?.Invoke(IsDLCTimeperiodAvailable(timePeriod));

        ShowingStorePrompt = false;
    }

    private static bool ShowingStorePrompt = false;
}
