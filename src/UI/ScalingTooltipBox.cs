using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// A tooltip box that shows a localised text and scales its width to the text.
/// </summary>
public class ScalingTooltipBox : MonoBehaviour
{
    /// <summary>The text of the box, with its Localize component.</summary>
    public Localize TooltipText;

    private const float MARGIN = 30;
    private const float CHARACTER_WIDTH = 13;

    /// <summary>Shows the box with the translation of the term.</summary>
    public void SetLocalizeTerm(string term)
    {
        TooltipText.Term = term;
        SetTooltipboxEnabled(true);

        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(MARGIN + TooltipText.GetComponent<TMP_Text>().text.Length * CHARACTER_WIDTH, rect.sizeDelta.y);
    }

    /// <summary>Shows or hides the box.</summary>
    public void SetTooltipboxEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
    }
}
