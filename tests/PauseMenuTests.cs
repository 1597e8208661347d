/*
 * Drives the level builder's pause menu through a fresh map. It opens options and returns,
 * resumes, and tries to quit once answering No and once Yes. Each step is checked through the
 * SafeArea tree printed after it.
 */
using System.Linq;
using Xunit;

public class PauseMenuTests
{
	[Fact]
	public void TheBuildersPauseMenuGoesToTheOptionsAndBackAndAsksBeforeQuitting()
	{
		using (GameRun game = new GameRun())
		{
			// Each "tree Canvas/SafeArea" command prints one screen, and there are seven in order.
			// They show the pause menu, options, the pause menu again, the builder, the quit
			// question, the pause menu after No, and the main menu after Yes.
			string output = game.Play(LevelEditorTests.NewMap.Concat(new[]
			{
				"press OpenPauseMenu", "tree Canvas/SafeArea",
				"click OptionsButton", "tree Canvas/SafeArea", "click Collector/BackButton", "tree Canvas/SafeArea",
				"click ContinueButton", "wait 1", "tree Canvas/SafeArea",
				"click MenuButton", "click QuitButton", "tree Canvas/SafeArea", "click 2Buttons/No_Btn", "tree Canvas/SafeArea",
				"click QuitButton", "click 2Buttons/Yes_Btn", "wait 2", "tree Canvas/SafeArea"
			}).ToArray());
			// The output is split into the text of each SafeArea tree, so screens[i] is the screen
			// after the i-th tree command.
			string[] screens = LevelEditorTests.Trees(output, "SafeArea");

			// Seven screens match the seven tree commands; a missing or extra tree would shift
			// every index below.
			Assert.Equal(7, screens.Length);
			Assert.Contains("IngamePauseUIWindow(Clone): IngamePauseUIWindow", screens[0]);
			Assert.Contains("CreateNewMapButton", screens[0]);
			Assert.Contains("SaveGameButton", screens[0]);
			Assert.DoesNotContain("ChooseMap", screens[0]);
			Assert.DoesNotContain("LevelBuilderUI", screens[0]);
			Assert.Contains("GeneralOptionsWindow(Clone)", screens[1]);
			Assert.Contains("IngamePauseUIWindow(Clone)", screens[2]);
			Assert.Contains("LevelBuilderUI(Clone): LevelBuilderUIWindow", screens[3]);
			Assert.DoesNotContain("IngamePauseUIWindow", screens[3]);
			// Quitting the builder from the pause menu asks first, and No (screen 5) goes back to
			// the pause menu.
			Assert.Contains("ConfirmationText: TextMeshProUGUI \"Unsaved changes will be lost. Return to the main menu?\"", screens[4]);
			Assert.Contains("IngamePauseUIWindow(Clone)", screens[5]);
			Assert.DoesNotContain("ConfirmationWindow", screens[5]);
			Assert.Contains("MainMenuWindow(Clone): MainMenuUIWindow", screens[6]);
			Assert.DoesNotContain("IngamePauseUIWindow", screens[6]);
		}
	}
}
