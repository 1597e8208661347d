/*
 * Plays the level editor end to end through save files. Maps are built with commands, saved under
 * a name, and read back from disk with the game's own reader. They are then loaded again in the
 * editor or played. A stray file in the maps folder must fail with the loading error, the save
 * window must refuse names, and playing an unsaved map must ask for a save.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The editor's maps: the save and load windows, the name rules, play-testing a map and going back to edit it.
public class SaveLoadTests
{
	/// <summary>
	/// Every test here starts from an empty new map in the builder, with the given commands
	/// appended.
	/// </summary>
	static string[] Commands(params string[] commands)
	{
		return LevelEditorTests.NewMap.Concat(commands).ToArray();
	}

	/// <summary>
	/// Opens the save window, types the name and presses its own SaveButton; the path is needed
	/// because another SaveButton is on screen.
	/// </summary>
	static string[] SaveAs(string name)
	{
		return new[] { "click SaveLoadButton", "click SaveButton", "type SaveFileNameInput " + name, "click SaveUIWindow(Clone)/SaveButton", "wait 1" };
	}

	/// <summary>The map file read back with the game's own reader: the SaveInfo JSON.</summary>
	static string ReadMap(string file)
	{
		// The reader is private and static, so it is found by reflection; if it is renamed
		// GetMethod returns null and Invoke throws.
		MethodInfo reader = typeof(LevelEditorSaveLoad).GetMethod("ReadSerializedString", BindingFlags.NonPublic | BindingFlags.Static);
		// The map file on disk is Base64 text, so it is decoded to bytes before the reader gets it
		// as a stream.
		using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(File.ReadAllText(file))))
		{
			return (string)reader.Invoke(null, new object[] { stream });
		}
	}

	[Fact]
	public void ASavedMapLoadsBackWithItsObjectivesHintsPathsAndColour()
	{
		using (GameRun game = new GameRun())
		{
			// The boulder at -3,0 is made an objective with the hint "A round rock", flipped and
			// put on another ground. The caveman at 3,0 is dragged so it gets a path to 5,-2, and
			// colour 5 is picked before saving.
			game.Play(Commands(new[]
			{
				"click Boulder", "mouseclick -3 0", "click IsObjectiveButton", "click 2Buttons/Yes_Btn", "wait 1", "type InputField A round rock", "click OK_Btn",
				"click FlipButton", "click CycleTroughGroundsButton",
				"click Characters/CategoryButton", "click Caveman", "mouseclick 3 0", "press Deselect", "mouseclick 3 0.5",
				"mouse 3 -0.1", "hold ClickAndDrag", "mouse 5 -2", "release ClickAndDrag", "mouse 0 4", "press Deselect",
				"click ColorSelectionButton", "click Color5/FillColor", "wait 1"
			}.Concat(SaveAs("Round trip map")).ToArray()));

			string map = ReadMap(game.DataFile("SaveFiles/Maps/Round trip map.hidden"));
			Assert.Contains("\"LevelName\":\"Round trip map\"", map);
			// The boulder is the map's object named "0", stored with its objective flag and hint.
			Assert.Contains("\"ObjectId\":103,\"ObjectData\":[{\"ObjectName\":\"0\",\"IsObjective\":true,\"TooltipInfo\":\"A round rock\"", map);
			// The flip is stored as a negative scale and the ground change as depth layer 1, both
			// in the same object entry.
			Assert.Matches("\"Scale\":-1\\.0,[^}]*\"DepthLayer\":1,", map);
			// The drag gives two waypoints: the caveman's start at 3,0 and the release point 5,-2.
			Assert.Contains("\"MovingLocations\":[{\"x\":3.0,\"y\":0.0},{\"x\":5.0,\"y\":-2.0}]", map);
			Assert.Contains("\"TimePeriodColor\":5", map);

			// The second Play restarts the game, loads the saved map in the editor and reads back
			// its name, colour, objective list, the boulder's hint and the caveman's waypoints.
			string output = game.Play("wait 6", "click EditorButton", "wait 1", "click LoadButton", "tree LoadScrollView",
				"click Example(Clone)", "click LoadUIWindow(Clone)/LoadButton", "wait 3",
				"tree MapNameDisplay(Clone)", "tree ColorObject", "click HideObjectives", "tree ObjectiveDisplayUI",
				"mouseclick -3 0", "click AddToolTipButton", "tree InputWindow(Clone)/InputField", "click OK_Btn",
				"press Deselect", "mouseclick 3 0.5", "tree");

			Assert.Contains("Text: Text \"Round trip map\"", output);
			Assert.Contains("MapNameText: TextMeshProUGUI \"Round trip map\"", output);
			// The colour panel should show Color5 as its only child, the colour picked before
			// saving.
			Assert.Contains("ColorObject\n  Color5\n", output);
			// The objective list should hold exactly one objective button, the boulder's.
			Assert.Single(Regex.Matches(Assert.Single(LevelEditorTests.Trees(output, "ObjectiveDisplayUI")), "ObjectiveButtonExample\\(Clone\\)"));
			// The two clicks hit the boulder, named "0", and the caveman, named "1", so both were
			// loaded at their saved places.
			Assert.Equal(new[] { "0", "1" }, LevelEditorTests.Hits(output));
			Assert.Contains("Image, InputField \"A round rock\"", output);
			Assert.Contains("Waypoint_0: SpriteRenderer, CircleCollider2D, DragableWaypoint\nWaypoint_1: SpriteRenderer, CircleCollider2D, DragableWaypoint\n", output);
		}
		// a stray file in the maps folder is listed; loading it, or playing it, goes back to the main menu with the error
		using (GameRun game = new GameRun())
		{
			// The maps folder may not exist yet in a fresh run, so it is created before the stray
			// file is written.
			Directory.CreateDirectory(game.DataFile("SaveFiles/Maps"));
			File.WriteAllText(game.DataFile("SaveFiles/Maps/Old map.bak"), "notes");
			string output = game.Play("wait 6", "click Continue_Btn",
				"click EditorButton", "wait 1", "click LoadButton", "click Example(Clone)", "click LoadUIWindow(Clone)/LoadButton", "wait 3", "tree SafeArea", "click OK_Btn",
				"click EditorButton", "wait 1", "click LoadButton", "click Example(Clone)", "click LoadUIWindow(Clone)/PlayButton", "wait 3", "tree SafeArea");

			// The output is cut at each line that starts a SafeArea tree, and the text before the
			// first one is dropped, leaving one screen per tree command.
			string[] screens = Regex.Split(output, "^SafeArea\n", RegexOptions.Multiline).Skip(1).ToArray();
			// Both Load and Play of the stray file end on the main menu with the same error title.
			Assert.Equal(2, screens.Length);
			Assert.All(screens, screen => Assert.Contains("MainMenuWindow(Clone)", screen));
			Assert.All(screens, screen => Assert.Contains("Title: TextMeshProUGUI \"Loading failed\"", screen));
		}
	}

	[Fact]
	public void TheSaveWindowRefusesEachBadNameAndAsksBeforeOverwriting()
	{
		using (GameRun game = new GameRun())
		{
			// Each name is typed, saved and answered with OK, and its error is read from
			// ConfirmationText. For example, the empty name reports no selection and "My AutoSave
			// map" the autosave rule. The 26-character last name and the rest report the name as
			// not allowed.
			string[] tries = { "", "Map", " Leading space", "bastard map", "My AutoSave map", "Map_1!", "A name of twenty six chars" };
			string output = game.Play(Commands(new[] { "click SaveLoadButton", "click SaveButton" })
				.Concat(tries.SelectMany(name => new[] { "type SaveFileNameInput " + name, "click SaveUIWindow(Clone)/SaveButton", "tree ConfirmationText", "click OK_Btn" }))
				.Concat(new[] { "type SaveFileNameInput Good map", "click SaveUIWindow(Clone)/SaveButton", "wait 1", "tree MapNameText" })
				.Concat(new[] { "click SaveLoadButton", "click SaveButton", "tree SaveScrollView", "click Example(Clone)", "click SaveUIWindow(Clone)/SaveButton", "tree TitleImage" })
				.ToArray());

			// Only the error text inside the quotes is kept, in the order the trees were printed,
			// so it lines up with the tries.
			string[] errors = Regex.Matches(output, "^ConfirmationText: TextMeshProUGUI \"(.*)\"", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
			string invalid = "This name is not allowed.";
			Assert.Equal(new[] { "No file is selected.", invalid, invalid, invalid, "The autosave file cannot be overwritten.", invalid, invalid }, errors);
			Assert.Contains("MapNameText: TextMeshProUGUI \"Good map\"", output);
			// Only the good name wrote a file, and it carries the .hidden extension.
			Assert.Equal(new[] { "Good map.hidden" }, Directory.GetFiles(game.DataFile("SaveFiles/Maps")).Select(Path.GetFileName));
			// the list shows the plain name, and picking it asks before overwriting
			Assert.Contains("Text: Text \"Good map\"", output);
			// The last commands pick the existing save and press Save, which only asks about
			// overwriting; it is not confirmed.
			Assert.Contains("Title: TextMeshProUGUI \"Overwrite save\"", output);
		}
	}

	[Fact]
	public void AnUnsavedMapIsSavedFirstThenPlayedAndEditAgainResetsIt()
	{
		using (GameRun game = new GameRun())
		{
			// Pressing Play on the unsaved map first asks for a save, then opens the save window.
			// After saving, the map plays: the boulder objective is clicked, the finished dialog
			// is answered Yes, and the builder is inspected again.
			string output = game.Play(Commands(new[]
			{
				"click Boulder", "mouseclick -3 0", "click IsObjectiveButton", "click 2Buttons/No_Btn",
				"click Characters/CategoryButton", "click Caveman", "mouseclick 3 0", "press Deselect", "mouseclick 3 0.5",
				"mouse 3 -0.1", "hold ClickAndDrag", "mouse 6 -2", "release ClickAndDrag", "mouse 0 4", "press Deselect",
				"click PlayButton", "tree ConfirmationText", "click OK_Btn", "tree SaveUIWindow(Clone)/Title",
				"type SaveFileNameInput Play test map", "click SaveUIWindow(Clone)/SaveButton", "wait 1",
				"click PlayButton", "wait 3", "tree EditButton", "tree ObjectiveUI(Clone)/ScaleUIObject",
				"wait 6", "mouseclick -3 0", "wait 2", "tree SafeArea/ConfirmationWindow(Clone)", "click 2Buttons/Yes_Btn", "wait 2",
				"tree SafeArea", "tree", "mouseclick 3 0.5"
			}));

			// The save request comes before the save window whose title is checked next.
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Save the map before playing it.\"", output);
			Assert.Contains("Title: TextMeshProUGUI \"Save map\"", output);
			Assert.Contains("EditButton: Image, Button, ButtonHighlight\n  Text: TextMeshProUGUI \"Edit\"", output);
			// The play-mode objective bar lists the boulder, named "0", as its one button.
			Assert.Contains(" 0: Image, Button, ObjectiveButtonInteractions", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"You found everything!\"", output);
			Assert.Contains("Text: TextMeshProUGUI \"Stay\"", output);
			// back in the builder: the boulder whole again, the caveman back where it was placed
			string edit = output.Substring(output.LastIndexOf("SafeArea\n"));
			Assert.Contains("LevelBuilderUI(Clone): LevelBuilderUIWindow", edit);
			// The boulder clicked during play shows its Whole sprite again, so damage from play is
			// not kept in the builder.
			Assert.Contains("0: UniqueIdentificationComponent, SelectedObject, ClickAndDrag, InteractableDestructible\n  Whole: SpriteRenderer\n", edit);
			// The last click at 3,0.5 hits the caveman, named "1", which moved along its path
			// during play but was put back at its placed spot.
			Assert.Equal("1", LevelEditorTests.Hits(edit).Last());
		}
	}
}
