/*
 * Plays the story's first map and checks how finds are counted and kept. The progress of each map
 * is a BinaryFormatter list of found objective names in SaveFiles/Progress. Tests read that list
 * after play, or write it before start to set up a state. The story screens are then checked for
 * the finished dialog, the next level unlock, and resetting or clearing progress.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class StoryPlayTests
{
	// From the main menu to the base story's first map (Stone Age Valley) in play mode.
	static readonly string[] OpenFirstMap = { "wait 6", "click Continue_Btn", "click StartGameButton", "wait 1", "click StoryButton", "wait 1", "click PlayButton", "wait 3" };

	/// <summary>
	/// This path reaches the thumbnails in the objective bar; a number appended picks one
	/// objective's thumbnail.
	/// </summary>
	const string Thumbnails = "ObjectiveUI(Clone)/ScaleUIObject/BottomBar/Scroll View/Viewport/Content/";

	/// <summary>
	/// This is the list of names of the map's objectives found so far, read from its progress file.
	/// </summary>
	static List<string> Progress(GameRun game, string map)
	{
		using (FileStream stream = File.OpenRead(game.DataFile("SaveFiles/Progress/" + map + ".dat")))
		{
			return (List<string>)new BinaryFormatter().Deserialize(stream);
		}
	}

	/// <summary>
	/// The folder is created first because File.Create fails when it is missing in a fresh run.
	/// </summary>
	static void WriteProgress(GameRun game, string map, params string[] found)
	{
		Directory.CreateDirectory(game.DataFile("SaveFiles/Progress"));
		using (FileStream stream = File.Create(game.DataFile("SaveFiles/Progress/" + map + ".dat")))
		{
			new BinaryFormatter().Serialize(stream, found.ToList());
		}
	}

	[Fact]
	public void FindingEveryObjectiveOfAMapShowsTheFinishedDialogAndKeepsTheProgress()
	{
		using (GameRun game = new GameRun())
		{
			// Clicking thumbnail 1 shows its hint. The first click at 0.5,-1 reveals the inside
			// sprite of object 0, and the next four clicks are expected to find the map's four
			// objectives.
			string play = game.Play(OpenFirstMap.Concat(new[]
			{
				"tree Canvas/SafeArea",
				"click " + Thumbnails + "1", "tree ObjectiveTooltip",
				"mouseclick 8 -4",
				"mouseclick 0.5 -1", "tree 0",
				"mouseclick 0.5 -1", "mouseclick -4 2.5", "mouseclick -3.5 -1", "mouseclick 4 -2",
				"wait 2", "tree Canvas/SafeArea"
			}).ToArray());

			Assert.Contains("MapNameText: TextMeshProUGUI \"Stone Age Valley\"", play);
			Assert.Contains("ObjectiveTooltipText: TextMeshProUGUI \"A knight keeps watch inside the castle.\"", play);
			Assert.Contains("  Inside: SpriteRenderer", play);
			// Each found objective raises the event once, so four finds give a count of 4.
			Assert.Equal(4, GameRun.Count(play, "OnObjectiveCompletedEvent"));
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"You found all objectives!\"", play);
			Assert.Contains("Text: TextMeshProUGUI \"Stay\"", play);
			Assert.Contains("Text: TextMeshProUGUI \"Next level\"", play);
			Assert.Contains("Text: TextMeshProUGUI \"Main menu\"", play);
			// The order in the file is not checked, so the names are sorted before comparing.
			Assert.Equal(new[] { "1", "2", "3", "4" }, Progress(game, "StoneAgeValley").OrderBy(name => name));

			// On the second start no Continue_Btn click is needed, since the privacy window shows
			// only on the first start. Thumbnail 4 then shows the star mark and the found marker
			// kept from the first play.
			string again = game.Play("wait 6", "click StartGameButton", "wait 1", "click StoryButton", "wait 1", "tree Canvas/FullScreen",
				"click PlayButton", "wait 3", "click " + Thumbnails + "4", "tree Canvas/Dynamic");

			Assert.Contains("Mark_Star: Image", again);
			Assert.Contains("MapName: TextMeshProUGUI \"Castle Courtyard\"", again);
			Assert.Contains("UI_Found(Clone): Image, PlaceUIItemAtObjectLocation, AudioSource", again);
		}
	}

	[Fact]
	public void NextLevelOpensOnceTheStoryHasEnoughFinds()
	{
		using (GameRun game = new GameRun())
		{
			// Two clicks at -4,2.5 and one at 4,-2 leave the lock at 2/3, so the repeated click
			// counts once. The click at -3.5,-1 makes 3/3, and Next level then asks and loads
			// Castle Courtyard.
			string output = game.Play(OpenFirstMap.Concat(new[]
			{
				"mouseclick -4 2.5", "mouseclick -4 2.5", "mouseclick 4 -2",
				"tree NextLevelButton", "click NextLevelButton", "tree Canvas/SafeArea",
				"mouseclick -3.5 -1", "wait 3", "tree NextLevelButton",
				"click NextLevelButton", "tree Canvas/SafeArea", "click Yes_Btn", "wait 3", "tree Canvas/SafeArea"
			}).ToArray());

			Assert.Contains("NextLevelButton: Image, Button (not interactable), ButtonHighlight", output);
			Assert.Contains("LockInfo: TextMeshProUGUI \"2/3\"", output);
			Assert.Contains("NextLevelButton: Image, Button, ButtonHighlight", output);
			// The first click on NextLevelButton, while it was not interactable, opened no dialog,
			// so the question appears only once.
			Assert.Equal(1, GameRun.Count(output, "ConfirmationText: TextMeshProUGUI \"Continue to the next level?\""));
			// The question comes only after the lock shows 3/3.
			Assert.True(output.IndexOf("Continue to the next level?") > output.IndexOf("\"3/3\""));
			Assert.Contains("MapNameText: TextMeshProUGUI \"Castle Courtyard\"", output);
			// Three distinct finds are kept, the duplicate click adding none.
			Assert.Equal(3, Progress(game, "StoneAgeValley").Count);
		}
	}

	[Fact]
	public void ResetMapAndClearProgressAskFirstAndDeleteTheProgressFiles()
	{
		using (GameRun game = new GameRun())
		{
			// The progress files are written before the game starts, so the story screen opens
			// with finds on both maps.
			WriteProgress(game, "StoneAgeValley", "1", "2", "3");
			WriteProgress(game, "CastleCourtyard", "3");

			string output = game.Play("wait 6", "click Continue_Btn", "click StartGameButton", "wait 1", "click StoryButton", "wait 1",
				"click ResetMapButton", "tree Canvas/SafeArea", "click No_Btn",
				"click ResetMapButton", "click Yes_Btn", "wait 0.5", "tree Canvas/FullScreen", "click ResetMapButton", "tree Canvas/SafeArea",
				"click ClearProgressButton", "tree Canvas/SafeArea", "click Yes_Btn", "wait 0.5", "tree Canvas/FullScreen");

			// Reset is clicked three times, but only the first tree shows its question; the tree
			// after the third click has none.
			Assert.Equal(1, GameRun.Count(output, "ConfirmationText: TextMeshProUGUI \"Clear your progress on this map?\""));
			Assert.Equal(2, GameRun.Count(output, "Attempting to clear progress for StoneAgeValley"));
			// After the reset, map 2 is locked again and cannot be clicked.
			Assert.Matches("Map2: Image, Button \\(not interactable\\), MapInfoCollection, ButtonClickOnHover\\s+Diorama\\s+Picture: Image\\s+Lock: Image\\s+Number: TextMeshProUGUI \"2\"", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Clear all your progress?\"", output);
			Assert.Contains("Number: TextMeshProUGUI \"3\"", output);
			// the map selection opened again points at its selected map
			Assert.Contains("\n    Pointy: Image\n", output.Substring(output.LastIndexOf("FullScreen\n")));
			Assert.False(File.Exists(game.DataFile("SaveFiles/Progress/StoneAgeValley.dat")));
			// Clearing all progress deletes the progress file of every map, not only the selected
			// one.
			Assert.False(File.Exists(game.DataFile("SaveFiles/Progress/CastleCourtyard.dat")));
		}
	}
}
