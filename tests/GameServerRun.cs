using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>Starts the server stand-in (stubs/GameServer) as the README does, on a free loopback port and a data file of its own.</summary>
public sealed class GameServerRun : IDisposable
{
	public readonly string DataFile = Path.Combine(Path.GetTempPath(), "game-server-test-" + Guid.NewGuid().ToString("N") + ".json");
	public readonly int Port;
	Process _server;

	/// <summary>Starts the server; seed (optional) is the data file's text to start from.</summary>
	public GameServerRun(string seed = null)
	{
		if (seed != null)
		{
			File.WriteAllText(DataFile, seed);
		}
		// Port 0 lets the system pick a free port; the listener is stopped so the server can bind
		// that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\" " + Port + " \"" + DataFile + "\"")
		{
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		_server = Process.Start(start);
		// Blocks until the server's first line, which must mention "listening".
		string line = _server.StandardOutput.ReadLine();
		if (line == null || !line.Contains("listening"))
		{
			throw new InvalidOperationException("The server stand-in did not start: " + line);
		}
		// Later output is drained in the background so the server never blocks on a full pipe.
		_server.StandardOutput.ReadToEndAsync();
	}

	/// <summary>The setting that points the game at this server.</summary>
	public string Proxy
	{
		get { return "http://127.0.0.1:" + Port; }
	}

	/// <summary>The server's data file as it is now.</summary>
	public string Data()
	{
		return File.ReadAllText(DataFile);
	}

	/// <summary>Stops the server; its port stays unanswered (the game's "server down").</summary>
	public void Stop()
	{
		// Stop may run twice, once from a test and once from Dispose.
		if (_server != null && !_server.HasExited)
		{
			_server.Kill(true);
			_server.WaitForExit();
		}
	}

	public void Dispose()
	{
		Stop();
		_server?.Dispose();
		if (File.Exists(DataFile))
		{
			File.Delete(DataFile);
		}
	}
}
