/*
 * Declares a MonoBehaviour with Google account methods that do nothing as shown, plus three static
 * flags for an online connection: started, completed and successful.
 */
using UnityEngine;

public class AndroidClass : MonoBehaviour {
    public void InitialiseGoogleAccount() {
    }

    private void SetCorrectNameId() {
    }

    private void ProcessAuthentication(bool success) {
    }

    public static bool OnlineConnectionSuccessful;
    public static bool OnlineConnectionCompleted;
    public static bool OnlineConnectionStarted;
}
