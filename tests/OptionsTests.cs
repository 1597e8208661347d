/*
 * Checks that a language and a music volume chosen in the options survive a restart: the first
 * Play sets them and the second Play, on the same run, finds them applied.
 */
using Xunit;

public class OptionsTests
{
	[Fact]
	public void TheLanguageAndTheMusicVolumeAreSavedAndAppliedAtTheNextStart()
	{
		using (GameRun game = new GameRun())
		{
			// Dropdown index 1 switches the menus to German, and the slider is set to 80 before
			// the GameManager tree records the theme's volume.
			string first = game.Play("wait 6", "click Continue_Btn", "click OptionsButton", "choose LanguagesDropDown 1", "tree KeybindingsButton",
				"click SoundButton", "choose MusicSlider 80", "tree GameManager");

			Assert.Contains("TextMeshProUGUI \"Tastenbelegung ändern\"", first);
			Assert.Contains("AudioSource \"MenuTheme\" playing volume 0.4", first);

			// No Continue_Btn click is needed this time; the rest reads the language, slider and
			// volume back after the restart.
			string second = game.Play("wait 6", "tree OptionsButton", "click OptionsButton", "tree LanguagesDropDown", "click SoundButton", "tree Sound", "tree GameManager");

			Assert.Contains("TextMeshProUGUI \"Optionen\"", second);
			Assert.Contains("Dropdown 1 \"Deutsch\"", second);
			Assert.Contains("MusicSlider: Slider 80", second);
			// The theme's volume is expected to be 0.4 both before and after the restart.
			Assert.Contains("AudioSource \"MenuTheme\" playing volume 0.4", second);
		}
	}
}
