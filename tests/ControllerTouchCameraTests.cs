/*
 * End-to-end xUnit tests that run the game from a script of console commands and then check the
 * text it prints. The commands switch between controller modes, press menu actions, hold stick
 * axes, put down touches, click with the mouse, wait and dump parts of the object tree. Each test
 * owns one GameRun in a using block and builds its script, often starting from
 * LevelEditorTests.NewMap. The assertions match lines of the dumped tree, or the hit list that
 * LevelEditorTests.Hits extracts. The expected click coordinates rest on the pixel and frame
 * geometry in the header comment, so changing the screen, the zoom or the cursor speed shifts
 * them.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;

// Issue 13: the gamepad (virtual cursor, menu actions), touch and the camera; the small UI components on their views.
// The world is 12 units high on the 1080-pixel screen at the builder's zoom (6), so 90 pixels a unit; the cursor moves 12 pixels a frame at full stick.
public class ControllerTouchCameraTests
{
	[Fact]
	public void TheVirtualCursorPlacesAnObjectFromTheBottomPanel()
	{
		using (GameRun game = new GameRun())
		{
			// The script switches to the joystick and opens the bottom panel. It confirms its
			// first entry, pushes the stick right for half a second and places the object with
			// ClickAndDrag. Back on the mouse, clicks at the centre and at 3.4 show where the
			// object went.
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"controller joystick", "tree Dynamic",
				"press MenuActivationBottom", "tree TopContent", "press MenuConfirm",
				"axis Controller_MoveHorizontal 1", "wait 0.5", "axis Controller_MoveHorizontal 0",
				"press ClickAndDrag", "press Deselect",
				"controller mouse", "tree Dynamic", "mouseclick 0 0", "mouseclick 3.4 0"
			}).ToArray());

			// The newline ends the match, so the cursor's Image must carry no (disabled) mark
			// while the joystick is active. The assert after the next one expects it disabled once
			// the mouse is back.
			Assert.Contains("ControllerCursor(Clone): Image, CursorComponent, Canvas\n", output);
			Assert.Contains("Boulder [selected]: Image, Button, ListItem, ButtonHighlight", output);
			// 312 pixels at 90 pixels a unit is about 3.47 units, so the click at 3.4 falls inside
			// the boulder's 0.8-unit reach. The click at 0 0 finds only ground.
			Assert.Contains("ControllerCursor(Clone): Image (disabled), CursorComponent, Canvas\n", output);
			// put down where the stick took the cursor (26 frames: 312 pixels right of the centre), not at the centre
			Assert.Equal(new[] { "1", "ground", "1" }, LevelEditorTests.Hits(output));
		}
	}

	[Fact]
	public void MenuActionsLeadToTheMapPickedWithTheStickAndTheCursorFindsInIt()
	{
		using (GameRun game = new GameRun())
		{
			// The save is written before Play, so it is on disk from the game's first frame. Its
			// folder is created first, because File.Create does not create directories.
			Directory.CreateDirectory(game.DataFile("SaveFiles/Progress"));
			using (FileStream stream = File.Create(game.DataFile("SaveFiles/Progress/StoneAgeValley.dat")))
			{
				new BinaryFormatter().Serialize(stream, new System.Collections.Generic.List<string> { "1", "2", "3" });
			}

			// the rock by the gate (-4.5, -2.5) breaks after some taps
			string output = game.Play("wait 6", "controller joystick", "press MenuConfirm",
				"press MenuDown", "press MenuDown", "tree LayoutGroup", "press MenuUp", "press MenuConfirm", "wait 1",
				"press MenuConfirm", "wait 1", "tree Content/Map1", "tree MapSelectionWindow(Clone)/PlayButton",
				"press MenuRight", "tree Content/Map2", "press ClickAndDrag", "wait 3",
				"axis Controller_MoveHorizontal -1", "wait 0.66", "axis Controller_MoveHorizontal 0",
				"axis Controller_MoveVertical -1", "wait 0.36", "axis Controller_MoveVertical 0",
				"press ClickAndDrag", "wait 0.5", "press ClickAndDrag", "wait 0.5", "press ClickAndDrag", "wait 1");

			// LayoutGroup is dumped after two MenuDown presses, so this is the entry selected at
			// that point.
			Assert.Contains("EditorButton [selected]: Image, Button, ButtonHighlight", output);
			Assert.Contains("Map1 [selected]: Image, Button, MapInfoCollection, ButtonClickOnHover", output);
			// PlayButton is dumped while Map1 is selected and must show as not interactable there.
			// The load asserted below follows MenuRight to Map2 and ClickAndDrag.
			Assert.Contains("PlayButton: Image, Button (not interactable)\n  Text: TextMeshProUGUI \"Play\", Localize\n  XBOX: Image\n", output);
			Assert.Contains("Map2 [selected]: Image, Button, MapInfoCollection, ButtonClickOnHover", output);
			Assert.Contains("Opened loading window with text: Loading Castle Courtyard", output);
			// At 26 frames for half a second and 12 pixels a frame, 0.66 s and 0.36 s of full
			// stick move the cursor about 408 and 228 pixels. At 90 pixels a unit that is near 4.5
			// units left and 2.5 down, onto the rock. One completion event shows the three taps
			// broke it.
			Assert.Equal(1, GameRun.Count(output, "OnObjectiveCompletedEvent"));
		}
	}

	[Fact]
	public void APinchDeselectsAndZoomsIn()
	{
		using (GameRun game = new GameRun())
		{
			// the boulder reaches 0.8 to each side; a click 0.12 further at zoom 6, 0.05 at zoom 2
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"click Boulder", "mouseclick 0 0", "press Deselect", "mouseclick 0.9 0", "tree 1",
				"touch 960 540 1260 540", "touch 960 540 1660 540", "untouch", "wait 1",
				"tree 1", "mouseclick 0.9 0", "mouseclick 0.8 0"
			}).ToArray());

			Assert.Contains("2 fingers on touch, deselecting", output);
			// Before the pinch, 0.9 lies within the boulder's 0.92 (0.8 plus 0.12) and selects it.
			// After zooming in to 2, where a unit is 270 pixels rather than 90, it lies beyond
			// 0.85 and hits ground, while 0.8 still hits the boulder.
			string[] boulder = LevelEditorTests.Trees(output, "1");
			// The first dump is taken after the click at 0.9 selected the boulder. The second,
			// without the outline, shows that the two-finger touch cleared the selection.
			Assert.Contains("SelectionOutline", boulder[0]);
			Assert.DoesNotContain("SelectionOutline", boulder[1]);
			Assert.Equal(new[] { "1", "ground", "1" }, LevelEditorTests.Hits(output));
		}
	}

	[Fact]
	public void TheCameraActionsPanShiftDoublesTheSpeedAndTheFieldsEdgeStopsIt()
	{
		// Boulders are put at 2.4 and 7.1 with the mouse, and later one at the field's edge, so a
		// gamepad click hits something only if the camera stopped over one of them.
		using (GameRun game = new GameRun())
		{
			// the gamepad's cursor stays at the screen's centre, so its clicks hit what the camera looks at:
			// half a second of panning takes it to 2.4, with Shift 4.8 further; the edit field stops it at 18.5
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"click Boulder", "mouseclick 2.4 0", "press Deselect", "click Boulder", "mouseclick 7.1 0", "press Deselect",
				"controller joystick",
				"axis CameraHorizontal 1", "wait 0.5", "axis CameraHorizontal 0", "press ClickAndDrag", "press Deselect",
				"axis CameraHorizontal 0.05", "wait 1", "axis CameraHorizontal 0", "press ClickAndDrag", "press Deselect",
				"hold LeftShift", "axis CameraHorizontal 1", "wait 0.5", "axis CameraHorizontal 0", "release LeftShift", "press ClickAndDrag", "press Deselect",
				"axis CameraHorizontal 1", "wait 10", "axis CameraHorizontal 0",
				"controller mouse", "click Boulder", "mouseclick 18.5 0", "press Deselect",
				"controller joystick", "axis CameraHorizontal 1", "wait 5", "axis CameraHorizontal 0", "press ClickAndDrag"
			}).ToArray());

			// The first press at 2.4 finds that boulder. The 0.05 tilt held for a second must
			// leave the camera within its 0.8 reach for the second hit. Shift then carries it 4.8
			// on to 7.2, 0.1 from the boulder at 7.1. Ten seconds of panning and then five more,
			// pressed against the edge, still leave it on the boulder at 18.5.
			Assert.Equal(new[] { "1", "1", "2", "3" }, LevelEditorTests.Hits(output));
		}
	}

	[Fact]
	public void KeyBindingsRefuseAControllerWhichGetsItsOwnPageAndMovesTheSoundSliders()
	{
		using (GameRun game = new GameRun())
		{
			// The 0.3 s waits between MenuDown presses are longer than the 0.2 s the navigation
			// pauses after a step, so each press moves the selection on.
			string output = game.Play("wait 6", "click Continue_Btn", "click OptionsButton", "wait 1", "click KeybindingsButton",
				"controller joystick", "wait 1", "tree Canvas/SafeArea", "press MenuConfirm",
				"press Deselect", "press MenuDown", "press MenuDown", "press MenuDown", "press MenuConfirm", "wait 1",
				"press MenuDown", "press MenuDown", "press MenuConfirm", "tree Canvas/SafeArea",
				"press Deselect", "click SoundButton", "press MenuRight", "press MenuRight", "tree Sound",
				"press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "tree Sound");

			// With the joystick active, confirming KeybindingsButton gives this refusal instead of
			// the bindings page and relabels the button. Confirming it again opens the controller
			// window on its Xbox page.
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Key bindings cannot be changed with a controller.\"", output);
			Assert.Contains("KeybindingsButton: Button\n                  Text: TextMeshProUGUI \"Show controller bindings\"", output);
			Assert.Contains("GeneralControllerWindow(Clone): GeneralControllerUIWindow\n    XboxPage\n", output);
			Assert.Contains("MasterSoundSlider: Slider 52, ControllerMoveScrolBar", output);
			Assert.Contains("AmbientSoundSlider: Slider 50, ControllerMoveScrolBar", output);
			Assert.Contains("MusicSlider [selected]: Slider 35, ControllerMoveScrolBar", output);
		}
	}

	[Fact]
	public void TheStickReachesTheStoriesThePromoCardTheEditorMenuAndTheBuildersPauseMenu()
	{
		using (GameRun game = new GameRun())
		{
			// the game's navigation waits 0.2 s after each step
			string output = game.Play("wait 6", "controller joystick", "press MenuConfirm", "press MenuDown", "press MenuConfirm", "wait 1",
				"axis MenuHorizontal 1", "axis MenuHorizontal 0", "tree VikingStoryButton", "wait 0.3", "press MenuRight", "tree PurchaseDLCButton",
				"wait 0.3", "press MenuUp", "tree HidePromoCardButton", "wait 0.3", "press MenuLeft", "wait 0.3", "press MenuDown", "tree StorySelectionWindow(Clone)/BackButton",
				"wait 0.3", "press MenuUp", "press MenuConfirm", "wait 1", "press MenuConfirm", "wait 1", "tree VikingStoryButton",
				"press MenuDown", "wait 0.3", "press MenuDown", "press MenuConfirm", "wait 1", "press MenuDown", "press MenuConfirm", "wait 1",
				"axis MenuVertical -1", "axis MenuVertical 0", "tree LoadButton", "wait 0.3", "press MenuDown", "tree LayoutGroup/BackButton",
				"wait 0.3", "press MenuUp", "wait 0.3", "press MenuUp", "press MenuConfirm", "wait 3", "press MenuConfirm", "wait 1", "press OpenPauseMenu", "wait 1",
				"press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "tree LoadGameButton");

			// A single flick of MenuHorizontal to 1 and back is enough to select
			// VikingStoryButton.
			Assert.Contains("VikingStoryButton [selected]: Button, ButtonHighlight, DlcStoryButton", output);
			Assert.Contains("PurchaseDLCButton [selected]: Button", output);
			Assert.Contains("HidePromoCardButton [selected]: Button", output);
			Assert.Contains("BackButton [selected]: Button\n", output);
			// After the overlay line, VikingStoryButton is still Locked, so opening the store page
			// does not unlock the story.
			Assert.Contains("Steam overlay: store page of app 1000001\nVikingStoryButton: Button, ButtonHighlight, DlcStoryButton\n  Locked\n", output);
			Assert.Contains("LoadButton [selected]: Button, ButtonHighlight", output);
			Assert.Contains("BackButton [selected]: Button, ButtonHighlight", output);
			Assert.Contains("LoadGameButton [selected]: Button", output);
		}
	}

	[Fact]
	public void InAMapStartedWithTheGamepadThePauseMenuIsWalkedAndAFingerPansTheCamera()
	{
		// The drag the camera follows runs from 1000 515 to 1360 290: (360, -225) pixels, or 4 and
		// 2.5 units at 90 pixels a unit. The camera moves against the finger, to (-4, 2.5).
		using (GameRun game = new GameRun())
		{
			// a drag of (360, -225) pixels takes the camera from the middle to the mammoth (-4, 2.5), where the gamepad's cursor clicks
			string output = game.Play("wait 6", "controller joystick", "press MenuConfirm", "press MenuDown", "press MenuConfirm", "wait 1",
				"press MenuConfirm", "wait 1", "press ClickAndDrag", "wait 3",
				"press OpenPauseMenu", "wait 1", "press MenuDown", "wait 0.3", "press MenuDown", "wait 0.3", "press MenuDown", "tree ChooseMap",
				"wait 0.3", "press MenuUp", "wait 0.3", "press MenuUp", "wait 0.3", "press MenuUp", "press MenuConfirm", "wait 1",
				"controller mouse", "touch 960 540", "touch 1000 515", "touch 1360 290", "untouch", "wait 1",
				"controller joystick", "press ClickAndDrag", "wait 2");

			Assert.Contains("ChooseMap [selected]: Button, ButtonHighlight", output);
			// One completion event means the gamepad's click at the screen's centre, after the
			// pan, hit the mammoth.
			Assert.Equal(1, GameRun.Count(output, "OnObjectiveCompletedEvent"));
		}
	}

	[Fact]
	public void TheStickSaysNoToTheStorePageLoadsTheListsSecondRowAndPicksALanguage()
	{
		using (GameRun game = new GameRun())
		{
			// Viking (a DLC period) asks to open its store page: No; two maps saved, then the load list's second row (the one saved first);
			// the language dropdown's second option
			string[] pauseDown4 = { "press OpenPauseMenu", "wait 1", "press MenuDown", "press MenuDown", "press MenuDown", "press MenuDown" };
			// pauseDown4 opens the pause menu and moves four entries down. It is reused for both
			// saves and, with one more MenuDown, for the load.
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"controller joystick", "press MenuActivationLeft", "press MenuUp", "press MenuConfirm", "wait 1",
				"press MenuRight", "press MenuRight", "press MenuRight", "press MenuRight", "press MenuRight", "press MenuConfirm", "wait 1",
				"press MenuRight", "tree 2Buttons", "press MenuConfirm", "wait 1", "click Boulder", "mouseclick -6 3", "press Deselect"
			}).Concat(pauseDown4).Concat(new[] { "press MenuConfirm", "wait 1", "type SaveFileNameInput Map One", "press Flip", "wait 1" })
				.Concat(pauseDown4).Concat(new[] { "press MenuConfirm", "wait 1", "type SaveFileNameInput Map Two", "press Flip", "wait 1", "tree MapNameText" })
				.Concat(pauseDown4).Concat(new[]
			{
				"press MenuDown", "press MenuConfirm", "wait 1", "press MenuDown", "press Flip", "wait 3", "tree MapNameText",
				"press OpenPauseMenu", "wait 1", "press MenuDown", "press MenuConfirm", "wait 1",
				"press MenuConfirm", "press MenuDown", "press MenuConfirm", "tree Languages", "tree KeybindingsButton"
			}).ToArray());

			// Five MenuRight presses in the period list reach Viking. Confirming it asks about its
			// store page, and MenuRight then selects No, so no Steam overlay line may appear.
			Assert.Contains("No_Btn [selected]: Image, Button", output);
			Assert.DoesNotContain("Steam overlay", output);
			// Map Two is shown right after the second save. The list's second row then loads Map
			// One, so the newer save is listed first.
			Assert.Equal(new[] { "MapNameText: TextMeshProUGUI \"Map Two\"\n", "MapNameText: TextMeshProUGUI \"Map One\"\n" }, LevelEditorTests.Trees(output, "MapNameText"));
			Assert.Contains("LanguagesDropDown [selected]: Dropdown 1 \"Deutsch\"", output);
			// KeybindingsButton is dumped right after Deutsch is picked, and its label is already
			// in German.
			Assert.Contains("Text: TextMeshProUGUI \"Controllerbelegung zeigen\"", output);
		}
	}
}
