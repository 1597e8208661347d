/*
 * Shows a lock image on a level builder time period button while that period's DLC is not owned,
 * with a tooltip on hover that explains the lock. Availability is re-read on each enable and on
 * DLCManager updates while the button is enabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ButtonHighlight))]
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class LevelBuilderTimelineSelectionButton : MonoBehaviour
{
    public TimePeriode LinkedTimeperiod;
    public bool IsDLCAvailable = false;
    [SerializeField]
    private Image LockImage = null;
    [SerializeField]
    private ScalingTooltipBox DescriptionTooltipBox = null;
    [SerializeField]
    private LocalizedString DlcLockDescription = null;
    ButtonHighlight ButtonHighlight;

    private void OnEnable()
    {
        ButtonHighlight = GetComponent<ButtonHighlight>();

        // The public field is overwritten here, so an inspector value only lasts until the button
        // is enabled.
        IsDLCAvailable = DLCManager.IsDLCTimeperiodAvailable(LinkedTimeperiod);

        UpdateDLCLockstateVisuals();

        if (ButtonHighlight && DescriptionTooltipBox)
        {
            ButtonHighlight.OnPointerEntered += (GameObject enteredObject) =>
            {
                if (!IsDLCAvailable)
                {
                    DescriptionTooltipBox.SetLocalizeTerm(DlcLockDescription.mTerm);
                }
            };
            ButtonHighlight.OnPointerExited += (GameObject enteredObject) =>
            {
                DescriptionTooltipBox.SetTooltipboxEnabled(false);
            };
        }

        // Paired with the removal in OnDisable, so state updates only reach enabled buttons.
        DLCManager.DLCStateUpdated += OnDLCStateUpdated;
    }

    private void OnDisable()
    {
        DLCManager.DLCStateUpdated -= OnDLCStateUpdated;
    }

    private void OnDLCStateUpdated()
    {
        IsDLCAvailable = DLCManager.IsDLCTimeperiodAvailable(LinkedTimeperiod);
        UpdateDLCLockstateVisuals();
    }

    public void UpdateDLCLockstateVisuals()
    {
        // Without a lock image the state is still tracked, but nothing is shown.
        if (LockImage)
        {
            LockImage.gameObject.SetActive(!IsDLCAvailable);
        }
    }
}
