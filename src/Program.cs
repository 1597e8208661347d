using UnityEngine;

/// <summary>The start: what the game's first scene held (the GameManager, which boots everything else, and the splash screen), then the engine's frame loop with its console.</summary>
public static class Program
{
	public static void Main()
	{
		Object.Instantiate(Resources.Load("Scene/GameManager")).name = "GameManager";
		Object.Instantiate(Resources.Load("Scene/SplashScreen")).name = "SplashScreen";
		Engine.Run();
	}
}
