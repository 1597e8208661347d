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
		static readonly HashSet<string> _held = new HashSet<string>();
		static readonly HashSet<string> _down = new HashSet<string>();
		static readonly HashSet<string> _up = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		/// <summary>The Rewired stand-in's actions: held, pressed this frame, released this frame.</summary>
		public static bool ActionHeld(string action)
		{
			return _held.Contains(action);
		}

		public static bool ActionDown(string action)
		{
			return _down.Contains(action);
		}

		public static bool ActionUp(string action)
		{
			return _up.Contains(action);
		}

		public static bool AnyActionDown
		{
			get { return _down.Count > 0; }
		}

		public static float Axis(string action)
		{
			float value;
			return _axes.TryGetValue(action, out value) ? value : 0f;
		}

		/// <summary>True when the gamepad is the last active controller (the console's "controller joystick").</summary>
		public static bool UsingJoystick { get; private set; }

		/// <summary>An action pressed for a frame: down (and held), then up on the next frame.</summary>
		static void Press(string action)
		{
			_held.Add(action);
			_down.Add(action);
			Engine.Frame();
			_held.Remove(action);
			_up.Add(action);
			Engine.Frame();
		}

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
				case "press":
					Press(words[1]);
					break;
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
			_down.Clear();
			_up.Clear();
		}
	}
}
