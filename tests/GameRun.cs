using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

// The game and the engine stand-in keep their state in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the README does, on a data folder of its own, types console commands into it and returns what it printed.</summary>
public sealed class GameRun : IDisposable
{
	/// <summary>
	/// Each run gets its own folder with the same "game-test-" prefix; Dispose removes it.
	/// </summary>
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

	/// <summary>One start of the game: the commands, then the end of input, which quits.</summary>
	public string Play(params string[] commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		start.Environment["GAME_DATA_PATH"] = DataPath;
		// Inherited proxy variables are removed so the game reaches no server. A test's http_proxy
		// in Settings is applied afterwards and wins.
		foreach (string proxy in new[] { "http_proxy", "HTTP_PROXY", "all_proxy", "ALL_PROXY" })
		{
			start.Environment.Remove(proxy);
		}
		foreach (KeyValuePair<string, string> setting in Settings)
		{
			start.Environment[setting.Key] = setting.Value;
		}
		using (Process game = Process.Start(start))
		{
			// Both streams are read before any input is written, so neither pipe can fill and
			// block the game.
			var output = game.StandardOutput.ReadToEndAsync();
			var errors = game.StandardError.ReadToEndAsync();
			try
			{
				// All commands are sent at once; closing input is the end of input, which quits
				// the game.
				game.StandardInput.Write(string.Join("\n", commands) + "\n");
				game.StandardInput.Close();
			}
			catch (IOException)
			{
				// The game quit before it read everything.
			}
			// Waits three minutes, then kills the whole process tree.
			if (!game.WaitForExit(180000))
			{
				game.Kill(true);
				throw new TimeoutException("The game did not end: " + output.Result);
			}
			return output.Result + errors.Result;
		}
	}

	/// <summary>How often a text stands in the output.</summary>
	public static int Count(string output, string part)
	{
		// A count of occurrences that do not overlap; for example, "abab" split on "ab" gives
		// three parts, so 2.
		return output.Split(part).Length - 1;
	}

	public string DataFile(string path)
	{
		return Path.Combine(DataPath, path);
	}

	public void Dispose()
	{
		if (Directory.Exists(DataPath))
		{
			Directory.Delete(DataPath, true);
		}
	}
}
