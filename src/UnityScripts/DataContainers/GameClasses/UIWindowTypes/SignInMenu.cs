/*
 * Shows the sign-in window as a single instance under the shared UI spawn parent. Opening it
 * replaces any earlier instance and closes an open loading screen. Close destroys the active
 * instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Rewired;
using Sony.NP;

public class SignInMenu : UIWindow
{
    public static SignInMenu ActiveUIWindow { get; private set; }

    public const string WindowLocation = "UI/UIWindows/SignInMenu";

    Button _startGameButton;

    #region open, close and update functions

    const float MINIMUM_TIME_TO_SHOW_LOADINGWINDOW = 1.5f;
    bool waitingForSigninToComplete = false;

    public static SignInMenu OpenWindow()
    {
        if (ActiveUIWindow)
        {
            ActiveUIWindow.Close();
        }

        GameObject windowParent = GameObject.Find(SpawnLocation);

        ActiveUIWindow = Instantiate(Resources.Load<SignInMenu>(SignInMenu.WindowLocation), windowParent.transform);

        // The loading screen is closed only after this window has been created.
        if(LoadingScreenUIWindow.ActiveUIWindow)
        {
            LoadingScreenUIWindow.ActiveUIWindow.Close();
        }

        return ActiveUIWindow;
    }

    void Update()
    {
    }

    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    #endregion
}
