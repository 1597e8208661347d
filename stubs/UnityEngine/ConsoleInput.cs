// Stand-in for the screen, mouse, keyboard, gamepad and touch screen: the console that drives the game.
// One command a line is read from standard input between frames (Engine.Run); see README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public static class ConsoleInput
	{
		public static void Execute(string line)
		{
			string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				Engine.Frame();
				return;
			}
			switch (words[0])
			{
				case "wait":
					Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "quit":
					Engine.Quit();
					break;
				default:
					Console.WriteLine("Unknown command: " + words[0]);
					break;
			}
		}

		internal static void BeginFrame()
		{
		}

		internal static void EndFrame()
		{
		}
	}
}
