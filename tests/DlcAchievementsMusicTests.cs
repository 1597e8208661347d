/*
 * Tests DLC locks, Steam achievements and music and sound volumes in two ways: the first class
 * starts the whole game through GameRun, types console commands into it and checks the printed
 * object trees and Steam log lines, and the second builds the game's own windows and managers
 * inside the test process. The in-process class puts in a GameManager whose Awake does nothing,
 * captures everything written to Console in a StringWriter, and undoes its static changes in
 * Dispose. DLC ownership there comes only from SetDlcInstalledForTest, and Dispose resets both
 * DLCs to unowned, so each test starts with nothing owned.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 12: the DLC periods and story stay locked until owned (the Steam stand-in owns nothing; only a test's own call marks
// a DLC owned), Steam achievements unlock once at their thresholds and are re-derived at the next start, and the music and
// sounds follow the mode and the sound options.
public class DlcAchievementsMusicTests
{
	/// <summary>
	/// The one command that opens the story selection from the main menu, shared by every test that
	/// reaches the stories.
	/// </summary>
	const string OpenStories = "click StartGameButton";

	[Fact]
	public void ALockedDlcAsksToOpenItsStorePageAndStaysLockedAndItsPromoCardStaysHidden()
	{
		using (GameRun game = new GameRun())
		{
			// The Viking story is clicked twice before the dialog is answered, so a single
			// ConfirmationWindow in all printed trees shows a second click does not stack another
			// dialog; the promo card's purchase button is answered No, then Yes, so one store page
			// opening for the second app shows that No opens nothing.
			string first = game.Play("wait 6", "click Continue_Btn", OpenStories, "wait 1", "tree StorySelectionWindow(Clone)",
				"click VikingStoryButton", "click VikingStoryButton", "tree Canvas/SafeArea", "click Yes_Btn", "wait 1", "tree VikingStoryButton",
				"click PurchaseDLCButton", "click No_Btn", "click PurchaseDLCButton", "click Yes_Btn", "click HidePromoCardButton", "tree StorySelectionWindow(Clone)");

			// The base story shows its Unlocked child, the Viking story its Locked child, and the
			// promo card still follows it in the tree.
			Assert.Contains("  StoryButton [selected]: Button, ButtonHighlight, DlcStoryButton\n    Unlocked\n  VikingStoryButton: Button, ButtonHighlight, DlcStoryButton\n    Locked\n  JapanPromoCard", first);
			Assert.Contains("Text: TextMeshProUGUI \"This story comes with a DLC.\"", first);
			Assert.Equal(1, GameRun.Count(first, "ConfirmationWindow(Clone)"));
			Assert.Contains("Title: TextMeshProUGUI \"Not owned\"", first);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"This time period is a DLC. Open its store page?\"", first);
			// The store page opens on Yes, yet the Viking button printed right after it is still
			// Locked, so answering Yes does not unlock the DLC.
			Assert.Contains("Steam overlay: store page of app 1000001\nVikingStoryButton: Button, ButtonHighlight, DlcStoryButton\n  Locked\n", first);
			Assert.Equal(1, GameRun.Count(first, "Steam overlay: store page of app 1000002"));
			// No map selection window opens for a locked story, neither on the click nor after the
			// dialog.
			Assert.DoesNotContain("MapSelectionWindow", first);

			// A second start on the same data folder: the story must still be locked after the
			// first run's Yes.
			string second = game.Play("wait 6", OpenStories, "wait 1", "tree StorySelectionWindow(Clone)");

			// BackButton now directly follows the Viking button, so the promo card hidden in the
			// first run stays hidden at the next start.
			Assert.Contains("  VikingStoryButton: Button, ButtonHighlight, DlcStoryButton\n    Locked\n  BackButton", second);
		}
	}

	[Fact]
	public void ADlcPeriodInTheBuilderShowsItsLockAndAsksUnpaidWhileABasePeriodOpens()
	{
		using (GameRun game = new GameRun())
		{
			// NewMap brings the editor to an empty map; the Viking period is clicked and answered
			// Yes, then Egypt, a base period, is clicked.
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"click TimeSelectionButton", "click TimeLineObject/Viking", "tree TimeSelection", "tree ConfirmationWindow(Clone)", "click Yes_Btn", "wait 1", "tree TimeLineObject",
				"click TimeLineObject/Egypt", "tree Canvas/SafeArea"
			}).ToArray());

			// Western has no Lock child, while Viking and Japan each carry one.
			Assert.Contains("    Western: Image, Button, ButtonHighlight, LevelBuilderTimelineSelectionButton\n    Viking: Image, Button, ButtonHighlight, LevelBuilderTimelineSelectionButton\n      Lock: Image\n    Japan: Image, Button, ButtonHighlight, LevelBuilderTimelineSelectionButton\n      Lock: Image\n", output);
			Assert.Contains("DLCTooltipBox: Image, ScalingTooltipBox\n    Text: TextMeshProUGUI \"This time period comes with a DLC.\"", output);
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"This time period is a DLC. Open its store page?\"", output);
			// After Yes the store page opens and the timeline printed next still starts with
			// Prehistory, with the Viking lock still in place.
			Assert.Contains("Steam overlay: store page of app 1000001\nTimeLineObject\n  Prehistory: Image, Button, ButtonHighlight, LevelBuilderTimelineSelectionButton\n", output);
			Assert.Contains("  Viking: Image, Button, ButtonHighlight, LevelBuilderTimelineSelectionButton\n    Lock: Image\n", output);
			// Egypt opened at once: its item list now shows a Pyramid entry below TopContent.
			Assert.Matches("TopContent: .*\n +Pyramid: Image, Button, ListItem", output);
			// Only the Viking click asked; the Egypt click raised no dialog.
			Assert.Equal(1, GameRun.Count(output, "ConfirmationWindow(Clone)"));
		}
	}

	[Fact]
	public void AnAchievementUnlocksOnceAtItsThresholdAndClearedMapsAreReDerivedAtTheNextStart()
	{
		using (GameRun game = new GameRun())
		{
			// Starts the first map of the base story and clicks three spots in the field.
			string first = game.Play("wait 6", "click Continue_Btn", OpenStories, "wait 1", "click StoryButton", "wait 1", "click PlayButton", "wait 3",
				"mouseclick -4 2.5", "mouseclick -3.5 -1", "mouseclick 4 -2", "wait 2");

			// Nothing printed before the first objective event may name FindAnObjective, so the
			// achievement only comes once an objective has been found.
			Assert.DoesNotContain("FindAnObjective\n", first.Substring(0, first.IndexOf("OnObjectiveCompletedEvent")));
			// Exactly one unlock line, however many objectives the three clicks found.
			Assert.Equal(1, GameRun.Count(first, "Steam: achievement unlocked FindAnObjective"));
			// Finding some objectives does not count as finding all of the map's.
			Assert.DoesNotContain("FindAllObjectivesOfAMap", first);

			// Between the two starts a progress file for Stone Age Valley is written directly in
			// the game's data folder, as a BinaryFormatter list.
			Directory.CreateDirectory(game.DataFile("SaveFiles/Progress"));
			using (FileStream stream = File.Create(game.DataFile("SaveFiles/Progress/StoneAgeValley.dat")))
			{
				// Four entries, as many as Stone Age Valley holds objectives.
				new BinaryFormatter().Serialize(stream, new[] { "1", "2", "3", "4" }.ToList());
			}

			// The second start only waits, so the two new achievements can only come from the
			// progress read at start.
			string second = game.Play("wait 6");

			Assert.Contains("Steam: achievement unlocked FindAllObjectivesOfAMap", second);
			Assert.Contains("Steam: achievement unlocked FindAllCavemenObjectives", second);
			// FindAnObjective was unlocked in the first run and is not announced again.
			Assert.DoesNotContain("FindAnObjective", second);
			// Single fails when no achievement file or more than one is found in the data folder.
			string steamFile = Directory.GetFiles(game.DataPath, "Steam_*_achievements.txt").Single();
			// All three names in this exact order, which is alphabetical and not the order they
			// were unlocked in.
			Assert.Equal(new[] { "FindAllCavemenObjectives", "FindAllObjectivesOfAMap", "FindAnObjective" }, File.ReadAllLines(steamFile));
		}
	}

	[Fact]
	public void TheMusicChangesWithTheModeAndFollowsTheSoundOptionsAsTheClickSoundDoes()
	{
		using (GameRun game = new GameRun())
		{
			// Reads the menu theme, turns the Music and Ambient Sound toggles off, reads the theme
			// and the click sound, turns both back on, reads the click sound again, then plays a
			// story map and clicks object 4.
			string output = game.Play("wait 6", "click Continue_Btn", "tree GameManager",
				"click OptionsButton", "click SoundButton", "click MusicToggle", "click AmbientSoundToggle", "click BackButton", "tree GameManager", "tree ButtonSound(Clone)",
				"click OptionsButton", "click SoundButton", "click MusicToggle", "click AmbientSoundToggle", "click BackButton", "tree ButtonSound(Clone)",
				OpenStories, "wait 1", "click StoryButton", "wait 1", "click PlayButton", "wait 3", "tree GameManager",
				"mouseclick -4 2.5", "tree 4");

			Assert.Contains("SoundManager, AudioSource \"MenuTheme\" playing volume 0.175", output);
			// The newline after 0 keeps this from matching the earlier 0.175 line.
			Assert.Contains("SoundManager, AudioSource \"MenuTheme\" playing volume 0\n", output);
			Assert.Contains("ButtonSound(Clone): AudioSource \"ButtonClick\" playing volume 0\n", output);
			// After both toggles are back on, the click sound plays at 0.25.
			Assert.Contains("ButtonSound(Clone): AudioSource \"ButtonClick\" playing volume 0.25\n", output);
			// In a story map the theme changes from MenuTheme to StoryTheme at the same 0.175.
			Assert.Contains("SoundManager, AudioSource \"StoryTheme\" playing volume 0.175", output);
			// The object the click at -4 2.5 selected plays its own sound at the 0.25 sound
			// volume.
			Assert.Contains("4: UniqueIdentificationComponent, SelectedObject, ClickAndDrag, InteractableObject, AudioSource \"Mammoth\" playing volume 0.25", output);
		}
	}
}

// The game's own classes in this process: only a test's own call may mark a DLC owned; a story's own achievement.
public class DlcAndAchievementRulesInProcess : IDisposable
{
	/// <summary>The GameManager without its boot (its Awake loads the whole game): the windows need its click sound, its
	/// story progress and its coroutines.</summary>
	class UnbootedGameManager : GameManager
	{
		/// <summary>
		/// Left empty and without a base call, so none of the boot runs when AddComponent calls
		/// Awake.
		/// </summary>
		protected override void Awake()
		{
		}
	}

	/// <summary>
	/// The app ids of the two DLCs; the store page the first class expects for the Viking story is
	/// this Viking id.
	/// </summary>
	static readonly AppId_t Viking = new AppId_t(1000001);
	static readonly AppId_t Japan = new AppId_t(1000002);

	readonly GameObject _canvas;
	readonly GameObject _eventSystem;
	readonly GameManager _manager;
	/// <summary>
	/// Collects all Console output of a test; _console keeps the original writer so Dispose can
	/// restore it.
	/// </summary>
	readonly StringWriter _log = new StringWriter();
	readonly TextWriter _console = Console.Out;

	public DlcAndAchievementRulesInProcess()
	{
		// A temporary data path is set only when none is given; the variable then stays for the
		// rest of the process, so later tests reuse that path and the CreateDirectory below
		// recreates the folder an earlier Dispose removed.
		if (Environment.GetEnvironmentVariable("GAME_DATA_PATH") == null)
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
		}
		// Instantiate names the copy with a (Clone) suffix; renaming it gives it the plain name
		// Canvas.
		_canvas = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UIUtilities/Canvas"));
		_canvas.name = "Canvas";
		_eventSystem = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UIUtilities/EventSystem"));
		// The singleton is set before any window opens, so the windows find it; disabling it keeps
		// its per-frame callbacks off.
		_manager = GameManager.Instance = new GameObject("GameManager").AddComponent<UnbootedGameManager>();
		_manager.enabled = false;
		Directory.CreateDirectory(Application.persistentDataPath);
		// Redirected last, so only what the test itself makes the game print is captured.
		Console.SetOut(_log);
	}

	public void Dispose()
	{
		// The console is restored first; both DLCs go back to unowned and the static
		// DLCStateUpdated is cleared, so listeners of this test's destroyed objects are not called
		// in the next one.
		Console.SetOut(_console);
		SteamApps.SetDlcInstalledForTest(Viking, false);
		SteamApps.SetDlcInstalledForTest(Japan, false);
		DLCManager.DLCStateUpdated = null;
		GameManager.Instance = null;
		UnityEngine.Object.DestroyImmediate(_canvas);
		UnityEngine.Object.DestroyImmediate(_eventSystem);
		UnityEngine.Object.DestroyImmediate(_manager.gameObject);
		Engine.Frame();
		if (Path.GetFileName(Application.persistentDataPath).StartsWith("game-test-"))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
	}

	/// <summary>
	/// Advances the engine by count frames; tests step two frames after opening a window or
	/// clicking, so work left for later frames has run before they assert.
	/// </summary>
	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>
	/// The GameObject stays inactive while the component is added, so its activation callbacks wait
	/// until the non-public LockImage field (set by reflection) and the period are filled in;
	/// activating it afterwards runs them with both in place.
	/// </summary>
	static LevelBuilderTimelineSelectionButton PeriodButton(TimePeriode period)
	{
		GameObject button = new GameObject(period.ToString());
		button.AddComponent<Button>();
		button.AddComponent<ButtonHighlight>();
		GameObject lockImage = new GameObject("Lock");
		lockImage.AddComponent<Image>();
		lockImage.transform.SetParent(button.transform);
		button.SetActive(false);
		LevelBuilderTimelineSelectionButton timelineButton = button.AddComponent<LevelBuilderTimelineSelectionButton>();
		typeof(LevelBuilderTimelineSelectionButton).GetField("LockImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(timelineButton, lockImage.GetComponent<Image>());
		timelineButton.LinkedTimeperiod = period;
		button.SetActive(true);
		return timelineButton;
	}

	[Fact]
	public void ADlcPeriodAndStoryOpenOnceOwned()
	{
		// Only the Viking DLC is owned; Japan stays unowned.
		SteamApps.SetDlcInstalledForTest(Viking);
		LevelBuilderTimelineSelectionButton viking = PeriodButton(TimePeriode.Viking);
		StorySelectionUIWindow stories = StorySelectionUIWindow.OpenWindow();
		Frames(2);

		// The hand-built Viking button hides its lock once the DLC is owned.
		Assert.False(viking.transform.Find("Lock").gameObject.activeSelf);
		Assert.True(stories.transform.Find("VikingStoryButton/Unlocked").gameObject.activeSelf);
		// The Japan promo card is still there, as Japan is not owned.
		Assert.NotNull(stories.transform.Find("JapanPromoCard"));
		stories.transform.Find("VikingStoryButton").GetComponent<Button>().onClick.Invoke();
		Frames(2);

		// An owned story asks nothing; the click goes straight to the Viking map selection, whose
		// first map is Fjord Landing.
		Assert.True(GameManager.ConfirmationWindow == null);
		Assert.Equal("VikingMapSelectionWindow(Clone)", MapSelectionUIWindow.ActiveUIWindow.name);
		Assert.Equal("Fjord Landing", MapSelectionUIWindow.ActiveUIWindow.transform.Find("Scroll View/Viewport/Content/Map1/MapName").GetComponent<TMPro.TextMeshProUGUI>().text);

		// The window is closed and the hand-built button destroyed here, because Dispose only
		// removes the objects the constructor made.
		MapSelectionUIWindow.ActiveUIWindow.Close();
		UnityEngine.Object.DestroyImmediate(viking.gameObject);
	}

	/// <summary>The achievement manager as the GameManager adds it, once Steam has delivered the user's achievements.</summary>
	static GameObject StartAchievements()
	{
		GameObject achievements = new GameObject("Achievements");
		achievements.AddComponent<AchievementManager>();
		// Waits at most ten frames for SteamAchievementManager to initialise and returns either
		// way, leaving the asserts to fail if it never did.
		for (int i = 0; i < 10 && !SteamAchievementManager.Initialized; i++)
		{
			Engine.Frame();
		}
		return achievements;
	}

	[Fact]
	public void AStorysOwnAchievementComesWhenAsManyMapsAreClearedAsTheStoryHolds()
	{
		GameObject achievements = StartAchievements();
		LevelData baseStory = Resources.Load<LevelData>("Data/LevelData");
		LevelData vikingStory = Resources.Load<LevelData>("Data/DLC/VikingStory");

		// Clearing one map of the base story unlocks the map achievement but not the story's own.
		AchievementManager.Instance.MapCompleted(baseStory, "StoneAgeValley");
		Assert.Contains("Steam: achievement unlocked FindAllObjectivesOfAMap", _log.ToString());
		Assert.DoesNotContain("FindAllStoryObjectives", _log.ToString());

		// the cleared maps of every story count
		AchievementManager.Instance.MapCompleted(vikingStory, "FjordLanding");
		AchievementManager.Instance.MapCompleted(vikingStory, "FjordLanding");
		// Single over the log lines: the second clear of the same map must not print the Viking
		// story's unlock again.
		Assert.Single(_log.ToString().Split('\n'), line => line == "Steam: achievement unlocked FindAllVikingStoryObjectives");

		UnityEngine.Object.DestroyImmediate(achievements);
	}

	[Fact]
	public void OnlineClearsCountEachMapOnce()
	{
		GameObject achievements = StartAchievements();

		AchievementManager.Instance.OnlineMapCompleted("Harbour");
		// The repeated clear of Harbour counts once, so with the three below there are four
		// distinct maps: the first threshold is passed but not five.
		AchievementManager.Instance.OnlineMapCompleted("Harbour");
		foreach (string map in new[] { "Desert", "Forest", "Tower" })
		{
			AchievementManager.Instance.OnlineMapCompleted(map);
		}
		Assert.Contains("Steam: achievement unlocked CompleteAnOnlineMap", _log.ToString());
		Assert.DoesNotContain("CompleteFiveOnlineMaps", _log.ToString());

		// Village is the fifth distinct map, so the five-maps achievement comes and the ten-maps
		// one does not.
		AchievementManager.Instance.OnlineMapCompleted("Village");
		Assert.Contains("Steam: achievement unlocked CompleteFiveOnlineMaps", _log.ToString());
		Assert.DoesNotContain("CompleteTenOnlineMaps", _log.ToString());

		UnityEngine.Object.DestroyImmediate(achievements);
	}
}
