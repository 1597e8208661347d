/// <summary>
/// The ages of the game: the base game's four, then the DLC ages. Each placeable object belongs to one
/// (its terms are "Items_" + the age's name).
/// </summary>
public enum TimePeriode
{
    Prehistory,
    MiddleAges,
    Egypt,
    Western,
    Viking,
    Japan
}
