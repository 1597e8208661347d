// Stand-in for Steamworks.NET (Steamworks): a local Steam client that signs in one user, keeps its achievements in a file and delivers callbacks on a later frame.
// Settings: STEAM_USER (the persona name, default "Player"); STEAM_OFF=1 (no Steam client: SteamManager.Initialized is false).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Steamworks
{
	public struct AppId_t
	{
		internal readonly uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}

		public override string ToString()
		{
			return m_AppId.ToString();
		}
	}

	public struct CSteamID
	{
		readonly ulong m_SteamID;

		internal CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public enum EOverlayToStoreFlag
	{
		k_EOverlayToStoreFlag_None = 0
	}

	public struct UserStatsReceived_t
	{
	}

	/// <summary>A handler for the callbacks of type T; it stays registered for the run of the program.</summary>
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> _registered = new List<Callback<T>>();
		readonly DispatchDelegate _func;

		Callback(DispatchDelegate func)
		{
			_func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			_registered.Add(callback);
			return callback;
		}

		internal static void Dispatch(T param)
		{
			foreach (Callback<T> callback in _registered.ToArray())
			{
				callback._func(param);
			}
		}
	}

	/// <summary>The client: its sign-in (read by SteamManager) and its callback queue, run by SteamManager every frame.</summary>
	internal static class SteamAPI
	{
		static readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();

		internal static bool Init()
		{
			return Environment.GetEnvironmentVariable("STEAM_OFF") != "1";
		}

		internal static string UserName
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("STEAM_USER");
				return string.IsNullOrEmpty(name) ? "Player" : name;
			}
		}

		/// <summary>As Steamworks.NET, a call without a running client throws.</summary>
		internal static void TestIfAvailable()
		{
			if (!SteamManager.Initialized)
			{
				throw new InvalidOperationException("Steamworks is not initialized.");
			}
		}

		/// <summary>Queues a callback for a later frame.</summary>
		internal static void Post(Action callback)
		{
			_pending.Add(new KeyValuePair<int, Action>(Engine.FrameCount, callback));
		}

		internal static void RunCallbacks()
		{
			foreach (KeyValuePair<int, Action> entry in _pending.Where(entry => entry.Key < Engine.FrameCount).ToList())
			{
				_pending.Remove(entry);
				entry.Value();
			}
		}
	}

	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			SteamAPI.TestIfAvailable();
			return SteamAPI.UserName;
		}

		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
		{
			SteamAPI.TestIfAvailable();
			Debug.Log("Steam overlay: store page of app " + nAppID);
		}
	}

	public static class SteamUser
	{
		/// <summary>An individual account's id (universe Public, instance 1) whose account number is a hash of the user name.</summary>
		public static CSteamID GetSteamID()
		{
			SteamAPI.TestIfAvailable();
			uint account = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(SteamAPI.UserName))
			{
				account = (account ^ b) * 16777619;
			}
			return new CSteamID(76561197960265728UL + (account == 0 ? 1u : account));
		}
	}

	/// <summary>The user's achievements, kept in Steam_&lt;steam id&gt;_achievements.txt (one name a line) under the persistent data path.
	/// They can be read and set once RequestCurrentStats has delivered them; StoreStats writes them.</summary>
	public static class SteamUserStats
	{
		static HashSet<string> _achieved;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "Steam_" + SteamUser.GetSteamID() + "_achievements.txt"); }
		}

		public static bool RequestCurrentStats()
		{
			SteamAPI.TestIfAvailable();
			SteamAPI.Post(() =>
			{
				_achieved = new HashSet<string>(File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(line => line.Length > 0) : new string[0]);
				Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t());
			});
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			SteamAPI.TestIfAvailable();
			pbAchieved = _achieved != null && _achieved.Contains(pchName);
			return _achieved != null;
		}

		public static bool SetAchievement(string pchName)
		{
			SteamAPI.TestIfAvailable();
			if (_achieved == null)
			{
				return false;
			}
			if (_achieved.Add(pchName))
			{
				Debug.Log("Steam: achievement unlocked " + pchName);
			}
			return true;
		}

		public static bool StoreStats()
		{
			SteamAPI.TestIfAvailable();
			if (_achieved == null)
			{
				return false;
			}
			File.WriteAllLines(FilePath, _achieved.OrderBy(name => name, StringComparer.Ordinal));
			return true;
		}
	}

	/// <summary>DLC ownership is a purchase check: nothing is owned. Only a test's own call can mark a DLC owned.</summary>
	public static class SteamApps
	{
		static readonly HashSet<uint> _owned = new HashSet<uint>();

		public static bool BIsDlcInstalled(AppId_t appID)
		{
			SteamAPI.TestIfAvailable();
			return _owned.Contains(appID.m_AppId);
		}

		/// <summary>For tests only: marks the DLC owned (or, with false, not owned again) for this run of the program.</summary>
		public static void SetDlcInstalledForTest(AppId_t appID, bool installed = true)
		{
			if (installed)
			{
				_owned.Add(appID.m_AppId);
			}
			else
			{
				_owned.Remove(appID.m_AppId);
			}
		}
	}
}
