/*
 * Plays a splash sequence on start: it hides the cursor, then fades each image after the first in,
 * holds it, and fades it out, and ends by fading out image 0, restoring the cursor and destroying
 * this object. Before the last image fades out, it waits until the main menu scene and assets
 * finish loading, then hides the loading animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class SplashScreenManager : MonoBehaviour {

    #region Variables

    public static SplashScreenManager Instance;

    private const float FADE_SPEED = 2f;
    private const float WAIT_TIME = 2f;
    public GameObject LoadingAnimation;

    public List<Image> SplashScreens = new List<Image>();
    #endregion

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start () {

        Instance = this;

        StartCoroutine(PlaySplashScreen());
	}

    /// <summary>
    /// Plays the splash screnn 
    /// </summary>
    private IEnumerator PlaySplashScreen()
    {
        Cursor.visible = false;
        // Index 1 is the first image shown; image 0 is only faded out, after the loop.
        for (int i = 1; i < SplashScreens.Count; i++)
        {
            yield return FadeInSplashScreen(i);
            yield return new WaitForSecondsRealtime(WAIT_TIME);
            // This runs only for the last image, and only when a loading animation is assigned.
            if(i >= SplashScreens.Count - 1 && LoadingAnimation != null)
            {
                while(LevelEditorSaveLoad.LoadingMainMenuScene || GameManager.LoadingAllAssets)
                {
                    yield return null;
                }
                LoadingAnimation.SetActive(false);
            }
            yield return FadeOutSplashScreen(i);
        }
        yield return FadeOutSplashScreen(0);
        Cursor.visible = true;
        Destroy(gameObject);
    }

    private IEnumerator FadeInSplashScreen(int i)
    {

        while (SplashScreens[i].color.a < 1)
        {
            // Alpha rises by deltaTime times 2 each frame, so a fade from 0 takes about half a
            // second.
            SplashScreens[i].color = new Color(SplashScreens[i].color.r, SplashScreens[i].color.g, SplashScreens[i].color.b, SplashScreens[i].color.a + Time.deltaTime * FADE_SPEED);
            yield return null;
        }
    }

    private IEnumerator FadeOutSplashScreen(int i)
    {

        while (SplashScreens[i].color.a > 0)
        {
            SplashScreens[i].color = new Color(SplashScreens[i].color.r, SplashScreens[i].color.g, SplashScreens[i].color.b, SplashScreens[i].color.a - Time.deltaTime * FADE_SPEED);
            yield return null;
        }

    }
}
