using UnityEngine;
using UnityEngine.UI;

public class ItemChangeFont : MonoBehaviour
{
    //russian font
    public Font RussianFont;

    //how to get the text
    public Text ThisText;

    //check
    void Start()
    {
        if (ThisText.text.Contains("русский"))
        {
            ThisText.font = RussianFont;
        }
    }
}
