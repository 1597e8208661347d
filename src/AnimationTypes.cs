/// <summary>The animation sets a character can play; saved with each character of a map.</summary>
public enum AnimationTypes
{
    Default
}
