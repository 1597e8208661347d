using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Every window rests on UIWindow: its OpenWindow only instantiates it, Unity's Start then opens it (once);
// Close destroys it; the button helpers switch a button's controller prompts.
public class UIWindowTests
{
	class PromptWindow : UIWindow
	{
		public int TimesOpened;

		public override void Open()
		{
			base.Open();
			TimesOpened++;
		}

		public void ShowPrompts(Button button, string platform)
		{
			switch (platform)
			{
				case "XBOX":
					EnableXboxButton(button);
					break;
				case "PS4":
					EnablePSButton(button);
					break;
				case "Switch":
					EnableSwitchButton(button);
					break;
				default:
					DisableButtons(button);
					break;
			}
		}
	}

	static Button ButtonWithPrompts()
	{
		Button button = new GameObject("BackButton").AddComponent<Button>();
		foreach (string prompt in new[] { "XBOX", "PS4", "Switch" })
		{
			new GameObject(prompt).transform.SetParent(button.transform);
		}
		return button;
	}

	static string ShownPrompts(Button button)
	{
		string shown = "";
		foreach (Transform prompt in button.transform)
		{
			shown += prompt.gameObject.activeSelf ? prompt.name : "";
		}
		return shown;
	}

	[Fact]
	public void AWindowOpensOnItsFirstFrameAndClosesByBeingDestroyed()
	{
		PromptWindow window = new GameObject("Window").AddComponent<PromptWindow>();
		Assert.Equal(0, window.TimesOpened);

		Engine.Frame();
		Engine.Frame();
		Assert.Equal(1, window.TimesOpened);
		Assert.Same(window, UIWindow.ActiveUIWindow);

		window.Close();
		Engine.Frame();
		Assert.True(window == null);
	}

	[Fact]
	public void TheButtonHelpersShowOnlyTheControllersPrompt()
	{
		PromptWindow window = new GameObject("Window").AddComponent<PromptWindow>();
		Button button = ButtonWithPrompts();

		window.ShowPrompts(button, "XBOX");
		Assert.Equal("XBOX", ShownPrompts(button));
		window.ShowPrompts(button, "PS4");
		Assert.Equal("PS4", ShownPrompts(button));
		window.ShowPrompts(button, "Switch");
		Assert.Equal("Switch", ShownPrompts(button));
		window.ShowPrompts(button, "none");
		Assert.Equal("", ShownPrompts(button));

		Object.DestroyImmediate(window.gameObject);
		Object.DestroyImmediate(button.gameObject);
	}
}
