using UnityEngine;

/// <summary>The start: what the game's first scene held, then the engine's frame loop with its console.</summary>
public static class Program
{
	public static void Main()
	{
		Engine.Run();
	}
}
