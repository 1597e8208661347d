/*
 * Boots the game and checks the main menu: the privacy window and launch count across two starts,
 * a quit when the Steam setting is off, and the windows each menu button opens. It also covers
 * credits, the Discord link, online maps without a server, and quitting.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootsToTheMainMenuAndShowsThePrivacyWindowOnlyOnTheFirstStart()
	{
		using (GameRun game = new GameRun())
		{
			// The privacy window appears on the first start; its button logs the URL it opens, and
			// Continue_Btn closes it.
			string first = game.Play("wait 6", "tree", "click Privacy_Btn", "click Continue_Btn", "tree Canvas");

			Assert.Contains("MainMenuWindow(Clone): MainMenuUIWindow", first);
			Assert.Contains("StartGameButton", first);
			// The menu's background scene holds a walking character named "2" built like an editor
			// object.
			Assert.Contains("2: UniqueIdentificationComponent, SelectedObject, ClickAndDrag, InteractableObject, CharacterMovebehaviour", first);
			Assert.Contains("DataPrivacyConfirmationWindow(Clone)", first);
			Assert.Contains("OpenURL: http://studio.example/privacy-policy/", first);
			Assert.True(File.Exists(game.DataFile("SaveFiles/Settings/Cache.txt")));
			// The first start writes the settings cache and counts one launch in the saved
			// preferences.
			Assert.Contains("\"Launches\": 1", File.ReadAllText(game.DataFile("PlayerPrefs.json")));

			// The second Play starts the game again over the same data files, so the privacy
			// window stays closed and the launch count rises to 2.
			string second = game.Play("wait 6", "tree Canvas");

			Assert.Contains("MainMenuWindow(Clone): MainMenuUIWindow", second);
			Assert.DoesNotContain("DataPrivacyConfirmationWindow", second);
			Assert.Contains("\"Launches\": 2", File.ReadAllText(game.DataFile("PlayerPrefs.json")));
		}
	}

	[Fact]
	public void WithoutSteamTheGameQuitsAtTheStart()
	{
		using (GameRun game = new GameRun())
		{
			// The setting is set before Play so that it takes effect at the start, and then no
			// main menu is built.
			game.Settings["STEAM_OFF"] = "1";

			string output = game.Play("wait 6", "tree Canvas");

			Assert.DoesNotContain("MainMenuWindow", output);
		}
	}

	[Theory]
	[InlineData("StartGameButton", "StorySelectionWindow(Clone): StorySelectionUIWindow")]
	[InlineData("EditorButton", "LevelEditorMenuWindow(Clone): LevelEditorMenuWindow")]
	[InlineData("OptionsButton", "GeneralOptionsWindow(Clone): GeneralOptionsUIWindow")]
	public void MainMenuButtonsOpenTheirWindows(string button, string window)
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Play("wait 6", "click Continue_Btn", "click " + button, "wait 1", "tree Canvas/SafeArea");

			Assert.Contains(window, output);
			// Only the tree printed after the click is checked, so the window must have replaced
			// the main menu, not opened beside it.
			Assert.DoesNotContain("MainMenuWindow", output.Substring(output.LastIndexOf("SafeArea")));
		}
	}

	[Fact]
	public void CreditsGoBackToTheMainMenuAndDiscordOpensItsPage()
	{
		using (GameRun game = new GameRun())
		{
			// The Discord button only logs the page it opens and leaves the menu, so Credits can
			// be clicked right after it.
			string output = game.Play("wait 6", "click Continue_Btn", "click DiscordButton", "click CreditsButton", "wait 1", "tree Canvas/SafeArea", "click BackButton", "wait 1", "tree Canvas/SafeArea");

			Assert.Contains("OpenURL: https://discord.gg/INVITE_CODE", output);
			Assert.Contains("CreditsWindow(Clone)", output);
			Assert.Contains("MainMenuWindow(Clone)", output.Substring(output.LastIndexOf("SafeArea")));
		}
	}

	[Fact]
	public void OnlineMapsWithoutAServerSayItCannotConnect()
	{
		using (GameRun game = new GameRun())
		{
			// The CenterPanel tree is taken before the wait, while the online maps panel shows its
			// arrows; after 3 seconds the connection error is expected.
			string output = game.Play("wait 6", "click Continue_Btn", "click OnlineMaps", "tree Canvas/SafeArea/MainMenuWindow(Clone)/CenterPanel", "wait 3", "tree Canvas/SafeArea");

			Assert.Contains("ArrowL", output);
			Assert.Contains("The server could not be reached.", output.Substring(output.LastIndexOf("SafeArea")));
		}
	}

	[Fact]
	public void QuitEndsTheGame()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Play("wait 6", "click Continue_Btn", "click QuitButton", "tree Canvas");

			// Quitting logs the session's end event and leaves no main menu.
			Assert.Contains("Analytics event: EndSession", output);
			Assert.DoesNotContain("MainMenuWindow", output);
		}
	}
}
