/// <summary>Whether the game's server can be reached (and the player is signed in to it).</summary>
public enum OnlineState
{
	Offline,
	Online
}
