using UnityEngine;

/// <summary>
/// The game's analytics of play sessions: editor sessions, story and online maps played, the end of the session.
/// The analytics service is not part of this build, so each event is written to the log.
/// </summary>
public class HiddenAnalytics {
    /// <summary>The one analytics client, there from the start.</summary>
    public static HiddenAnalytics Instance { get; } = new HiddenAnalytics();

    public void StartEditor() {
        LogEvent("StartEditor");
    }

    public void EndEditor() {
        LogEvent("EndEditor");
    }

    public void PlayStoryMap() {
        LogEvent("PlayStoryMap");
    }

    public void PlayOnlineMap() {
        LogEvent("PlayOnlineMap");
    }

    public void EndSession() {
        LogEvent("EndSession");
    }

    private static void LogEvent(string eventName) {
        Debug.Log("Analytics event: " + eventName);
    }
}
