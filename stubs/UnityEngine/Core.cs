// Stand-in for Unity's small static services: Time, Debug, Application, PlayerPrefs, Screen, Cursor, QualitySettings,
// the attributes and interfaces the game's classes carry, and SceneManager (the game imports its namespace, calls nothing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Simulated game time here; Unity counts real seconds since startup, independent of frames
		/// and time scale.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }

		internal static void Advance(float step)
		{
			deltaTime = step;
			time += step;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Console.WriteLine(format, args);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}

	public static class Application
	{
		static string _persistentDataPath;

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		/// <summary>
		/// Fixed in this stub; Unity returns the built application's version.
		/// </summary>
		public static string version { get { return "1.0"; } }

		/// <summary>
		/// Always true here; Unity reports whether the player has focus.
		/// </summary>
		public static bool isFocused { get { return true; } }

		public static bool runInBackground { get; set; } = true;

		/// <summary>The folder named by the setting GAME_DATA_PATH (default: the user's local application data).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HiddenThroughTime");
					Directory.CreateDirectory(_persistentDataPath);
				}
				return _persistentDataPath;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.CurrentUICulture.Parent.EnglishName, out language) ? language : SystemLanguage.English;
			}
		}

		/// <summary>
		/// Only writes to the console; Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Engine.Quit();
		}
	}

	public enum SystemLanguage
	{
		ChineseSimplified, ChineseTraditional, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Turkish
	}

	/// <summary>Kept as JSON in PlayerPrefs.json under the persistent data path.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
				}
				return _values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is long ? (int)(long)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, (long)value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		/// <summary>
		/// Each change is written to the file at once; Unity writes on PlayerPrefs.Save or at quit.
		/// </summary>
		static void Set(string key, object value)
		{
			Values[key] = value;
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}

		public static void SetResolution(int newWidth, int newHeight, bool fullscreen)
		{
			width = newWidth;
			height = newHeight;
			fullScreen = fullscreen;
			Console.WriteLine("Screen: " + width + "x" + height + (fullscreen ? " full screen" : " windowed"));
		}
	}

	public enum CursorMode
	{
		Auto, ForceSoftware
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;

		/// <summary>
		/// Empty here, so the cursor never changes; Unity sets its image to the texture.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type;

		public RequireComponent(Type requiredComponent)
		{
			m_Type = requiredComponent;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
