/// <summary>
/// The kinds of placeable objects; the level editor's palette has a category button for each.
/// </summary>
public enum Category
{
    Structures,
    Characters
}
