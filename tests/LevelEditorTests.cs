using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The level editor, from the main menu's Editor button: placing and undo, objectives, walking paths.
public class LevelEditorTests
{
	/// <summary>From the main menu to a new map in the builder, the tutorial closed.</summary>
	internal static readonly string[] NewMap = { "wait 6", "click Continue_Btn", "click EditorButton", "wait 1", "click NewGameButton", "wait 3", "click BackButton" };

	/// <summary>What each click in the field hit, in order: the name of the object it selected, or "ground".</summary>
	internal static string[] Hits(string output)
	{
		// Group 1 only matches on a selection line, so a ground hit yields "ground".
		return Regex.Matches(output, @"^(?:Found (\S+) as most important selection|The click hit the ground)", RegexOptions.Multiline)
			.Select(m => m.Groups[1].Success ? m.Groups[1].Value : "ground").ToArray();
	}

	/// <summary>Each tree printed from the object with this name: its line and the lines below it.</summary>
	internal static string[] Trees(string output, string name)
	{
		// A tree is the name at a line start, optionally followed by ":…", plus every following
		// line that begins with a space. It ends at the first unindented line.
		return Regex.Matches(output, "^" + Regex.Escape(name) + "(?::.*)?\n(?: .*\n)*", RegexOptions.Multiline).Select(m => m.Value).ToArray();
	}

	[Fact]
	public void APlacedObjectIsMovedDeletedAndUndoAndRedoFollow()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Play(NewMap.Concat(new[]
			{
				"click Boulder", "mouseclick 2 1",
				"mouse 2 1", "hold ClickAndDrag", "mouse 3 2", "mouse 4 2", "release ClickAndDrag", "press Deselect",
				"mouseclick 2 1", "mouseclick 4 2",
				"press Delete", "mouseclick 4 2",
				"click UndoButton", "mouseclick 4 2",
				"click RedoButton", "mouseclick 4 2",
				"click UndoButton", "click UndoButton", "press Deselect", "mouseclick 2 1", "tree"
			}).ToArray());

			// The second click on the already selected object is ignored, not treated as a new
			// selection.
			Assert.Contains("First click on current selected object, ignoring selected", output);
			// moved (the drag picks it up), gone from where it was, deleted, back by undo, gone again by redo, back to its first place
			Assert.Equal(new[] { "1", "ground", "1", "ground", "1", "ground", "1" }, Hits(output));
			Assert.Contains("\n1: UniqueIdentificationComponent, SelectedObject, ClickAndDrag, InteractableDestructible", output);
		}
	}

	[Fact]
	public void ScaleButtonsResizeTheSelection()
	{
		using (GameRun game = new GameRun())
		{
			// the boulder reaches 0.8 to each side; a click reaches 0.12 further
			string output = game.Play(NewMap.Concat(new[]
			{
				"click Boulder", "mouseclick 0 0", "mouseclick 0.95 0",
				"mouseclick 0 0", "click ScaleUpButton", "press Deselect", "mouseclick 0.95 0",
				"click ScaleDownButton", "click ScaleDownButton", "press Deselect", "mouseclick 0.85 0"
			}).ToArray());

			// 0.95 lies beyond 0.8 + 0.12 = 0.92, so it misses, then hits after scaling up. 0.85
			// would hit at the first size, so its miss shows that two steps down end smaller than
			// the start.
			Assert.Equal(new[] { "ground", "1", "1", "ground" }, Hits(output));
		}
	}

	[Fact]
	public void AnObjectiveGetsItsHintAndASecondOfItsKindAsksToKeepOrRemove()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Play(NewMap.Concat(new[]
			{
				"click Boulder", "mouseclick -3 0",
				"tree ItemNameText", "click IsObjectiveButton", "tree SafeArea/ConfirmationWindow(Clone)", "click 2Buttons/Yes_Btn", "wait 1",
				"type InputField A round rock", "click OK_Btn",
				"click HideObjectives", "tree ObjectiveDisplayUI", "click AddToolTipButton", "tree InputWindow(Clone)/InputField", "click OK_Btn",
				"click Boulder", "mouseclick 3 0", "tree SafeArea/ConfirmationWindow(Clone)", "click 2Buttons/Yes_Btn", "wait 1",
				"press Deselect", "mouseclick 3 0", "tree ObjectiveDisplayUI"
			}).ToArray());

			Assert.Contains("ItemNameText: TextMeshProUGUI \"Boulder\"", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Give this objective a hint?\"", output);
			Assert.Contains("Image, InputField \"A round rock\"", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"An objective must be unique in the map. Keep it as an objective?\"", output);
			Assert.Contains("Text: TextMeshProUGUI \"Keep objective\"", output);
			Assert.Contains("Text: TextMeshProUGUI \"Remove objective\"", output);
			// kept: the second boulder is gone, the list still holds the first one only
			Assert.Equal("ground", Hits(output).Last());
			string[] lists = Trees(output, "ObjectiveDisplayUI");
			// Two trees: one after the hint was given and one after the duplicate was kept.
			Assert.Equal(2, lists.Length);
			Assert.All(lists, list => Assert.Single(Regex.Matches(list, "ObjectiveButtonExample\\(Clone\\)")));
		}
	}

	[Fact]
	public void ACharactersPathIsDrawnWithItsHandlesAndWalkedInPlay()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Play(NewMap.Concat(new[]
			{
				"click Characters/CategoryButton", "click Caveman", "mouseclick 0 0", "press Deselect", "mouseclick 0 0.5", "tree AddableWaypoint",
				"mouse 0 -0.1", "hold ClickAndDrag", "mouse 6 0", "release ClickAndDrag", "tree",
				"click IsObjectiveButton", "click 2Buttons/No_Btn",
				"click SaveLoadButton", "click SaveButton", "type SaveFileNameInput Walking map", "click SaveUIWindow(Clone)/SaveButton", "wait 1",
				"click PlayButton", "wait 2", "mouseclick 6 0.5", "tree MainCamera", "wait 10", "mouseclick 6 0.5"
			}).ToArray());

			Assert.Contains("AddableWaypoint: SpriteRenderer, CircleCollider2D, AddableWaypoint", output);
			// the "+" dragged out: the start and the new waypoint, and a "+" on each leg of the path
			string path = output.Substring(output.IndexOf("LineRenderer(Clone): LineRenderer"));
			Assert.Contains("Waypoint_0: SpriteRenderer, CircleCollider2D, DragableWaypoint\nWaypoint_1: SpriteRenderer, CircleCollider2D, DragableWaypoint\n"
				+ "AddableWaypoint: SpriteRenderer, CircleCollider2D, AddableWaypoint\nAddableWaypoint: SpriteRenderer, CircleCollider2D, AddableWaypoint\n", path);
			// in play the caveman is not at the waypoint at first, and is found there once it has walked to it
			int walked = output.LastIndexOf("MainCamera: Camera");
			Assert.DoesNotContain("OnObjectiveCompletedEvent", output.Substring(0, walked));
			Assert.Contains("OnObjectiveCompletedEvent", output.Substring(walked));
		}
	}
}
