/*
 * Holds the level editor's icon sprites as an asset created from the Data menu. Fixed fields store
 * the on/off and size variants of toolbar icons, while CategoryDescriptions maps each Category to
 * a translation key and default and selected sprites. GetCategoryDescription searches that list
 * linearly for a category. If the list has duplicates, the first match in list order is returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "LevelEditorData", menuName = "Data/LevelEditorIconData", order = 1)]
public class LevelEditorIconData : ScriptableObject
{
    [Header("UIThings")]
    public Sprite GridSizeSmall;
    public Sprite GridSizeMedium;
    public Sprite GridSizeLarge;
    public Sprite GridOn;
    public Sprite GridOf;
    public Sprite InspectorOn;
    public Sprite InspectorOff;
    public Sprite ObjectivesOn;
    public Sprite ObjectivesOff;
    public Sprite IsObjectifOn;
    public Sprite IsObjectifOff;
    public Sprite BackgroundForeground1;
    public Sprite BackgroundForeground2;
    public Sprite BackgroundForeground3;
    public Sprite HouseInside;
    public Sprite HouseOutside;

    public CategoryDescription GetCategoryDescription(Category category)
    {
        // FirstOrDefault returns null when no entry has this category, so callers must handle a
        // missing description.
        return CategoryDescriptions.FirstOrDefault(cd => cd.Category == category);
    }

    [Header("Category Icons")]
    public List<CategoryDescription> CategoryDescriptions = new List<CategoryDescription>();
    [System.Serializable]
    public class CategoryDescription
    {
        public Category Category;
        public string TranlationKey;
        public Sprite Default;
        public Sprite Selected;

        /// <summary>
        /// Only the category is set here; the key and sprites are filled in through the inspector.
        /// </summary>
        public CategoryDescription(Category category)
        {
            this.Category = category;
        }
    }
}
