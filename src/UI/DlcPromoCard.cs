/*
 * Shows a promo card for one DLC time period and removes itself on wake when that period is
 * already available or the player hid it earlier. Its purchase button opens the store prompt for
 * that period. Its hide button records the period in the options.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class DlcPromoCard : MonoBehaviour
{
    public Button PurchaseDLCButton;
    public Button HidePromoCardButton;

    public TimePeriode DLCTimePeriod = TimePeriode.Egypt;

    void Awake()
    {
        if (DLCManager.IsDLCTimeperiodAvailable(DLCTimePeriod) || OptionsSaveLoad.Options.HiddenDLCCards.Contains(DLCTimePeriod))
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        if (PurchaseDLCButton)
        {
            PurchaseDLCButton.onClick.AddListener(() =>
            {
                StartCoroutine(DLCManager.ShowDLCStorePrompt(DLCTimePeriod, null));
            });
        }

        if (HidePromoCardButton)
        {
            HidePromoCardButton.onClick.AddListener(() =>
            {
                OptionsSaveLoad.Options.HiddenDLCCards.Add(DLCTimePeriod);
                // Saving at once means Awake destroys this card on every later load.
                OptionsSaveLoad.SaveOptions();
                Destroy(gameObject);
            });
        }
    }
}
