/*
 * Shows a single loading screen with a text label, a fill bar and one randomly chosen child image.
 * If a screen is already active, OpenWindow only swaps its text, either raw or as a localisation
 * term. Callers report progress through SetProgress, and Close destroys the active screen.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenUIWindow : UIWindow
{
    public const string WindowLocation = "UI/UIWindows/LoadingWindow";
    Image _progressImage;

    public static LoadingScreenUIWindow ActiveUIWindow { get; private set; }
    public string LoadingText { get; set; }
    public bool IsTranslation { get; set; }

    public static LoadingScreenUIWindow OpenWindow(string text = "Loading", bool translation = false)
    {
        // Reusing the existing window lets repeated loads update the label without stacking new
        // windows.
        if (ActiveUIWindow)
        {
            ActiveUIWindow.LoadingText = text;
            ActiveUIWindow.IsTranslation = translation;
            ActiveUIWindow.SetLoadingText();
            Debug.Log("Updated loading window with text: " + ActiveUIWindow.LoadingText);
            return ActiveUIWindow;
        }
        GameObject spawnLocation = GameObject.Find("Canvas/LoadingWindow");
        ActiveUIWindow = Instantiate(Resources.Load<LoadingScreenUIWindow>(WindowLocation), spawnLocation.transform);
        ActiveUIWindow.LoadingText = text;
        ActiveUIWindow.IsTranslation = translation;
        Debug.Log("Opened loading window with text: " + ActiveUIWindow.LoadingText);
        return ActiveUIWindow;
    }



    public override void Open()
    {
        base.Open();
        SetLoadingText();
        _progressImage = transform.Find("BackgroundImage/LoadingProgress").GetComponent<Image>();
        _progressImage.fillAmount = 0;

        List<GameObject> childObjects = new List<GameObject>();

        // Hides every child except BackgroundImage and collects them. Random.Range with int
        // arguments excludes its upper bound, so with three children the index is 0, 1 or 2. At
        // least one such child is needed, or the indexing fails.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform trans = transform.GetChild(i);

            if (trans.name == "BackgroundImage")
                continue;

            childObjects.Add(trans.gameObject);
            trans.gameObject.SetActive(false);
        }

        int ranNum = Random.Range(0, childObjects.Count);

        childObjects[ranNum].SetActive(true);
    }

    public void SetLoadingText()
    {
       
        if (IsTranslation == true)
        {
            // Translated text is given as a term under InGame, so "Loading" becomes
            // "InGame/Loading".
            transform.Find("BackgroundImage/LoadingText").GetComponentInChildren<Localize>().Term = "InGame/" + LoadingText;
        }
        else
        {
            transform.Find("BackgroundImage/LoadingText").GetComponentInChildren<TMPro.TextMeshProUGUI>().text = LoadingText;
        }
    }
    public override void Close()
    {
        if (ActiveUIWindow)
        {
            Debug.Log("Attempting to close the active loading window with text: " + ActiveUIWindow.LoadingText);
            Destroy(ActiveUIWindow.gameObject);
        }
    }



    /// <summary>
    /// Sets the bar's fill fraction, from 0 for empty to 1 for full. Calls made before Open has
    /// found the image are ignored.
    /// </summary>
    public void SetProgress(float progress)
    {
        if (_progressImage)
        {
            _progressImage.fillAmount = progress;
        }
    }
}
