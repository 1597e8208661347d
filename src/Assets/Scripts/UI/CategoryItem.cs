using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A category button of the level editor's palette (UI/UIObjects/CategoryItem): its icon, its button and the mark
/// beside the selected category.
/// </summary>
public class CategoryItem : MonoBehaviour
{
    public Image Icon;
    public Button CategoryButton;
    public Image SideImage;
}
