/*
 * Stores the clicked button's GameObject name as the last left, right or bottom selection, with
 * the first set flag winning. It then puts the active level builder window into free mode if one
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorButtonSelection : MonoBehaviour
{
    public bool LeftButton;
    public bool RightButton;
    public bool BottomButton;

    //function to show that the button has been selected
    public void OnClick()
    {
        if (LeftButton)
            LevelBuilderUIWindow.LAST_LEFT_SELECTION = gameObject.name;
        else if (RightButton)
            LevelBuilderUIWindow.LAST_RIGHT_SELECTION = gameObject.name;
        else if (BottomButton)
            LevelBuilderUIWindow.LAST_BOTTOM_SELECTION = gameObject.name;
        if (LevelBuilderUIWindow.ActiveUIWindow)
            LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
    }
}
