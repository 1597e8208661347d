using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootsToTheMainMenuAndShowsThePrivacyWindowOnlyOnTheFirstStart()
	{
		using (GameRun game = new GameRun())
		{
			string first = game.Play("wait 6", "tree Canvas", "click Privacy_Btn", "click Continue_Btn", "tree Canvas");

			Assert.Contains("MainMenuWindow(Clone): MainMenuUIWindow", first);
			Assert.Contains("StartGameButton", first);
			Assert.Contains("DataPrivacyConfirmationWindow(Clone)", first);
			Assert.Contains("OpenURL: http://studio.example/privacy-policy/", first);
			Assert.True(File.Exists(game.DataFile("SaveFiles/Settings/Cache.txt")));
			Assert.Contains("\"Launches\": 1", File.ReadAllText(game.DataFile("PlayerPrefs.json")));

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
			game.Settings["STEAM_OFF"] = "1";

			string output = game.Play("wait 6", "tree Canvas");

			Assert.DoesNotContain("MainMenuWindow", output);
		}
	}
}
