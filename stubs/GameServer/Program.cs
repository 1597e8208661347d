// Stand-in for the game's web server (the HiddenPHPFiles/*.php endpoints of brilerio.example and game-server.example).
// It listens on a loopback port; the game reaches it through the standard http_proxy setting. Each request's "data"
// field is decrypted with the key and the game's own ServerConnectionData IV, and each reply is computed from what
// the server holds: users, maps, likes, dislikes, plays, clears, completions and reports (kept in a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

public static class Program
{
	const string DatabaseVersion = "2";
	static readonly string[] _sharedSecret = { "SHARED_SECRET_PART_1", "SHARED_SECRET_PART_2", "SHARED_SECRET_PART_3" };
	static readonly byte[] _key = SHA256.HashData(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
	static readonly Random _random = new Random();
	static string _dataFile;
	static Database _db;

	public class User
	{
		public int Id { get; set; }
		public string Console { get; set; }
		public string UniqueId { get; set; }
		public string Name { get; set; }
	}

	public class Map
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int OwnerId { get; set; }
		public string Data { get; set; }
		public int CreationTime { get; set; }
		public int Plays { get; set; }
		public int Clears { get; set; }
		public int Loads { get; set; }
		public int FailedLoads { get; set; }
		public List<int> Likes { get; set; } = new List<int>();
		public List<int> Dislikes { get; set; } = new List<int>();
		public List<int> PlayedBy { get; set; } = new List<int>();
		public List<int> CompletedBy { get; set; } = new List<int>();
		public List<int> ReportedBy { get; set; } = new List<int>();
	}

	public class Database
	{
		public List<User> Users { get; set; } = new List<User>();
		public List<Map> Maps { get; set; } = new List<Map>();
	}

	/// <summary>Usage: GameServer &lt;port&gt; [data file]. Serves until stopped.</summary>
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		_dataFile = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "hidden-game-server.json");
		_db = File.Exists(_dataFile) ? JsonSerializer.Deserialize<Database>(File.ReadAllText(_dataFile)) : new Database();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://+:" + port + "/");
		listener.Start();
		Console.WriteLine("Game server stand-in listening on port " + port + ", data in " + _dataFile);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string reply;
			try
			{
				reply = Answer(context.Request);
			}
			catch (Exception e)
			{
				reply = "9\t" + e.Message;
			}
			Console.WriteLine(context.Request.Url.AbsolutePath + " -> " + reply.Split('\t')[0]);
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	/// <summary>The request's data as StringCrypto.EncryptString made it: AES-256 in CBC mode, Base64.</summary>
	static string Decrypt(string cipherText)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), ServerConnectionData.IVBytes));
		}
	}

	static string Answer(HttpListenerRequest request)
	{
		string endpoint = Path.GetFileName(request.Url.AbsolutePath);
		if (endpoint == "Secured_ConfirmOnlineCheckTest.php")
		{
			return "0";
		}
		string form;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			form = reader.ReadToEnd();
		}
		var fields = HttpUtility.ParseQueryString(form);
		string plain = Decrypt(fields["data"]);
		string[] data = plain.Substring(1, plain.Length - 2).Split(new[] { "}{" }, StringSplitOptions.None);
		if (data.Length < 4 || !data.Take(3).SequenceEqual(_sharedSecret) || data[data.Length - 1] != DatabaseVersion)
		{
			return "9\trequest not signed for this server";
		}
		string[] args = data.Skip(3).Take(data.Length - 4).ToArray();
		lock (_db)
		{
			string reply = Handle(endpoint, args, fields["levelname"]);
			File.WriteAllText(_dataFile, JsonSerializer.Serialize(_db));
			return reply;
		}
	}

	static string Handle(string endpoint, string[] args, string levelName)
	{
		switch (endpoint)
		{
			case "Secured_GetRegisteredUser.php":
			{
				User user = _db.Users.FirstOrDefault(u => u.Console == args[0] && u.UniqueId == args[1]);
				if (user == null)
				{
					return "1\tnot registered";
				}
				user.Name = args[2];
				return "0\t" + user.Id + "\t" + string.Join("-", MapIds(m => m.CompletedBy.Contains(user.Id))) + "\t" + string.Join("-", MapIds(m => m.PlayedBy.Contains(user.Id)));
			}
			case "Secured_RegisterUser.php":
				if (_db.Users.Any(u => u.Console == args[0] && u.UniqueId == args[1]))
				{
					return "5\talready registered";
				}
				_db.Users.Add(new User { Id = _db.Users.Count + 1, Console = args[0], UniqueId = args[1], Name = args[2] });
				return "0";
		}
		// Every other request names its user by remote id and unique id: the map list before its own arguments, the rest after them.
		int idAt = endpoint == "Secured_CollectAllOnlineLevels_New_WithPS.php" ? 0 : args.Length - 2;
		User sender = _db.Users.FirstOrDefault(u => u.Id.ToString() == args[idAt] && u.UniqueId == args[idAt + 1]);
		if (sender == null)
		{
			return "2\tunknown user";
		}
		switch (endpoint)
		{
			case "Secured_LevelExistsCheck.php":
				return _db.Maps.Any(m => string.Equals(m.Name, args[0], StringComparison.OrdinalIgnoreCase)) ? "1\tname taken" : "0";
			case "Secured_LevelDataSaver_New.php":
			{
				if (string.IsNullOrEmpty(levelName) || _db.Maps.Any(m => string.Equals(m.Name, levelName, StringComparison.OrdinalIgnoreCase)))
				{
					return "1\tname taken";
				}
				Map map = new Map { Id = _db.Maps.Select(m => m.Id).DefaultIfEmpty(0).Max() + 1, Name = levelName, OwnerId = sender.Id, Data = args[0], CreationTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
				_db.Maps.Add(map);
				return "0\t" + map.Id;
			}
			case "Secured_CollectAllOnlineLevels_New_WithPS.php":
				return CollectLevels(sender, int.Parse(args[3]), args[4], args[5], int.Parse(args[6]), int.Parse(args[7]), int.Parse(args[8]));
			case "Secured_CollectPlayerMaps.php":
				return string.Join("\t", new[] { "0" }.Concat(_db.Maps.Where(m => m.OwnerId == sender.Id)
					.SelectMany(m => new object[] { m.Name, m.Id, sender.Name, m.Likes.Count, m.Dislikes.Count, m.Plays, m.Clears })));
			case "Secured_FindRandomMap.php":
			{
				if (_db.Maps.Count == 0)
				{
					return "3\tno maps";
				}
				Map map = _db.Maps[_random.Next(_db.Maps.Count)];
				return string.Join("\t", "0", map.Data, map.Name, map.Id, Owner(map), map.Likes.Count, map.Dislikes.Count, map.Plays, map.Clears);
			}
		}
		Map target = _db.Maps.FirstOrDefault(m => m.Id.ToString() == args[0]);
		if (target == null)
		{
			return "3\tno such map";
		}
		switch (endpoint)
		{
			case "Secured_VerifyMapSaveCompleted.php":
				return "0";
			case "Secured_LevelDataCollector.php":
				return "0\t" + target.Data;
			case "Secured_RemovePlayerMadeMap.php":
				if (target.OwnerId != sender.Id)
				{
					return "4\tnot the owner";
				}
				_db.Maps.Remove(target);
				return "0";
			case "Secured_ReportMap.php":
				return Record(target.ReportedBy, sender.Id);
			case "Secured_UnableToLoadMap.php":
				target.FailedLoads++;
				return "0";
			case "Secured_AbleToLoadMap.php":
				target.Loads++;
				return "0";
			case "Secured_UpdateLikesForMap.php":
				target.Dislikes.Remove(sender.Id);
				return Record(target.Likes, sender.Id);
			case "Secured_UpdateDislikesForLevel.php":
				target.Likes.Remove(sender.Id);
				return Record(target.Dislikes, sender.Id);
			case "Secured_UpdateAmountOfPlaysForLevel.php":
				target.Plays++;
				Record(target.PlayedBy, sender.Id);
				return "0";
			case "Secured_UpdateAmountOfClearsForLevel.php":
				target.Clears++;
				return "0";
			case "Secured_HasCompletedMap.php":
				return target.CompletedBy.Contains(sender.Id) ? "4\talready completed" : Record(target.CompletedBy, sender.Id);
		}
		return "8\tunknown endpoint";
	}

	static string Record(List<int> userIds, int userId)
	{
		if (!userIds.Contains(userId))
		{
			userIds.Add(userId);
		}
		return "0";
	}

	static IEnumerable<int> MapIds(Func<Map, bool> filter)
	{
		return _db.Maps.Where(filter).Select(m => m.Id);
	}

	static string Owner(Map map)
	{
		return _db.Users.FirstOrDefault(u => u.Id == map.OwnerId)?.Name ?? "";
	}

	/// <summary>A page of maps in the form EditorLevelSelectionUIWindow.GetAllLevels reads: eleven fields a map, then "0" when a next page exists.</summary>
	static string CollectLevels(User user, int mapType, string searchPlayer, string searchMap, int perPage, int page, int sorting)
	{
		IEnumerable<Map> maps = _db.Maps.Where(m =>
			(mapType != 3 || m.PlayedBy.Contains(user.Id)) && (mapType != 4 || !m.PlayedBy.Contains(user.Id)) && (mapType != 5 || m.CompletedBy.Contains(user.Id))
			&& Owner(m).IndexOf(searchPlayer, StringComparison.OrdinalIgnoreCase) >= 0 && m.Name.IndexOf(searchMap, StringComparison.OrdinalIgnoreCase) >= 0);
		switch (sorting)
		{
			case 1: maps = maps.OrderByDescending(m => m.Plays); break;
			case 2: maps = maps.OrderByDescending(m => m.Clears); break;
			case 3: maps = maps.OrderByDescending(m => m.Plays == 0 ? 0 : (float)m.Clears / m.Plays); break;
			case 4: maps = maps.OrderByDescending(m => m.CreationTime).ThenByDescending(m => m.Id); break;
			case 5: maps = maps.OrderBy(m => m.CreationTime).ThenBy(m => m.Id); break;
			default: maps = maps.OrderByDescending(m => m.Likes.Count / Math.Max(1f, m.Likes.Count + m.Dislikes.Count)); break;
		}
		List<Map> all = maps.ToList();
		List<object> reply = new List<object> { "0" };
		foreach (Map m in all.Skip(page * perPage).Take(perPage))
		{
			reply.AddRange(new object[] { m.Name, m.Id, m.OwnerId, Owner(m), m.Likes.Count, m.Dislikes.Count, m.Plays, m.Clears, m.CreationTime,
				m.PlayedBy.Contains(user.Id) ? "0" : "1", m.CompletedBy.Contains(user.Id) ? "0" : "1" });
		}
		reply.Add(all.Count > (page + 1) * perPage ? "0" : "1");
		return string.Join("\t", reply);
	}
}
