using Xunit;

public class OptionsTests
{
	[Fact]
	public void TheLanguageAndTheMusicAreSavedAndAppliedAtTheNextStart()
	{
		using (GameRun game = new GameRun())
		{
			string first = game.Play("wait 6", "click Continue_Btn", "click OptionsButton", "choose LanguagesDropDown 1", "tree KeybindingsButton",
				"click SoundButton", "click MusicToggle", "tree MusicToggle");

			Assert.Contains("TextMeshProUGUI \"Tastenbelegung ändern\"", first);
			Assert.Contains("MusicToggle [selected]: Toggle off", first);

			string second = game.Play("wait 6", "tree OptionsButton", "click OptionsButton", "tree LanguagesDropDown", "click SoundButton", "tree Sound");

			Assert.Contains("TextMeshProUGUI \"Optionen\"", second);
			Assert.Contains("Dropdown 1 \"Deutsch\"", second);
			Assert.Contains("MusicToggle: Toggle off", second);
			Assert.Contains("MasterSoundToggle [selected]: Toggle on", second);
		}
	}
}
