/*
 * Fills the image at one unit per second and restarts from empty once it is full.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class RefillLoadingImage : MonoBehaviour
{
    public Image RefillImage;

    private void Update()
    {
        RefillImage.fillAmount += Time.deltaTime;
        if(RefillImage.fillAmount >= 1)
        {
            RefillImage.fillAmount = 0;
        }
    }
}
