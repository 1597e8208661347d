/*
 * Tests the online maps by starting the game against a separate server process from GameServerRun,
 * pointing the game at it through the http_proxy setting, then checking the printed trees and log
 * lines together with the server's JSON data file. Seed and Map build that file from anonymous
 * objects, and every seeded map carries the same saved map text, so the click list
 * FindEveryObjective clears any of them. Trees cuts the output into the pieces printed from one
 * root, and Stored unwraps the Base64 BinaryFormatter files the game writes locally. A test may
 * start the game several times on one GameRun and one server, so what one start stored is seen by
 * the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Online maps against the server stand-in: sign-in, browsing, my maps, downloads.</summary>
public class OnlineTests
{
	// A map the game's own save wrote: the story's Stone Age Valley (four objectives).
	static readonly string MapData = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/SaveLoad/SaveFiles/Story/StoneAgeValley.txt"));

	// The knight inside the castle (the first click opens it), the mammoth, the boulder, and the walking caveman wherever he is on his path.
	static readonly string[] FindEveryObjective = new[] { "mouseclick 0.5 -1", "mouseclick 0.5 -1", "mouseclick -4 2.5", "mouseclick 4 -2" }
		.Concat(new[] { "-5 -1", "-4.5 -1", "-4 -1", "-3.5 -1", "-3 -1", "-2.5 -1", "-2.5 -1.5", "-2.5 -2", "-2.5 -2.5", "-2.5 -3" }.Select(point => "mouseclick " + point))
		.Append("wait 5").ToArray();

	/// <summary>
	/// From the main menu through the Online Maps menu to its Online browser, waiting for the
	/// server's answers.
	/// </summary>
	static readonly string[] OpenOnlineMaps = { "wait 6", "click Continue_Btn", "click OnlineMaps", "wait 5", "click OnlineButton", "wait 5" };

	/// <summary>Server data with two players (Alice 1, Bob 2; the game's player registers as 3) and these maps.</summary>
	static string Seed(params object[] maps)
	{
		// JsonSerializer keeps the anonymous members' names and casing, which become the keys of
		// the server's data file.
		return JsonSerializer.Serialize(new
		{
			Users = new[] { new { Id = 1, Console = "0", UniqueId = "111", Name = "Alice" }, new { Id = 2, Console = "0", UniqueId = "222", Name = "Bob" } },
			Maps = maps
		});
	}

	static object Map(int id, string name, int owner, int likes = 0, int[] playedBy = null)
	{
		// Likes holds the ids counted up from 10, so likes 2 gives [10, 11]; Plays 10 and Clears 4
		// make the 40% clear rate the browser shows, and each later id gets a later CreationTime.
		return new
		{
			Id = id, Name = name, OwnerId = owner, Data = MapData, CreationTime = 1700000000 + id, Plays = 10, Clears = 4,
			Likes = Enumerable.Range(10, likes).ToArray(), Dislikes = new int[0], PlayedBy = playedBy ?? new int[0], CompletedBy = new int[0], ReportedBy = new int[0]
		};
	}

	/// <summary>What each "tree" of this root printed, in order (each piece runs to the next tree of it).</summary>
	static string[] Trees(string output, string root)
	{
		// Splits on each line that is the root alone or the root followed by a colon; Skip(1)
		// drops the text before the first tree, so pieces[0] is the first tree and everything
		// printed after it until the next one.
		return Regex.Split(output, "\n" + root + "(?::.*)?\n").Skip(1).ToArray();
	}

	/// <summary>A map or a list file as the game writes them: Base64 of a BinaryFormatter string holding JSON.</summary>
	static JsonDocument Stored(string text)
	{
		// Base64 text to bytes, bytes to one deserialised string, the string parsed as JSON.
		using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
		{
			return JsonDocument.Parse((string)new BinaryFormatter().Deserialize(stream));
		}
	}

	[Fact]
	public void TheFirstSignInRegistersLaterOnesSignInAndAServerDownGivesTheConnectionError()
	{
		using (GameServerRun server = new GameServerRun())
		using (GameRun game = new GameRun())
		{
			// GameRun passes each setting as an environment variable of every start, so all starts
			// of this test reach this server.
			game.Settings["http_proxy"] = server.Proxy;

			// First start with no user on the server: the game registers its player before it
			// signs in.
			string first = game.Play("wait 6", "click Continue_Btn", "click OnlineMaps", "wait 5", "tree Canvas/SafeArea");

			Assert.Contains("OnlineMenuUIWindow(Clone)", first);
			Assert.Contains("RegisterRemotePlayer", first);
			Assert.True(first.IndexOf("RegisterRemotePlayer") < first.IndexOf("Signed in player"));
			// The server stored the registered player under the name Player.
			Assert.Contains("\"Name\":\"Player\"", server.Data());

			// The second start on the same data folder signs in without registering, and the
			// server still holds one user.
			string second = game.Play("wait 6", "click OnlineMaps", "wait 5", "tree Canvas/SafeArea");

			Assert.Contains("Signed in player", second);
			Assert.DoesNotContain("RegisterRemotePlayer", second);
			Assert.Single(JsonDocument.Parse(server.Data()).RootElement.GetProperty("Users").EnumerateArray());

			// With the server stopped, the game reports Offline and a No connection dialog, yet
			// still opens the online menu.
			server.Stop();
			string down = game.Play("wait 6", "click OnlineMaps", "wait 8", "tree Canvas/SafeArea");

			Assert.Contains("result: Offline", down);
			Assert.Contains("Title: TextMeshProUGUI \"No connection\"", down);
			Assert.Contains("OnlineMenuUIWindow(Clone)", down);
		}
	}

	[Fact]
	public void TheBrowserShowsTwentyMapsAPageAndSearchesAndFiltersOnTheServer()
	{
		// Twenty-one maps: odd ids go to player 2 and even ids to player 1 (i % 2 + 1), map 7 gets
		// two likes and map 4 was played by player 3; Castle Hunt, id 22, also goes to player 2.
		object[] maps = Enumerable.Range(1, 21).Select(i => Map(i, "Map number " + i, i % 2 + 1, i == 7 ? 2 : 0, i == 4 ? new[] { 3 } : null)).ToArray();
		using (GameServerRun server = new GameServerRun(Seed(maps.Append(Map(22, "Castle Hunt", 2)).ToArray())))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;

			// First page, sort option 4, its next page, pick an entry, search by player 2's name,
			// add a map search for castle, press Play, switch the player search to player 1's
			// name, then the played filter.
			string output = game.Play("wait 6", "click Continue_Btn", "click OnlineMaps", "wait 5", "click OnlineButton", "wait 5", "tree Content", "tree NextButton",
				"choose OrderByDropdown 4", "wait 2", "tree Content", "click NextButton", "wait 2", "tree Content", "click ExampleButton(Clone)",
				"type SearchPlayerInput bob", "wait 2", "tree Content",
				"type SearchMapInput castle", "wait 2", "tree Content", "click PlayButton", "wait 2",
				"type SearchPlayerInput alice", "wait 2", "tree Content", "tree NoneWereFoundText",
				"click PlayedLevelsButton", "wait 2", "tree Content");
			string[] pages = Trees(output, "Content");

			Assert.Equal(20, GameRun.Count(pages[0], "NameOfTheMap"));
			// In the first order map 7, the only map with likes, comes first; the page holds
			// twenty of the twenty-two maps.
			Assert.StartsWith("  ExampleButton(Clone): Image, Button\n    NameOfTheMap: TextMeshProUGUI \"Map number 7\"\n    NameOfThePlayer: TextMeshProUGUI \"Bob\"", pages[0]);
			Assert.Contains("ClearPercent: TextMeshProUGUI \"40%\"", pages[0]);
			Assert.Contains("NextButton: Image, Button\n", output);
			// After option 4, Castle Hunt, the map with the latest CreationTime, leads.
			Assert.StartsWith("  ExampleButton(Clone): Image, Button\n    NameOfTheMap: TextMeshProUGUI \"Castle Hunt\"", pages[1]);
			// The next page holds the other two maps, map 2 before map 1.
			Assert.Equal(2, GameRun.Count(pages[2], "NameOfTheMap"));
			Assert.True(pages[2].IndexOf("\"Map number 2\"") < pages[2].IndexOf("\"Map number 1\""));
			// Player 2 owns the eleven odd maps plus Castle Hunt: twelve.
			Assert.Equal(12, GameRun.Count(pages[3], "NameOfThePlayer: TextMeshProUGUI \"Bob\""));
			Assert.Equal(12, GameRun.Count(pages[3], "NameOfTheMap"));
			Assert.Equal(1, GameRun.Count(pages[4], "NameOfTheMap"));
			Assert.Contains("\"Castle Hunt\"", pages[4]);
			// the map picked on the second page (Map number 2) is not picked in a new list, so Play starts nothing
			Assert.DoesNotContain("Loading Castle Hunt", output);
			// Castle Hunt belongs to player 2, so the castle search under player 1 finds nothing.
			Assert.Equal(0, GameRun.Count(pages[5], "NameOfTheMap"));
			Assert.Contains("NoneWereFoundText: TextMeshProUGUI \"No maps were found.\"", output);
			// Only map 4 lists player 3 in PlayedBy, and it shows as played.
			Assert.Equal(1, GameRun.Count(pages[6], "NameOfTheMap"));
			Assert.Contains("\"Map number 4\"", pages[6]);
			Assert.Contains("Played: TextMeshProUGUI \"Played\"", pages[6]);
		}
	}

	[Fact]
	public void MyMapsShowsThePlayersMapsAndDeletesOneAfterAsking()
	{
		// Two maps belong to player 3, the game's own player, and one to player 1; Stone Circle
		// has two likes.
		using (GameServerRun server = new GameServerRun(Seed(Map(1, "Stone Circle", 3, 2), Map(2, "Old Harbour", 3), Map(3, "Castle Hunt", 1))))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;

			// Opens the first map's info and closes it, answers the first delete No and the second
			// Yes.
			string output = game.Play("wait 6", "click Continue_Btn", "click OnlineMaps", "wait 5", "click MyMapsButton", "wait 5", "tree Content",
				"click MapInfoButton", "wait 1", "tree MyMapsInformationUIWindow(Clone)", "click Close_Btn",
				"click DeleteButton", "wait 1", "tree ConfirmationWindow(Clone)", "click No_Btn", "wait 1", "tree Content",
				"click DeleteButton", "wait 1", "click Yes_Btn", "wait 5", "tree Content");
			string[] lists = Trees(output, "Content");

			Assert.Equal(2, GameRun.Count(lists[0], "NameOfTheMap"));
			// Only the player's two maps are listed, Stone Circle first.
			Assert.True(lists[0].IndexOf("Stone Circle") < lists[0].IndexOf("Old Harbour"));
			Assert.DoesNotContain("Castle Hunt", lists[0]);
			Assert.Contains("LevelName: TextMeshProUGUI \"Stone Circle\"\n  LikeLabel: TextMeshProUGUI \"Likes\", Localize\n  LikeText: TextMeshProUGUI \"2\"", output);
			Assert.Contains("PlayedText: TextMeshProUGUI \"10\"", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Remove this map from the online maps?\"", output);
			// After No both maps are still listed; after Yes only Old Harbour stays, and the
			// server no longer holds Stone Circle.
			Assert.Equal(2, GameRun.Count(lists[1], "NameOfTheMap"));
			Assert.Equal(1, GameRun.Count(lists[2], "NameOfTheMap"));
			Assert.Contains("Old Harbour", lists[2]);
			Assert.DoesNotContain("Stone Circle", server.Data());
		}
	}

	[Fact]
	public void DownloadedMapsAreKeptAndListedWhenTheServerIsDown()
	{
		// Stone Circle belongs to player 1 and has one like; Old Harbour belongs to player 2.
		using (GameServerRun server = new GameServerRun(Seed(Map(1, "Stone Circle", 1, 1), Map(2, "Old Harbour", 2))))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;
			// A download is stored under the map's name and its id.
			string downloaded = game.DataFile("LocalFiles/DownloadedMaps/Stone Circle_1.hidden");

			// The download button is clicked three times and the favourite button three times; the
			// odd count leaves the map favourited and downloaded.
			string online = game.Play("wait 6", "click Continue_Btn", "click OnlineMaps", "wait 5", "click OnlineButton", "wait 5",
				"click DownloadMapButton", "wait 4", "click DownloadMapButton", "tree ExampleButton(Clone)/DownloadMapButton", "tree FavoriteMapsButton",
				"click FavoriteMapButton", "click FavoriteMapButton", "click FavoriteMapButton", "click DownloadMapButton", "wait 4", "tree ExampleButton(Clone)/DownloadMapButton");

			// After the second download click the tree shows no Remove icon; after the third it
			// does.
			Assert.Contains("DownloadMapButton: Image, Button\n  Download: Image\n  FillAmount: Image\nFavoriteMapsButton", online);
			Assert.Contains("DownloadMapButton: Image, Button\n  Download: Image\n  FillAmount: Image\n  Remove: Image", online);
			// The downloaded file holds the server's map text unchanged.
			Assert.Equal(MapData, File.ReadAllText(downloaded));
			// The favourites file lists Stone Circle alone.
			Assert.Equal(new[] { "Stone Circle" }, Stored(File.ReadAllText(game.DataFile("SaveFiles/OnlineMapInfo/FavoriteMaps.hidden"))).RootElement.GetProperty("MapList").EnumerateArray().Select(map => map.GetProperty("LevelName").GetString()));
			Assert.True(File.Exists(game.DataFile("LocalFiles/OnlineMapInfo/DownloadedMapInfo.hidden")));

			server.Stop();
			// With the server stopped the No connection dialog is closed with OK and the browser
			// lists only what was downloaded.
			string offline = game.Play(new[] { "wait 6", "click OnlineMaps", "wait 8", "click OK_Btn", "click OnlineButton", "wait 8", "tree Content", "tree AllMapsButton",
				"click ExampleButton(Clone)", "click PlayButton", "wait 10", "tree MapNameText" }.Concat(FindEveryObjective).Append("tree ConfirmationWindow(Clone)").ToArray());
			string list = Trees(offline, "Content")[0];

			Assert.Equal(1, GameRun.Count(list, "NameOfTheMap"));
			Assert.Contains("\"Stone Circle\"", list);
			// The all-maps filter cannot be used while offline.
			Assert.Contains("AllMapsButton: Image, Button (not interactable)", offline);
			Assert.Contains("MapNameText: TextMeshProUGUI \"Stone Circle\"", offline);
			// All four objectives are found in the downloaded map as in any copy of Stone Age
			// Valley.
			Assert.Equal(4, GameRun.Count(offline, "OnObjectiveCompletedEvent"));
			// Clearing it offline ends in a dialog that refuses the vote.
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"You cannot vote while offline.\"", offline);
		}
	}

	[Fact]
	public void PlayingAMapCountsThePlayAndClearingItOpensTheVoteWhichTheServerCounts()
	{
		using (GameServerRun server = new GameServerRun(Seed(Map(1, "Stone Circle", 1))))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;

			// The entry is clicked twice and the map then starts, as its name in MapNameText
			// shows; after the objectives the vote window opens and Like is pressed.
			string output = game.Play(OpenOnlineMaps.Concat(new[] { "click ExampleButton(Clone)", "click ExampleButton(Clone)", "wait 14", "tree MapNameText" })
				.Concat(FindEveryObjective).Concat(new[] { "tree VotingWindow(Clone)", "click LikeButton", "wait 14", "tree Content" }).ToArray());
			JsonElement map = JsonDocument.Parse(server.Data()).RootElement.GetProperty("Maps")[0];

			Assert.Contains("MapNameText: TextMeshProUGUI \"Stone Circle\"", output);
			Assert.Equal(4, GameRun.Count(output, "OnObjectiveCompletedEvent"));
			Assert.Contains("Steam: achievement unlocked CompleteAnOnlineMap", output);
			Assert.Contains("VotingWindow(Clone): VotingUIWindow\n  Title: TextMeshProUGUI \"Map cleared!\"", output);
			Assert.Contains("Cleared: TextMeshProUGUI \"Cleared\"", Trees(output, "Content")[0]);
			Assert.Contains("Played: TextMeshProUGUI \"Played\"", Trees(output, "Content")[0]);
			// The play and the clear raise Plays from 10 to 11 and Clears from 4 to 5, Loads reads
			// 1, and player 3 is the one like, player and clearer, with no dislikes.
			Assert.Equal("11 5 1 1 [3] [3] [3] []", string.Join(" ", map.GetProperty("Plays").GetInt32(), map.GetProperty("Clears").GetInt32(), map.GetProperty("Loads").GetInt32(),
				map.GetProperty("Likes").GetArrayLength(), map.GetProperty("Likes"), map.GetProperty("PlayedBy"), map.GetProperty("CompletedBy"), map.GetProperty("Dislikes")));
		}
	}

	[Fact]
	public void ThePauseMenuOfAnOnlineMapGoesBackToTheOnlineMapsAndReportsTheMap()
	{
		using (GameServerRun server = new GameServerRun(Seed(Map(1, "Stone Circle", 1))))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;

			// A random map is started and left through the pause menu's online maps; a chosen map
			// is played, reported and confirmed, then the next Yes leads to the main menu.
			string output = game.Play(OpenOnlineMaps.Concat(new[] { "click StartRandomLevel", "wait 14", "click MenuButton", "wait 1", "tree IngamePauseUIWindow(Clone)",
				"click OnlineMap", "wait 14", "tree Content", "click ExampleButton(Clone)", "click PlayButton", "wait 14",
				"click MenuButton", "wait 1", "click ReportMapButton", "wait 1", "tree ConfirmationWindow(Clone)", "click Yes_Btn", "wait 4", "click Yes_Btn", "wait 5",
				"tree Canvas/SafeArea" }).ToArray());

			Assert.Contains("OnlineMap: Button, ButtonHighlight\n      Text: TextMeshProUGUI \"Online maps\"", output);
			Assert.Contains("ReportMapButton: Button, ButtonHighlight", output);
			// The online map's pause menu has no ChooseMap entry.
			Assert.DoesNotContain("ChooseMap", output);
			Assert.Contains("NameOfTheMap: TextMeshProUGUI \"Stone Circle\"", Trees(output, "Content")[0]);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Report this map as inappropriate?\"", output);
			Assert.Contains("MainMenuWindow(Clone)", output);
			Assert.Contains("\"ReportedBy\":[3]", server.Data());
			// The random start and the later play each raised Plays: 10 + 2 = 12.
			Assert.Contains("\"Plays\":12", server.Data());
		}
	}

	[Fact]
	public void ASavedMapIsPlayedThroughThenPublishedOnceUnderAnAllowedFreeName()
	{
		// The seeded Castle Hunt makes that name taken.
		using (GameServerRun server = new GameServerRun(Seed(Map(1, "Castle Hunt", 1))))
		using (GameRun game = new GameRun())
		{
			game.Settings["http_proxy"] = server.Proxy;
			// Five objectives: the boulder, the caveman and the mammoth of the Stone Age, Egypt's pharaoh and pyramid.
			string[] objectives = { "Boulder -4 0", "Characters/CategoryButton", "Caveman -2 -2.5", "Mammoth 0 2.5", "Egypt", "Pharaoh 2 0", "Structures/CategoryButton", "Pyramid 5 2" };
			// An entry with a space is an item and a point: "Boulder -4 0" gives click Boulder,
			// mouseclick -4 0, IsObjectiveButton and No to the hint question; an entry without a
			// space is only clicked, as a category or the Egypt period.
			string[] build = objectives.SelectMany(item => item.Contains(' ')
				? new[] { "click " + item.Split(' ')[0], "mouseclick " + item.Substring(item.IndexOf(' ') + 1), "click IsObjectiveButton", "click 2Buttons/No_Btn" }
				: new[] { "click " + item }).ToArray();
			// Names are tried in this order: the first two are refused as not allowed, Castle Hunt
			// as taken, and Five finds is accepted.
			string[] names = { "Map", "bastard map", "Castle Hunt", "Five finds" };

			// The first publish attempt asks to find all objectives first; the five points are
			// clicked to clear the map, the remote save window then opens, each name is tried, and
			// Publish is pressed once more at the end.
			string output = game.Play(new[] { "wait 6", "click Continue_Btn", "click EditorButton", "wait 1", "click NewGameButton", "wait 3", "click BackButton" }.Concat(build)
				.Concat(new[] { "press Deselect", "click SaveLoadButton", "click SaveButton", "type SaveFileNameInput Five finds", "click SaveUIWindow(Clone)/SaveButton", "wait 1",
					"click SaveLoadButton", "click PublishButton", "wait 1", "click Yes_Btn", "wait 12", "tree ConfirmationText", "click OK_Btn" })
				.Concat(new[] { "-4 0", "-2 -2.5", "0 2.5", "2 0", "5 2" }.Select(point => "mouseclick " + point))
				.Concat(new[] { "wait 3", "tree RemoteSaveUIWindow(Clone)" })
				.Concat(names.SelectMany(name => new[] { "type RemoteSaveMapName " + name, "click RemoteSaveButton", "wait 10", "tree ConfirmationText", "click OK_Btn" }))
				.Concat(new[] { "wait 2", "click SaveLoadButton", "click PublishButton", "wait 1", "tree ConfirmationText" }).ToArray());
			string[] dialogs = output.Split('\n').Where(line => line.StartsWith("ConfirmationText: ")).ToArray();
			JsonElement published = JsonDocument.Parse(server.Data()).RootElement.GetProperty("Maps")[1];
			string saved = File.ReadAllText(game.DataFile("SaveFiles/Maps/Five finds.hidden"));

			// The dialogs in order, down to the last Publish being refused because the map is
			// already published.
			Assert.Equal(new[] { "Find all objectives of your map before publishing it.", "This name is not allowed.", "This name is not allowed.", "This name is already taken.",
				"Your map has been published.", "This map has been published already." }, dialogs.Select(line => line.Split('"')[1]));
			Assert.Equal(5, GameRun.Count(output, "OnObjectiveCompletedEvent"));
			Assert.Contains("RemoteSaveMapName: Image, InputField \"Five finds\"", output);
			// The published map follows the one seeded map and belongs to player 3.
			Assert.Equal("Five finds 3", published.GetProperty("Name").GetString() + " " + published.GetProperty("OwnerId").GetInt32());
			// The server holds exactly the text of the local save, and that save is marked as
			// uploaded.
			Assert.Equal(saved, published.GetProperty("Data").GetString());
			JsonElement map = Stored(saved).RootElement;
			Assert.True(map.GetProperty("HasBeenUploadedToServer").GetBoolean());
			// Five saved objects have IsObjective set in their first ObjectData entry, one for
			// each objective placed.
			Assert.Equal(5, map.GetProperty("ObjectsSavingList").EnumerateArray().Count(o => o.GetProperty("ObjectData")[0].GetProperty("IsObjective").GetBoolean()));
		}
	}
}
