/*
 * Makes a story button that opens map selection for a level when its DLC time period is owned, and
 * otherwise offers the DLC store. It swaps a locked and an unlocked visual to match. Availability
 * is cached in IsDLCAvailable and refreshed at start, on every DLCManager state update and from
 * the store prompt result.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(ButtonHighlight))]
public class DlcStoryButton : MonoBehaviour
{
    public GameObject DLCLockedObject;
    public GameObject DLCUnlockedObject;

    bool IsDLCAvailable;

    public TimePeriode DLCTimePeriod = TimePeriode.Egypt;

    public LevelData LevelDataToLoad;
    public ScalingTooltipBox DescriptionTooltipBox;
    public LocalizedString DlcLockDescription;

    private Button Button;
    private ButtonHighlight ButtonHighlight;

    void Start()
    {
        Button = GetComponent<Button>();
        ButtonHighlight = GetComponent<ButtonHighlight>();

        // If any of these is missing, the button gets no click handler or subscriptions.
        // ButtonHighlight is not part of this check; it is tested separately below.
        if (!Button || !LevelDataToLoad || !DLCLockedObject || !DLCUnlockedObject)
        {
            Debug.LogWarning("The dlc button is not set up correctly and missing components", this);
            return;
        }

        IsDLCAvailable = DLCManager.IsDLCTimeperiodAvailable(DLCTimePeriod);

        DLCManager.DLCStateUpdated += () =>
        {
            IsDLCAvailable = DLCManager.IsDLCTimeperiodAvailable(DLCTimePeriod);
            UpdateDlcLockStateVisuals();
        };

        UpdateDlcLockStateVisuals();

        Button.onClick.AddListener(() =>
        {
            if (IsDLCAvailable)
            {
                if (StorySelectionUIWindow.ActiveUIWindow)
                {
                    StorySelectionUIWindow.ActiveUIWindow.Close();
                }
                MapSelectionUIWindow.OpenWindow(LevelDataToLoad, false);
            }
            else
            {
                // The callback's unlocked flag replaces the cached availability, so a purchase
                // shows the unlocked visual without waiting for a state update.
                StartCoroutine(DLCManager.ShowDLCStorePrompt(DLCTimePeriod, unlocked => 
                {
                    IsDLCAvailable = unlocked;
                    UpdateDlcLockStateVisuals();
                }));
            }
        });

        if (ButtonHighlight && DescriptionTooltipBox)
        {
            ButtonHighlight.OnPointerEntered += (GameObject enteredObject) =>
            {
                // The lock text is set only while the period is locked; leaving the button always
                // hides the box.
                if (!IsDLCAvailable)
                {
                    DescriptionTooltipBox.SetLocalizeTerm(DlcLockDescription.mTerm);
                }
            };
            ButtonHighlight.OnPointerExited += (GameObject exitedObject) =>
            {
                DescriptionTooltipBox.SetTooltipboxEnabled(false);
            };
        }
    }

    void UpdateDlcLockStateVisuals()
    {
        // Exactly one of the two objects is active at a time.
        DLCLockedObject.SetActive(!IsDLCAvailable);
        DLCUnlockedObject.SetActive(IsDLCAvailable);
    }
}
