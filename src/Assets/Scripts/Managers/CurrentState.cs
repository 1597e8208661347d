/// <summary>What the game is doing: in its menus, building a map in the editor, or playing a map.</summary>
public enum CurrentState
{
	MainMenu,
	CreateMode,
	PlayMode
}
