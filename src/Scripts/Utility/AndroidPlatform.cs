/// <summary>The Android store the game was installed from (see GameManager's package names).</summary>
public enum AndroidPlatform {
}
