/*
 * Button hooks for save and load, and both do nothing.
 */
using UnityEngine;

public class SaveLoadTestingScript : MonoBehaviour
{
    public void SaveClicked()
    {
    }

    public void LoadClicked()
    {
    }
}
