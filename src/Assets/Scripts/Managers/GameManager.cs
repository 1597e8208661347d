/*
 * Boots and coordinates the whole game from one persistent object. On its first Awake it becomes
 * the shared Instance, counts launches and runs LoadAllAssets, which in a fixed order builds the
 * UI canvas, camera, input components, Rewired controllers, event system, DLC, sound and options,
 * then opens the main menu. After that, the coroutines StartPlayMode, StartEditorMode and
 * StartRemoteSaveVerification move the game between main menu, editor and play by opening and
 * closing windows and writing shared static and instance state such as the current level, the mode
 * flags and the online state. Static helpers build input, confirmation and error dialogs from
 * prefabs, keep each in a static slot so a newer dialog of the same kind replaces the older one,
 * and select a default control after a short delay. Update marks when a pointer or a modal dialog
 * should block editor input and runs timed autosaves in create mode, while the connection checks
 * query a server and sign the player in on success.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The most important script in the game, here all important variables are saved.</summary>
public class GameManager : MonoBehaviour
{
	// Reference to Rewired Player
	public Rewired.Player RewiredPlayer;

	// public static bool that becomes true if game focus changes
	public static bool GameIsFocussed
	{
		// Only OnApplicationFocus in this class writes this value, because the setter is private.
		get;
		private set;
	}

	/// <summary>
	/// StartRemoteSaveVerification indexes this list with (int)LevelBuilderSettings.LastColor, so
	/// it needs an entry for every TimePeriodeColor value that LastColor can hold.
	/// </summary>
	public List<Color> BackgroundColors;

	/// <summary>
	/// Holds the level builder choices that should carry over between editor sessions. It is a
	/// struct, so copying LevelBuilderSettings into a local variable and changing that copy leaves
	/// the static field unchanged; assign through GameManager.LevelBuilderSettings directly.
	/// </summary>
	public struct LastLevelBuilderOptions
	{
		public Category LastCategory;
		public TimePeriode LastTimePeriode;
		public bool GridEnabled;
		public bool ObjectivesVisible;
		public TimePeriodeColor LastColor;
	}

	/// <summary>
	/// Defaults used until the editor writes its own choices back into this static field.
	/// </summary>
	public static LastLevelBuilderOptions LevelBuilderSettings = new LastLevelBuilderOptions
	{
		LastCategory = Category.Structures,
		LastTimePeriode = TimePeriode.Prehistory,
		GridEnabled = true,
		ObjectivesVisible = false,
		LastColor = TimePeriodeColor.Color1
	};

	/// <summary> **This makes sure there is only one GameManager** Singleton pattern. </summary>
	public static GameManager Instance;

	/// <summary>
	/// Update only autosaves while this is CreateMode, and OpenMenu picks between the OpenMenu and
	/// OpenPauseMenu delegates depending on whether this is MainMenu.
	/// </summary>
	public static CurrentState CurrentMode = CurrentState.MainMenu;

	/// <summary>
	/// Read at the end of LoadAllAssets to decide whether LevelEditorSaveLoad.FirstTimeOpen runs;
	/// this class never changes it.
	/// </summary>
	public static bool FIRST_TIME_OPEN = true;

	/// <summary> This is the reference to the Inputmanager: This is what contains all methods used for the player's input to be done. All the players input call methods of the PlayerInput</summary>
	public PlayerInput PlayerInputComponent;

	/// <summary>
	/// Added as a component by LoadAllAssets; StartPlayMode switches it into play mode and
	/// OpenEditorMode into creation mode.
	/// </summary>
	public LevelEditorPlayer EditorPlayer;

	/// <summary> This value is set to true if there is a playerInput object in the scene, if not in the editor and crash is rather likely.</summary>
	public bool HasPlayerInput;

	/// <summary> This is a shortcut information, it's set to true when the game is in edit mode and has gone through the pre-animation of this mode, if the state is false, the game is in set-up mode, or a cutscene </summary>
	public bool IsInPlayMode;

	/// <summary> This is a shortcut for ending the level, if it's set to true the level has ended and the last star has been triggered. </summary>
	public bool IsPlaying;

	/// <summary> This is a shortcut the states if the player is online </summary>
	public bool CanSaveRemote;

	// General information about the current level being played
	public string CurrentLevelName;
	/// <summary>
	/// Null when the editor opens without a named level (see OpenEditorMode), and StartNextMap
	/// returns early in that case.
	/// </summary>
	public LevelData CurrentLevelData;
	/// <summary>
	/// Null whenever StartPlayMode cannot match the map against a LevelCollection entry, so readers
	/// must allow for a missing translation.
	/// </summary>
	public string CurrentLevelNameTranslated;

	/// <summary> This shows if the game is set on pause, and thus shows the pause menu </summary>
	public static bool IsInMenu;

	/// <summary> This is a bool that shows if the player is hovering over any UI object relating to the level editor</summary>
	public static bool HoveringOverUI;

	/// <summary> Represents if the creationMode/Playmode is currently in a player section</summary>
	public static bool IsInMainMenu;

	public static float TimeUntilNextSave { get; set; } = 0;

	/// <summary> This is the xbox instance used for syncing objects, to use this you most run the code in a try-catch block</summary>
	public XboxClass XboxInstance;

	/// <summary> This shows if the player is saving at the moment, so we know not to disable the controller, because it's already disabled by the cloud controller </summary>
	public bool IsSavingRemote;

	public string FolderLocation;

	/// <summary> This value is a reference to the InputManager </summary>
	public GameObject InputManager;

	/// <summary>
	/// Assigned partway through LoadAllAssets; DisableMenu and EnableMenu dereference it, so they
	/// need the canvas to have been created first.
	/// </summary>
	private GameObject _canvas;
	public const float TIME_BETWEEN_SAVES = 360;
	//This theoretically can let the main UI be disabled just about anywhere but make sure it's enabled  again somewhere.
	//Just DON'T Destroy it, all the UI relies on it.

	public int AmountOfLaunches { get; private set; }

	/// <summary>
	/// Created lazily by StartMainMenuScene; StartRemoteSaveVerification calls ChangeColorPlay on
	/// it, so the main menu scene has to have been started before publishing.
	/// </summary>
	public DrawingCanvas CanvasPanel;

	public AndroidPlatform CurrentAndroidPlatform { get; private set; }

	/// <summary>
	/// Null until LoadAllAssets finishes loading UI/IconData, and also null if that resource is not
	/// a LevelEditorIconData, because the as cast yields null.
	/// </summary>
	public LevelEditorIconData IconData;

	/// <summary>
	/// Set to true when LoadAllAssets begins and back to false on its last line.
	/// </summary>
	public static bool LoadingAllAssets { get; private set; } = false;

	public bool ShowContinueOnlyAtEndOfLevel
	{
		get
		{
			// Reads the option on every access, so a change in the options takes effect
			// immediately without copying the value.
			return OptionsSaveLoad.Options.ContinueAtEnd;
		}
	}

	/// <summary>
	/// Adds up the completed objectives of every level in the collection, looking each one up by
	/// its DisplayName. For example, levels with 3 and 2 completed objectives give 5. The sum is
	/// also left in the static AmountOfCompletedObjects, which is how StartPlayMode passes it on
	/// even though it discards the return value.
	/// </summary>
	public int GetAmountOfCompletedObjectives(LevelData levelData)
	{
		// Resetting first stops repeated calls from adding on to the previous total; the field
		// also reads 0 when the early return below is taken.
		AmountOfCompletedObjects = 0;
		// Unity's object truth test treats both a null and a destroyed asset as false.
		if (!levelData)
		{
			return 0;
		}
		for (int i = 0; i < levelData.LevelCollection.Count; i++)
		{
			LevelData.LevelTypeData data = levelData.LevelCollection[i];
			AmountOfCompletedObjects += ObjectivesSaveLoad.CollectCompletedObjectives(data.DisplayName).Count;
		}
		return AmountOfCompletedObjects;
	}

	public delegate void OnlineStateChanged(bool State);
	public OnlineStateChanged OnOnlineStateChanged { get; set; }
	/// <summary>
	/// Both states start Offline. The connection checks write CurrentNetworkState, and they treat
	/// CurrentOnlineState being Online as a sign-in that has already happened;
	/// StartRemoteSaveVerification reads CurrentOnlineState to decide whether publishing can
	/// continue.
	/// </summary>
	public OnlineState CurrentOnlineState = OnlineState.Offline;
	public OnlineState CurrentNetworkState = OnlineState.Offline;

	/// <summary>
	/// Keeps one manager alive. A later copy destroys its whole GameObject, while the first one
	/// stores itself in Instance before starting LoadAllAssets, so code reached during loading can
	/// already use Instance. DontDestroyOnLoad is only applied near the end of LoadAllAssets.
	/// </summary>
	protected virtual void Awake()
	{
		if (Instance)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
			StartCoroutine(LoadAllAssets());
			// Launch counter kept in PlayerPrefs: on a first launch the stored 0 becomes 1 and is
			// written back, and every later Awake of the first manager adds one.
			AmountOfLaunches = PlayerPrefs.GetInt("Launches", 0);
			AmountOfLaunches++;
			PlayerPrefs.SetInt("Launches", AmountOfLaunches);
			IsInMainMenu = true;
		}
	}

	/// <summary>
	/// Runs as one coroutine, so each step sees the results of the earlier ones: canvas, then
	/// camera, input components, the input prefab and Rewired controllers, event system, DLC,
	/// loading screen, achievements, the BWF prefab, icon data, player object, sound and options.
	/// Only after the Steam check does it keep this object across scenes and open the main menu.
	/// </summary>
	public IEnumerator LoadAllAssets()
	{
		LoadingAllAssets = true;

		// Each asynchronous load is polled once per frame until isDone, which keeps the frame loop
		// running while the resource loads.
		ResourceRequest asyncHandle = Resources.LoadAsync("UI/UIUtilities/Canvas");
		while (!asyncHandle.isDone)
		{
			yield return null;
		}
		_canvas = Instantiate(asyncHandle.asset) as GameObject;

		// Instantiate adds a "(Clone)" suffix, so the name is reset because the dialog helpers
		// look the canvas up with GameObject.Find("Canvas/SafeArea").
		_canvas.name = "Canvas";
		Debug.LogFormat("{0} Created the canvas", Time.time);
		// Keeps the canvas alive across scene loads, since every UI window and dialog is parented
		// under it.
		DontDestroyOnLoad(_canvas);

		GameObject newCamera = Instantiate(Resources.Load("SceneUtilities/MainCamera")) as GameObject;
		newCamera.name = "MainCamera";
		Debug.LogFormat("{0}Created the camera", Time.time);

		//Set up the player input
		PlayerInputComponent = gameObject.AddComponent<PlayerInput>();
		EditorPlayer = gameObject.AddComponent<LevelEditorPlayer>();
		PlayerInputComponent.OpenMenu += ToggleIngamePauseUIWindow;
		PlayerInputComponent.OpenPauseMenu += ToggleIngamePauseUIWindow;
		Debug.LogFormat("{0}Set up the player input component", Time.time);

		//Set up the InputManager
		InputManager = Instantiate(Resources.Load("SceneUtilities/RewiredPlayerInput")) as GameObject;
		// Parenting the input object under this manager lets it share the DontDestroyOnLoad
		// applied to this object at the end of loading.
		InputManager.transform.SetParent(gameObject.transform);
		Debug.LogFormat("{0}Loaded InputManager", Time.time);

		// Unity's implicit bool conversion stores whether the component was actually added.
		HasPlayerInput = PlayerInputComponent;

		// Uses the first Rewired player and assigns keyboard 0, mouse 0 and joystick 0 to it; the
		// true argument removes each controller from any other player. These calls come after the
		// input prefab has been instantiated.
		RewiredPlayer = ReInput.players.Players[0];
		RewiredPlayer.controllers.AddController(ReInput.controllers.GetController(ControllerType.Keyboard, 0), true);
		RewiredPlayer.controllers.AddController(ReInput.controllers.GetController(ControllerType.Mouse, 0), true);
		RewiredPlayer.controllers.AddController(ReInput.controllers.GetController(ControllerType.Joystick, 0), true);

		Debug.LogFormat("{0}Set up rewired", Time.time);
		// Set up the event system
		asyncHandle = Resources.LoadAsync("UI/UIUtilities/EventSystem");
		while (!asyncHandle.isDone)
		{
			yield return null;
		}
		// The EventSystem is kept across scenes as well, because the selection coroutines and
		// CheckIfOverUI read EventSystem.current.
		DontDestroyOnLoad(Instantiate(asyncHandle.asset) as GameObject);

		Debug.LogFormat("{0} Created the EventSystem", Time.time);

		// Yielding the DLC routine makes this coroutine wait until it finishes before the loading
		// screen opens.
		yield return DLCManager.LoadDLC();
		LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTranslation("InGame/LOADING_MAIN_MENU"), false);

		// Add The achievement manager if this is steam
		gameObject.AddComponent<AchievementManager>();

		asyncHandle = Resources.LoadAsync("SceneUtilities/BWF");
		while (!asyncHandle.isDone)
		{
			yield return null;
		}
		// The instance is not stored; the prefab is only brought into the scene.
		Instantiate(asyncHandle.asset);
		Debug.LogFormat("{0} Loaded the BWF", Time.time);

		asyncHandle = Resources.LoadAsync("UI/IconData");
		while (!asyncHandle.isDone)
		{
			yield return null;
		}
		IconData = asyncHandle.asset as LevelEditorIconData;
		Debug.LogFormat("{0} Loaded the IconData", Time.time);

		// This Player is a component type added to a new object, not the Rewired.Player held in
		// RewiredPlayer.
		GameObject player = new GameObject();
		player.AddComponent<Player>();
		player.name = "Player";

		gameObject.AddComponent<SoundManager>();
		// Options are loaded before background music starts, and the music only starts if a
		// SoundManager instance exists.
		yield return OptionsSaveLoad.LoadOptions();

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(true);
		}

		yield return null;

		// Without an initialized Steam connection the game quits. yield break also stops the rest
		// of the setup in the Unity editor, where Application.Quit has no effect.
		if (!SteamManager.Initialized)
		{
			Application.Quit();
			yield break;
		}

		DontDestroyOnLoad(gameObject);

		// Ends setup by opening the main menu, which also starts the main menu scene through
		// StartMainMenuScene.
		ToggleMainMenu();
		if (FIRST_TIME_OPEN) StartCoroutine(LevelEditorSaveLoad.FirstTimeOpen());
		LoadingAllAssets = false;
	}

	/// <summary>
	/// Disables raycasting on the main canvas, so its UI stays visible but ignores pointer clicks
	/// until EnableMenu is called.
	/// </summary>
	public void DisableMenu()
	{
		_canvas.GetComponent<GraphicRaycaster>().enabled = false;
	}

	public void EnableMenu()
	{
		_canvas.GetComponent<GraphicRaycaster>().enabled = true;
	}

	/// <summary>
	/// Fills DBManager with the Steam persona name and Steam ID, then runs CheckInternetConnection,
	/// which may sign the player in. If Steam is not initialized it shows an error window whose OK
	/// button quits the game and stops there.
	/// </summary>
	public IEnumerator ConnectOnline(bool CloseLoadingScreen = true)
	{
		LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTranslation("InGame/LOADING_CHECKING_ONLINE_CONNECTION"), false);
		yield return null;
		Debug.Log("Starting attempt to verify online connection");

		if (SteamManager.Initialized)
		{
			string SteamUsername = SteamFriends.GetPersonaName();

			// The Steam ID, turned into a string, becomes the player's unique ID for DBManager.
			DBManager.UniqueID = SteamUser.GetSteamID().ToString();
			DBManager.Console = 0;
			DBManager.UserName = SteamUsername;
		}
		else
		{
			CreateErrorWindow(() => Application.Quit(), "A connection to steam could not be made, the game will shut down", "Unable to connect to steam", false, true);
			//if we are stuck at the start, we don't want to be able to exit that so kill the application
			yield break;
		}

		yield return CheckInternetConnection();
		Debug.Log("Completed online verification attempt with result: " + CurrentNetworkState.ToString());
	}

	/// <summary>
	/// Returns to the main menu scene. It creates the drawing canvas once and reuses it on later
	/// calls, hides its grid, starts the scene load without waiting for it, resets the camera and
	/// randomizes the start times of shared animations so they do not run in step. Because the load
	/// is not awaited, the lines after it run in the same frame.
	/// </summary>
	public void StartMainMenuScene(bool openMainmenu = true, bool closeLoadingScreen = true)
	{
		if (CanvasPanel == null)
		{
			CanvasPanel = Instantiate(Resources.Load<DrawingCanvas>("UI/UIUtilities/DrawingCanvasLarge"));
		}
		// transform.Find only searches direct children, so the prefab needs a child named Grid at
		// its top level.
		CanvasPanel.transform.Find("Grid").gameObject.SetActive(false);
		StartCoroutine(LevelEditorSaveLoad.LoadMainMenuScene(closeLoadingScreen, true));
		if (openMainmenu)
		{
			MainMenuUIWindow.OpenWindow();
		}
		IsInMainMenu = true;
		// Also reset the camera position
		CameraMovement.Instance.SetCameraPosition(new Vector3(-3.0276f, -2.726f, -10), true);
		// The zoom is reset together with the position so the menu always starts from the same
		// view.
		Camera.main.orthographicSize = 5.5f;

		// Reset all synchronised animations
		foreach (UniqueIdentificationComponent uniqueObject in UniqueIdentificationComponent.AllUniqueObjects)
		{
			AnimationHandler animationHandler = uniqueObject.GetComponent<AnimationHandler>();
			if (animationHandler)
			{
				animationHandler.SetRandomAnimStartTime();
			}
		}

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(false);
		}
	}

	public void Start()
	{
	}

	private void OnApplicationQuit()
	{
		// The null-conditional call skips ending the session when no analytics instance exists.
		HiddenAnalytics.Instance?.EndSession();
	}

	/// <summary> This calls a raycast from the mouse pointer, checks if the user is hovering over a UI object related to the level editor that doesn't update over the level directly.</summary>
	private void Update()
	{
		CheckIfOverUI();

		// Autosave only runs in create mode and outside menus. _nextAutoSaveTime starts at 0, so
		// unless ResetAutoSaveTimer is called first, the first frame in create mode saves at once.
		// For example, entering create mode at 50 s saves then and again at 350 s.
		if (OptionsSaveLoad.Options.EnableAutoSave && !IsInMainMenu && !IsInMenu && CurrentMode == CurrentState.CreateMode && _nextAutoSaveTime < Time.time)
		{
			_nextAutoSaveTime = Time.time + TIME_BETWEEN_AUTO_SAVES;
			LevelEditorSaveLoad.SaveLevel(Application.persistentDataPath + "/SaveFiles/Maps", "AutoSave");
		}
	}

	/// <summary>
	/// Moves the next autosave a full interval away; calling it at 120 s moves the save to 420 s.
	/// </summary>
	public void ResetAutoSaveTimer()
	{
		_nextAutoSaveTime = Time.time + TIME_BETWEEN_AUTO_SAVES;
	}

	/// <summary>
	/// Detects focus change
	/// </summary>
	/// <param name="hasFocus">Indicates whether the game currently has focus</param>
	private void OnApplicationFocus(bool hasFocus)
	{
		GameIsFocussed = hasFocus;
	}

	/// <summary>
	/// Shows a text input dialog and replaces any previous one. The caller receives every edit
	/// through MethodeToCallInput, and the pre-filled text is set before that listener is attached,
	/// so it does not trigger the callback. The OK button first runs the built-in close step, then
	/// the caller's action.
	/// </summary>
	public static void CreateInputWindow(UnityEngine.Events.UnityAction<string> MethodeToCallInput, UnityEngine.Events.UnityAction methodeToCallOkButton, string currentText, string title)
	{
		if (InputWindow != null)
		{
			// Destroying the previous dialog keeps at most one input window held in the static
			// slot.
			Destroy(InputWindow);
		}
		// Stops any camera movement in progress so the view does not drift while the dialog is
		// open; both delegates are checked because either may have no subscribers.
		if (Instance != null && Instance.PlayerInputComponent != null && Instance.PlayerInputComponent.CameraStopMoveHorizontal != null && Instance.PlayerInputComponent.CameraStopMoveVertical != null)
		{
			Instance.PlayerInputComponent.CameraStopMoveHorizontal();
			Instance.PlayerInputComponent.CameraStopMoveVertical();
		}
		// GameObject.Find returns null if Canvas/SafeArea is missing, and reading .transform then
		// throws, so this needs LoadAllAssets to have created and renamed the canvas.
		GameObject newInputWindow = Instantiate(Resources.Load<GameObject>("UI/UIWindows/InputWindow"), GameObject.Find("Canvas/SafeArea").transform);
		StaticFunctions.FindDeepChild(newInputWindow.transform, "Title").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + title);
		StaticFunctions.FindDeepChild(newInputWindow.transform, "InputField").GetComponent<InputField>().text = currentText;
		StaticFunctions.FindDeepChild(newInputWindow.transform, "OK_Btn").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Instance.PlayButtonClickSound();
			// The window is only destroyed at the end of the frame, so methodeToCallOkButton,
			// which runs after this listener, can still read the input field.
			Destroy(InputWindow);
		});
		StaticFunctions.FindDeepChild(newInputWindow.transform, "OK_Btn").GetComponent<Button>().onClick.AddListener(methodeToCallOkButton);
		StaticFunctions.FindDeepChild(newInputWindow.transform, "OK_Btn").GetComponent<Button>().onClick.AddListener(Instance.PlayButtonClickSound);
		StaticFunctions.FindDeepChild(newInputWindow.transform, "InputField").GetComponent<InputField>().onValueChanged.AddListener(MethodeToCallInput);
		// Selection is applied after a delay instead of at once; see lateSetSelection.
		Instance.StartCoroutine(lateSetSelection(newInputWindow));
		PlayerInput.StartMenuBehaviorController = true;
		InputWindow = newInputWindow;
	}

	/// <summary>
	/// Waits one frame and then 0.2 s, then selects the InputButton for controller users or the
	/// InputField for mouse and keyboard users. If the child is missing, the null-conditional chain
	/// passes null, which clears the current selection.
	/// </summary>
	public static IEnumerator lateSetSelection(GameObject newInputWindow)
	{
		yield return null;
		yield return new WaitForSeconds(0.2f);
		if (PlayerInput.UsingController)
		{
			EventSystem.current.SetSelectedGameObject(StaticFunctions.FindDeepChild(newInputWindow.transform, "InputButton")?.GetComponent<Button>()?.gameObject);
		}
		else
		{
			EventSystem.current.SetSelectedGameObject(StaticFunctions.FindDeepChild(newInputWindow.transform, "InputField")?.GetComponent<InputField>()?.gameObject);
		}
	}

	/// <summary>
	/// Three-button confirmation (No, OK, Yes) built from the shared ConfirmationWindow prefab by
	/// showing only its 3Buttons group. The translate flag only affects the three button labels;
	/// the body text is always looked up under the InGame/ prefix. Each button runs the caller's
	/// action first and then a built-in listener that plays the click sound, returns the builder to
	/// free mode and destroys the window.
	/// </summary>
	public static void CreateConfirmationWindow(UnityEngine.Events.UnityAction NoMethodToCall, UnityEngine.Events.UnityAction OkMethodToCall, UnityEngine.Events.UnityAction YesMethodToCall, string text, string Title, bool showClear = false, string noText = "NO", string okText = "OK", string yesText = "YES", bool translate = true)
	{
		// An open loading screen is closed so it cannot sit on top of the dialog.
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		if (translate)
		{
			noText = LocalizationManager.GetTranslation("InGame/" + noText);
			okText = LocalizationManager.GetTranslation("InGame/" + okText);
			yesText = LocalizationManager.GetTranslation("InGame/" + yesText);
		}
		// Replacing the previous confirmation keeps the static slot pointing at a single window.
		if (ConfirmationWindow != null)
		{
			Destroy(ConfirmationWindow);
		}
		if (Instance != null && Instance.PlayerInputComponent != null && Instance.PlayerInputComponent.CameraStopMoveHorizontal != null && Instance.PlayerInputComponent.CameraStopMoveVertical != null)
		{
			Instance.PlayerInputComponent.CameraStopMoveHorizontal();
			Instance.PlayerInputComponent.CameraStopMoveVertical();
		}
		GameObject ConfirmWindow = Instantiate(Resources.Load<GameObject>("UI/UIWindows/ConfirmationWindow"), GameObject.Find("Canvas/SafeArea").transform);
		GameObject ButtonHolder = ConfirmWindow.transform.Find("3Buttons").gameObject;
		ButtonHolder.SetActive(true);

		ConfirmWindow.transform.Find("2Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("1Button").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("4Buttons").gameObject.SetActive(false);
		// The title is hidden when showClear is set or the title is empty; for example, showClear
		// false with Title "X" shows the translation of InGame/X.
		if (!showClear && !(Title == ""))
		{
			ConfirmWindow.transform.Find("TitleImage").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + Title);
		}
		else
		{
			ConfirmWindow.transform.Find("TitleImage").gameObject.SetActive(false);
		}
		// UI_EndMap is only visible for the showClear variant.
		ConfirmWindow.transform.Find("UI_EndMap").gameObject.SetActive(showClear);

		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(NoMethodToCall);
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(Instance.PlayButtonClickSound);
		ButtonHolder.transform.Find("No_Btn").GetComponentInChildren<TextMeshProUGUI>().text = noText;
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(() => {
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Instance.PlayButtonClickSound();
			Destroy(ConfirmWindow);
		});
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(OkMethodToCall);
		ButtonHolder.transform.Find("OK_Btn").GetComponentInChildren<TextMeshProUGUI>().text = okText;
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(YesMethodToCall);
		ButtonHolder.transform.Find("Yes_Btn").GetComponentInChildren<TextMeshProUGUI>().text = yesText;
		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ConfirmWindow.transform.Find("ConfirmationText").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + text);
		// OK gets focus now and again after a delay through lateSetButtonSelected.
		EventSystem.current.SetSelectedGameObject(ButtonHolder.transform.Find("OK_Btn").gameObject);

		Instance.StartCoroutine(lateSetButtonSelected(ButtonHolder.transform.Find("OK_Btn").gameObject));
		PlayerInput.StartMenuBehaviorController = true;
		ConfirmationWindow = ConfirmWindow;
	}

	/// <summary>
	/// Two-button (Yes, No) version. Its parameters put the Yes action first, while the
	/// three-button overload starts with No, so callers have to match the order to the overload
	/// they mean; three actions select the other overload. Focus starts on Yes.
	/// </summary>
	public static void CreateConfirmationWindow(UnityEngine.Events.UnityAction YesMethodToCall, UnityEngine.Events.UnityAction NoMethodToCall, string text, string Title, bool showClear=false, string yesText="YES", string noText="NO", bool translate=true)
	{
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		if (translate)
		{
			noText = LocalizationManager.GetTranslation("InGame/" + noText);
			yesText = LocalizationManager.GetTranslation("InGame/" + yesText);
		}
		PlayerInput.StartMenuBehaviorController = true;
		if (ConfirmationWindow != null)
		{
			Destroy(ConfirmationWindow);
		}
		if (Instance != null && Instance.PlayerInputComponent != null && Instance.PlayerInputComponent.CameraStopMoveHorizontal != null && Instance.PlayerInputComponent.CameraStopMoveVertical != null)
		{
			Instance.PlayerInputComponent.CameraStopMoveHorizontal();
			Instance.PlayerInputComponent.CameraStopMoveVertical();
		}
		GameObject ConfirmWindow = Instantiate(Resources.Load<GameObject>("UI/UIWindows/ConfirmationWindow"), GameObject.Find("Canvas/SafeArea").transform);
		GameObject ButtonHolder = ConfirmWindow.transform.Find("2Buttons").gameObject;
		if (!showClear && !(Title == ""))
		{
			ConfirmWindow.transform.Find("TitleImage").GetComponentInChildren<TextMeshProUGUI>().text =  LocalizationManager.GetTranslation("InGame/" + Title);
		}
		else
		{
			ConfirmWindow.transform.Find("TitleImage").gameObject.SetActive(false);
		}
		// Only the 2Buttons group stays active; every other button layout in the prefab is hidden.
		ButtonHolder.SetActive(true);
		ConfirmWindow.transform.Find("3Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("1Button").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("4Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("UI_EndMap").gameObject.SetActive(showClear);
		
		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(YesMethodToCall);
		ButtonHolder.transform.Find("Yes_Btn").GetComponentInChildren<TextMeshProUGUI>().text = yesText;
		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(NoMethodToCall);
		ButtonHolder.transform.Find("No_Btn").GetComponentInChildren<TextMeshProUGUI>().text = noText;
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ConfirmWindow.transform.Find("ConfirmationText").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + text);
		EventSystem.current.SetSelectedGameObject(ButtonHolder.transform.Find("Yes_Btn").gameObject);
		Instance.StartCoroutine(lateSetButtonSelected(ButtonHolder.transform.Find("Yes_Btn").gameObject));
		PlayerInput.StartMenuBehaviorController = true;
		ConfirmationWindow = ConfirmWindow;
	}

	/// <summary>
	/// Four-button variant, the three-button dialog plus a FavoriteMapButton. That button only runs
	/// LikeMethodToCall: it neither closes the window nor plays the click sound, so the dialog
	/// stays open after a like.
	/// </summary>
	public static void CreateConfirmationWindowWithLikeOption(UnityEngine.Events.UnityAction NoMethodToCall, UnityEngine.Events.UnityAction OkMethodToCall, UnityEngine.Events.UnityAction YesMethodToCall, UnityEngine.Events.UnityAction LikeMethodToCall, string text, string Title, bool showClear = false, string noText = "NO", string okText = "OK", string yesText = "YES", bool translate=true)
	{
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		if (Instance != null && Instance.PlayerInputComponent != null && Instance.PlayerInputComponent.CameraStopMoveHorizontal != null && Instance.PlayerInputComponent.CameraStopMoveVertical != null)
		{
			Instance.PlayerInputComponent.CameraStopMoveHorizontal();
			Instance.PlayerInputComponent.CameraStopMoveVertical();
		}
		if (translate)
		{
			noText = LocalizationManager.GetTranslation("InGame/" + noText);
			okText = LocalizationManager.GetTranslation("InGame/" + okText);
			yesText = LocalizationManager.GetTranslation("InGame/" + yesText);
		}
		PlayerInput.StartMenuBehaviorController = true;
		if (ConfirmationWindow != null)
		{
			Destroy(ConfirmationWindow);
		}
		GameObject ConfirmWindow = Instantiate(Resources.Load<GameObject>("UI/UIWindows/ConfirmationWindow"), GameObject.Find("Canvas/SafeArea").transform);
		GameObject ButtonHolder = ConfirmWindow.transform.Find("4Buttons").gameObject;
		if (!showClear && !(Title == ""))
		{
			ConfirmWindow.transform.Find("TitleImage").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + Title);
		}
		else
		{
			ConfirmWindow.transform.Find("TitleImage").gameObject.SetActive(false);
		}
		ButtonHolder.SetActive(true);
		ConfirmWindow.transform.Find("3Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("2Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("1Button").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("UI_EndMap").gameObject.SetActive(showClear);

		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(YesMethodToCall);
		ButtonHolder.transform.Find("Yes_Btn").GetComponentInChildren<TextMeshProUGUI>().text = yesText;
		ButtonHolder.transform.Find("Yes_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(NoMethodToCall);
		ButtonHolder.transform.Find("No_Btn").GetComponentInChildren<TextMeshProUGUI>().text = noText;
		ButtonHolder.transform.Find("No_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(OkMethodToCall);
		ButtonHolder.transform.Find("OK_Btn").GetComponentInChildren<TextMeshProUGUI>().text = okText;
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(() => {
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
			Destroy(ConfirmWindow);
		});
		// The favorite button keeps the label it has in the prefab, because no text is assigned to
		// it here.
		ButtonHolder.transform.Find("FavoriteMapButton").GetComponent<Button>().onClick.AddListener(LikeMethodToCall);
		ConfirmWindow.transform.Find("ConfirmationText").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + text);
		EventSystem.current.SetSelectedGameObject(ButtonHolder.transform.Find("OK_Btn").gameObject);
		Instance.StartCoroutine(lateSetButtonSelected(ButtonHolder.transform.Find("OK_Btn").gameObject));
		PlayerInput.StartMenuBehaviorController = true;
		ConfirmationWindow = ConfirmWindow;
	}

	/// <summary>
	/// Single-button error dialog. It uses its own ErrorWindow slot, separate from
	/// ConfirmationWindow, so an error can appear over an open confirmation. The translation flag
	/// only controls the body text; a non-empty title is always translated. Focus is only set after
	/// the delay.
	/// </summary>
	public static void CreateErrorWindow(UnityEngine.Events.UnityAction OkMethodToCall, string text, string Title, bool showClear=false, bool translation = true)
	{
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		PlayerInput.StartMenuBehaviorController = true;
		if (Instance != null && Instance.PlayerInputComponent != null && Instance.PlayerInputComponent.CameraStopMoveHorizontal != null && Instance.PlayerInputComponent.CameraStopMoveVertical != null)
		{
			Instance.PlayerInputComponent.CameraStopMoveHorizontal();
			Instance.PlayerInputComponent.CameraStopMoveVertical();
		}
		if (ErrorWindow != null)
		{
			Destroy(ErrorWindow);
		}
		GameObject ConfirmWindow = Instantiate(Resources.Load<GameObject>("UI/UIWindows/ConfirmationWindow"), GameObject.Find("Canvas/SafeArea").transform);

		GameObject ButtonHolder = ConfirmWindow.transform.Find("1Button").gameObject;
		if (!showClear && !(Title == ""))
		{
			ConfirmWindow.transform.Find("TitleImage").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + Title);
		}
		else
		{
			ConfirmWindow.transform.Find("TitleImage").gameObject.SetActive(false);
		}
		ButtonHolder.SetActive(true);
		ConfirmWindow.transform.Find("4Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("3Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("2Buttons").gameObject.SetActive(false);
		ConfirmWindow.transform.Find("UI_EndMap").gameObject.SetActive(showClear);
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(OkMethodToCall);
		ButtonHolder.transform.Find("OK_Btn").GetComponent<Button>().onClick.AddListener(() => {
			// Destroy is deferred to the end of the frame, so the sound and the free-mode switch
			// after it still run.
			Destroy(ConfirmWindow);
			Instance.PlayButtonClickSound();
			if (LevelBuilderUIWindow.ActiveUIWindow != null)
			{
				LevelBuilderUIWindow.ActiveUIWindow.GoToFreeMode();
			}
		});
		if (translation)
		{
			ConfirmWindow.transform.Find("ConfirmationText").GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetTranslation("InGame/" + text);
		}
		else
		{
			ConfirmWindow.transform.Find("ConfirmationText").GetComponentInChildren<TextMeshProUGUI>().text = text;
		}
		Instance.StartCoroutine(lateSetButtonSelected(ButtonHolder.transform.Find("OK_Btn").gameObject));
		PlayerInput.StartMenuBehaviorController = true;
		ErrorWindow = ConfirmWindow;
	}

	/// <summary>
	/// Waits one frame and then 0.2 s before selecting the button. WaitForSeconds follows scaled
	/// time, so this selection waits as long as Time.timeScale is 0.
	/// </summary>
	private static IEnumerator lateSetButtonSelected(GameObject buttonToSelect)
	{
		yield return null;
		yield return new WaitForSeconds(0.2f);
		EventSystem.current.SetSelectedGameObject(buttonToSelect);
	}

	/// <summary>
	/// Each Create method destroys the object held in its slot before storing the new one. Closing
	/// a dialog destroys it without clearing the field, but Unity's overloaded == makes a destroyed
	/// object compare equal to null, so the "!= null" checks elsewhere still treat it as closed.
	/// </summary>
	public static GameObject InputWindow = null;
	public static GameObject ConfirmationWindow = null;
	public static GameObject ErrorWindow = null;

	/// <summary>
	/// Overwritten by each call to GetAmountOfCompletedObjectives.
	/// </summary>
	public static int AmountOfCompletedObjects = 0;

	/// <summary>
	/// Closes whichever of the listed window types currently has an active instance; each check is
	/// independent, so the order only decides which closes first.
	/// </summary>
	public static void CloseAllWindows()
	{
		if (CreateLevelUIWindow.ActiveUIWindow) CreateLevelUIWindow.ActiveUIWindow.Close();
		if (EditorLevelSelectionUIWindow.ActiveUIWindow) EditorLevelSelectionUIWindow.ActiveUIWindow.Close();
		if (EditorTutorialWindow.ActiveUIWindow) EditorTutorialWindow.ActiveUIWindow.Close();
		if (GeneralControllerUIWindow.ActiveUIWindow) GeneralControllerUIWindow.ActiveUIWindow.Close();
		if (GeneralOptionsUIWindow.ActiveUIWindow) GeneralOptionsUIWindow.ActiveUIWindow.Close();
		if (IngamePauseUIWindow.ActiveUIWindow) IngamePauseUIWindow.ActiveUIWindow.Close();
		if (KeybindingOptionsUIWindow.ActiveUIWindow) KeybindingOptionsUIWindow.ActiveUIWindow.Close();
		if (LevelBuilderUIWindow.ActiveUIWindow) LevelBuilderUIWindow.ActiveUIWindow.Close();
		if (LevelEditorMenuWindow.ActiveUIWindow) LevelEditorMenuWindow.ActiveUIWindow.Close();
		if (LoadUIWindow.ActiveUIWindow) LoadUIWindow.ActiveUIWindow.Close();
		if (MainMenuUIWindow.ActiveUIWindow) MainMenuUIWindow.ActiveUIWindow.Close();
		if (MapInformationUIWindow.ActiveUIWindow) MapInformationUIWindow.ActiveUIWindow.Close();
		if (MapSelectionUIWindow.ActiveUIWindow) MapSelectionUIWindow.ActiveUIWindow.Close();
		if (MyMapsUIWindow.ActiveUIWindow) MyMapsUIWindow.ActiveUIWindow.Close();
		if (OnlineMenuUIWindow.ActiveUIWindow) OnlineMenuUIWindow.ActiveUIWindow.Close();
		if (PrivacyPolicyUIWindow.ActiveUIWindow) PrivacyPolicyUIWindow.ActiveUIWindow.Close();
		if (RemoteSaveUIWindow.ActiveUIWindow) RemoteSaveUIWindow.ActiveUIWindow.Close();
		if (SaveUIWindow.ActiveUIWindow) SaveUIWindow.ActiveUIWindow.Close();
		if (SignInMenu.ActiveUIWindow) SignInMenu.ActiveUIWindow.Close();
		if (SoundOptionsUIWindow.ActiveUIWindow) SoundOptionsUIWindow.ActiveUIWindow.Close();
		if (UIWindow.ActiveUIWindow) UIWindow.ActiveUIWindow.Close();
		if (VideoOptionsUIWindow.ActiveUIWindow) VideoOptionsUIWindow.ActiveUIWindow.Close();
		if (VotingUIWindow.ActiveUIWindow) VotingUIWindow.ActiveUIWindow.Close();
	}

	/// <summary>
	/// Back and pause handler for both menu input events. It does nothing while a dialog, the
	/// voting, sign-up, loading, main menu or remote save window is open; otherwise the first open
	/// window in the else-if chain is closed and, for most, its parent window reopens. For example,
	/// video options opened from the pause menu during a level closes and reopens the pause menu.
	/// Some windows are left to handle back themselves.
	/// </summary>
	public void ToggleIngamePauseUIWindow()
	{
		// Set even when one of the early returns below is taken.
		PlayerInput.StartMenuBehaviorController = true;
		// dont error when an error message is open
		if (ErrorWindow != null || ConfirmationWindow != null || VotingUIWindow.ActiveUIWindow)
		{
			return;
		}

		if(IOSUsernameSignupUIWindow.ActiveUIWindow != null)
		{
			return;
		}

		if (LoadingScreenUIWindow.ActiveUIWindow || MainMenuUIWindow.ActiveUIWindow || RemoteSaveUIWindow.ActiveUIWindow)
		{
			return;
		}
		//prevent pause menu from popping up after publishing
		if(CreditsUIWindow.ActiveUIWindow != null)
		{
			CreditsUIWindow.ActiveUIWindow.Close();
			return;
		}

		if (EditorTutorialWindow.ActiveUIWindow != null)
		{
			EditorTutorialWindow.ActiveUIWindow.Close();
			return;
		}

		// The load window returns to the editor menu when opened from the main menu and to the
		// level builder otherwise.
		if (LoadUIWindow.ActiveUIWindow != null)
		{
			LoadUIWindow.ActiveUIWindow.Close();
			if (IsInMainMenu)
			{
				LevelEditorMenuWindow.OpenWindow();
			}
			else
			{
				LevelBuilderUIWindow.OpenWindow();
			}
		}

		else if (LevelEditorMenuWindow.ActiveUIWindow != null)
		{
			LevelEditorMenuWindow.ActiveUIWindow.Close();
			MainMenuUIWindow.OpenWindow();
		}

		else if (SaveUIWindow.ActiveUIWindow != null)
		{
			SaveUIWindow.ActiveUIWindow.Close();
			LevelBuilderUIWindow.OpenWindow();
		}

		else if (GeneralOptionsUIWindow.ActiveUIWindow != null)
		{
			GeneralOptionsUIWindow.ActiveUIWindow.Close();
			if (IsInMainMenu)
			{
				MainMenuUIWindow.OpenWindow();
			}
			else
			{
				IngamePauseUIWindow.OpenWindow();
			}
		}

		else if (VideoOptionsUIWindow.ActiveUIWindow != null)
		{
			VideoOptionsUIWindow.ActiveUIWindow.Close();
			if (IsInMainMenu)
			{
				MainMenuUIWindow.OpenWindow();
			}
			else
			{
				IngamePauseUIWindow.OpenWindow();
			}
		}

		else if (SoundOptionsUIWindow.ActiveUIWindow != null)
		{
			SoundOptionsUIWindow.ActiveUIWindow.Close();
			if (IsInMainMenu)
			{
				MainMenuUIWindow.OpenWindow();
			}
			else
			{
				IngamePauseUIWindow.OpenWindow();
			}
		}

		else if (OnlineMenuUIWindow.ActiveUIWindow != null)
		{
			return;
		}

		else if (StorySelectionUIWindow.ActiveUIWindow != null)
		{
			StorySelectionUIWindow.ActiveUIWindow.Close();
			MainMenuUIWindow.OpenWindow();
		}

		else if (MyMapsUIWindow.ActiveUIWindow != null)
		{
			return;
		}

		else if (EditorLevelSelectionUIWindow.ActiveUIWindow != null)
		{
			return;
		}

		else if (KeybindingOptionsUIWindow.ActiveUIWindow != null)
		{
			KeybindingOptionsUIWindow.ActiveUIWindow.Close();
			GeneralOptionsUIWindow.OpenWindow();
		}

		else if (GeneralControllerUIWindow.ActiveUIWindow != null)
		{
			GeneralControllerUIWindow.ActiveUIWindow.Close();
			GeneralOptionsUIWindow.OpenWindow();
		}

		else if (MapSelectionUIWindow.ActiveUIWindow != null)
		{
			MapSelectionUIWindow.ActiveUIWindow.OnBackButtonClicked();
		}

		else if (CreateLevelUIWindow.ActiveUIWindow != null)
		{
			return;
		}

		else if (IngamePauseUIWindow.ActiveUIWindow)
		{
			IngamePauseUIWindow.ActiveUIWindow.Close();
			if (IsInPlayMode)
			{
				ObjectiveUI.CreateUI();
			}
			else if (IsPlaying)
			{
				Instance.EditorPlayer.ClearSelection(null);
				// With isFreshLoad false, OpenObjectiveUI keeps level progress and skips the
				// restart and only reopens the objective UI after a frame.
				Instance.StartCoroutine(OpenObjectiveUI(false, true));
				PlayEditSwapUI.OpenWindow();
			}
			else
			{
				Instance.ShowEditorUI();
			}
		}

		else
		{
			// No other window matched, so the pause menu opens and the builder, objective and swap
			// UIs close underneath it.
			IngamePauseUIWindow.OpenWindow();
			if (LevelBuilderUIWindow.ActiveUIWindow)
			{
				LevelBuilderUIWindow.ActiveUIWindow.Close();
			}
			if (ObjectiveUI.ActiveUIWindow)
			{
				ObjectiveUI.ActiveUIWindow.Close();
			}
			if (PlayEditSwapUI.ActiveUIWindow)
			{
				PlayEditSwapUI.ActiveUIWindow.Close();
			}
		}
	}

	/// <summary>
	/// Returns to the main menu from any mode: it deselects and forgets the selected objects,
	/// closes play and editor windows, destroys the ObjectiveManager and clears the current map
	/// info before rebuilding the menu scene.
	/// </summary>
	public void ToggleMainMenu(bool closeLoadingScreen = true)
	{
		foreach (SelectedObject obj in LevelEditorPlayer.CurrentSelectedObjects)
		{
			// Destroyed entries fail this test, so they are skipped instead of being deselected.
			if (obj)
			{
				obj.DeSelect();
			}
		}

		LevelEditorPlayer.CurrentSelectedObjects.Clear();

		ObjectiveUI.ActiveUIWindow?.Close();
		IngamePauseUIWindow.ActiveUIWindow?.Close();
		IngamePauseUIWindow.ActiveUIWindow?.Close();
		if (ObjectiveManager.Instance)
		{
			Destroy(ObjectiveManager.Instance.gameObject);
		}
		PlayEditSwapUI.ActiveUIWindow?.Close();
		MyMapsUIWindow.ActiveUIWindow?.Close();
		EditorLevelSelectionUIWindow.ActiveUIWindow?.Close();
		//reset the currentmapinfo in these 2 cases so we can always see the experience bar of the map we're playing
		DBManager.CurrentMapInfo = null;

		// Passing false stops StartMainMenuScene from opening the menu, so the menu is opened
		// once, by the next line.
		StartMainMenuScene(false);
		MainMenuUIWindow.OpenWindow();
	}

	/// <summary>
	/// Enters play mode for a map. In play mode with level data, the file name is matched against
	/// the collection and CurrentLevelName becomes that entry's DisplayName, the key that
	/// StartNextMap matches on; otherwise the raw map name is stored. It then waits for the
	/// objective manager to initialize before counting completed objectives and building the
	/// objective UI.
	/// </summary>
	public IEnumerator StartPlayMode(LevelData levelData, string mapName, bool comesFromEditMode = true)
	{
		LoadingScreenUIWindow.OpenWindow("Loading", false);
		IsInMainMenu = false;

		//if we are playing a level and not switching to it, then close that window
		if (!comesFromEditMode)
		{
			if (PlayEditSwapUI.ActiveUIWindow)
			{
				PlayEditSwapUI.ActiveUIWindow.Close();
			}
		}

		Instance.EditorPlayer.SetPlayMode();
		CurrentLevelData = levelData;
		if (IsInPlayMode && levelData)
		{
			bool found = false;
			for (int i = 0; i < levelData.LevelCollection.Count; i++)
			{
				// Example: an entry with FileName "a" and DisplayName "A" turns mapName "a" into
				// CurrentLevelName "A" together with its translated name.
				if (levelData.LevelCollection[i].FileName == mapName)
				{
					found = true;
					CurrentLevelName = levelData.LevelCollection[i].DisplayName;
					CurrentLevelNameTranslated = LocalizationManager.GetTranslation("InGame/" + levelData.LevelCollection[i].TranslationKey);
					break;
				}
			}

			if (!found)
			{
				CurrentLevelName = mapName;
				CurrentLevelNameTranslated = null;
			}
		}
		else
		{
			CurrentLevelName = mapName;
			CurrentLevelNameTranslated = null;
		}

		ObjectiveManager.Spawn();
		// Waiting for Initialize makes sure the objectives exist before the completion count and
		// the UI below read them.
		yield return ObjectiveManager.Instance.Initialize();

		GetAmountOfCompletedObjectives(levelData);
		ObjectiveUI.CreateUI();

		if (LevelBuilderUIWindow.ActiveUIWindow)
		{
			LevelBuilderUIWindow.ActiveUIWindow.Close();
		}

		if (MainMenuUIWindow.ActiveUIWindow)
		{
			MainMenuUIWindow.ActiveUIWindow.Close();
		}

		//Wait a few frames for level to load
		yield return null;
		yield return null;
		yield return null;

		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(false);
		}
	}

	/// <summary>
	/// Switches to the editor: it waits for the play area to clear, opens editor mode and then
	/// moves the loading bar from 0.5 to about 0.99 over 60 frames (i = 59 gives 0.5 + 59/120)
	/// before closing it. Finally it rebuilds CurrentObjects from every SelectedObject in the
	/// scene.
	/// </summary>
	public IEnumerator StartEditorMode()
	{
		LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTranslation("InGame/LOADING_OPENING_EDITOR"), false);
		IsInMainMenu = false;

		yield return LevelEditorSaveLoad.ClearPlayAreaOverTime();

		Instance.OpenEditorMode();
		for (int i = 0; i < 60; i++)
		{
			// ActiveUIWindow is used without a check, so the loading window opened at the start
			// must stay open for all 60 frames.
			LoadingScreenUIWindow.ActiveUIWindow.SetProgress(0.5f + i / 60f / 2f);
			yield return null;
		}

		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(false);
		}
		// The old list is emptied before being replaced, so any other holder of that list object
		// also sees it empty.
		LevelEditorPlayer.CurrentObjects.Clear();

		LevelEditorPlayer.CurrentObjects = FindObjectsOfType<SelectedObject>().ToList();
	}

	/// <summary>
	/// Sets up editor state without waiting. Undo and redo history is cleared first, a null level
	/// name becomes an empty string with no level data, then the builder window opens, other
	/// windows close and the editor player starts creation mode.
	/// </summary>
	public void OpenEditorMode()
	{
		Instance.ClearRedoUndo();

		IsInMainMenu = false;

		if (CurrentLevelName == null)
		{
			CurrentLevelName = "";
			CurrentLevelData = null;
		}

		LevelBuilderUIWindow.OpenWindow();

		if (ObjectiveUI.ActiveUIWindow)
		{
			ObjectiveUI.ActiveUIWindow.Close();
		}

		if (MainMenuUIWindow.ActiveUIWindow)
		{
			MainMenuUIWindow.ActiveUIWindow.Close();
		}

		EditorPlayer.StartCreationMode();
	}

	public void ShowEditorUI()
	{
		if (ObjectiveUI.ActiveUIWindow)
		{
			ObjectiveUI.ActiveUIWindow.Close();
		}

		if (MainMenuUIWindow.ActiveUIWindow)
		{
			MainMenuUIWindow.ActiveUIWindow.Close();
		}


		//Open the ingame UI
		LevelBuilderUIWindow.OpenWindow();
		// Needs OpenWindow to have set ActiveUIWindow in the same call, because the flag is
		// written right after it.
		LevelBuilderUIWindow.ActiveUIWindow.ComesFromContinue = true;
	}

	/// <summary>
	/// With isFreshLoad, it clears saved progress for the current level and restarts play mode,
	/// which already builds an objective UI; that UI is then closed and, after a frame, rebuilt
	/// only when openUI is true. openUI false therefore leaves play running with no objective UI,
	/// which is the state StartRemoteSaveVerification relies on.
	/// </summary>
	public static IEnumerator OpenObjectiveUI(bool isFreshLoad = true, bool openUI = true)
	{
		if (isFreshLoad)
		{
			yield return ObjectivesSaveLoad.ClearCurrentLevelProgress(Instance.CurrentLevelName, null, false);
			yield return Instance.StartPlayMode(Instance.CurrentLevelData, Instance.CurrentLevelName);
		}

		if (ObjectiveUI.ActiveUIWindow)
		{
			ObjectiveUI.ActiveUIWindow.Close();
		}
		yield return null;
		if (openUI)
		{
			ObjectiveUI.CreateUI(); 
		}
	}

	/// <summary>
	/// Runs the menu input action from code: OpenMenu in the main menu, OpenPauseMenu elsewhere.
	/// LoadAllAssets binds both to ToggleIngamePauseUIWindow.
	/// </summary>
	public void OpenMenu()
	{
		if (PlayerInputComponent && PlayerInputComponent.OpenMenu != null)
		{
			if (CurrentMode == CurrentState.MainMenu)
			{
				Instance.PlayerInputComponent.OpenMenu();
			}
			else
			{
				Instance.PlayerInputComponent.OpenPauseMenu();
			}
		}
	}

	/// <summary>
	/// Publishing flow. It connects, restarts the level without the objective UI, requires at least
	/// five objectives, resets their completion and asks the player to finish them all. It then
	/// polls each frame and opens the remote save window once everything is complete, leaving early
	/// if the builder or pause window appears. IsSavingRemote is set here and cleared by
	/// SendMapDataToServer or by the objective error path.
	/// </summary>
	public IEnumerator StartRemoteSaveVerification()
	{
		yield return Instance.ConnectOnline();

		//if we couldn't connect, then open an error window
		if(Instance.CurrentOnlineState == OnlineState.Offline)
		{
			OpenEditorMode();
			// One frame passes after the editor opens before the error window is created on top of
			// it.
			yield return null;
			CreateErrorWindow(()=> { return; }, "UNABLE_TO_CONNECT_TEXT", "UNABLE_TO_CONNECT_TITLE", false, true);

			if (LoadingScreenUIWindow.ActiveUIWindow)
			{
				LoadingScreenUIWindow.ActiveUIWindow.Close();
			}
			yield break;
		}

		//clear when playing the level so we can always complete all objectives
		//this prevents people from getting stuck
		yield return ObjectivesSaveLoad.ClearCurrentLevelProgress(CurrentLevelName, null, false);

		yield return null;

		IsSavingRemote = true;
		yield return StartPlaymode(false);

		yield return null;
		// Four or fewer objectives, or no manager at all, sends the player back to the editor with
		// an error.
		if (!ObjectiveManager.Instance || ObjectiveManager.Instance.ObjectiveObjects.Count < 5)
		{
			OpenEditorMode();
			yield return null;
			if (LoadingScreenUIWindow.ActiveUIWindow)
			{
				LoadingScreenUIWindow.ActiveUIWindow.Close();
			}

			CreateErrorWindow(() => OpenEditorMode(), "OBJECTIVE_REQUIREMENT_ERROR_TEXT", "ERROR_TITLE_TEXT", false, true);
			IsSavingRemote = false;
			yield break;
		}

		foreach (ObjectiveManager.ObjectivesToComplete objectiveObject in ObjectiveManager.Instance.ObjectiveObjects)
		{
			objectiveObject.IsCompleted = false;
		}
		// The play background uses the colour last chosen in the builder, taken from
		// BackgroundColors.
		CanvasPanel.ChangeColorPlay(BackgroundColors[(int)LevelBuilderSettings.LastColor]);

		// StartPlaymode(false) left no objective UI, so it is only created when the player
		// dismisses this message.
		CreateErrorWindow(() => ObjectiveUI.CreateUI(), "COMPLETE_ALL_OBJECTIVES_TEXT", "UPLOAD_PROCESS_TITLE", false, true);
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}

		//check periodically to see if the player completed the level
		while (ObjectiveManager.Instance == null || !ObjectiveManager.Instance.HasAllObjectivesCompleted())
		{
			if (LevelBuilderUIWindow.ActiveUIWindow || IngamePauseUIWindow.ActiveUIWindow)
			{
				yield break;
			}
			yield return null;
		}

		if (ObjectiveUI.ActiveUIWindow)
		{
			ObjectiveUI.ActiveUIWindow.Close();
		}
		if (PlayEditSwapUI.ActiveUIWindow)
		{
			PlayEditSwapUI.ActiveUIWindow.Close();
		}

		//opens the remote save window
		RemoteSaveUIWindow.OpenWindow();
	}

	/// <summary>
	/// Uploads the map under a loading screen, waiting for RemoteSaveLevel, then clears
	/// IsSavingRemote, which the publishing flow set.
	/// </summary>
	public IEnumerator SendMapDataToServer(string mapName)
	{
		Debug.Log("Sending map data for map " + mapName + " to server");
		LoadingScreenUIWindow.OpenWindow("LOADING_PUBLISHING_MAP", true);
		yield return null;

		yield return LevelEditorSaveLoad.RemoteSaveLevel(mapName);
		if (LoadingScreenUIWindow.ActiveUIWindow)
		{
			LoadingScreenUIWindow.ActiveUIWindow.Close();
		}
		IsSavingRemote = false;
	}

	/// <summary>
	/// Restarts the current level in place. It marks playing when the swap UI is open, returns
	/// characters to their start positions, resets interactable objects and animations, then clears
	/// progress and re-enters play mode through OpenObjectiveUI. It is separate from the public
	/// StartPlayMode, which loads level state.
	/// </summary>
	private IEnumerator StartPlaymode(bool openObjectiveUI = true)
	{
		Instance.EditorPlayer.ClearSelection(null);
		//change the editing mode to playing when the level is playing
		if (PlayEditSwapUI.ActiveUIWindow)
		{
			IsPlaying = true;
		}

		//Reset to the initial location
		foreach (CharacterMovebehaviour character in CharacterMovebehaviour.Characters)
		{
			character.ResetToInitialLocation();
		}

		// Reset all synchronised animations
		foreach (UniqueIdentificationComponent uniqueObject in UniqueIdentificationComponent.AllUniqueObjects)
		{
			if (uniqueObject.GetComponent<InteractableObject>())
			{
				uniqueObject.GetComponent<InteractableObject>().ResetToStart();
			}

			if (uniqueObject.GetComponent<AnimationHandler>())
			{
				uniqueObject.GetComponent<AnimationHandler>().ResetAnimation();
			}
		}

		yield return OpenObjectiveUI(true, openObjectiveUI);
	}

	/// <summary>
	/// Moves on to the next level of the current collection. It finds the current entry by
	/// DisplayName and either loads the following entry, without waiting, while placing the camera
	/// at that entry's start position, or returns to the main menu after the last entry. For
	/// example, in a collection of three levels, finishing the third calls ToggleMainMenu.
	/// </summary>
	public void StartNextMap()
	{
		if (CurrentLevelData == null)
		{
			Debug.LogWarning("Attempted to start next map but no leveldata was set");
			return;
		}

		for (int i = 0; i < CurrentLevelData.LevelCollection.Count; i++)
		{
			// The loop does not stop at the first match, so every entry whose DisplayName equals
			// CurrentLevelName is handled.
			if (CurrentLevelData.LevelCollection[i].DisplayName == CurrentLevelName)
			{
				if (i + 1 < CurrentLevelData.LevelCollection.Count)
				{
					LoadingScreenUIWindow.OpenWindow(LocalizationManager.GetTranslation("InGame/LOADING_TEXT") + LocalizationManager.GetTranslation("InGame/" + CurrentLevelData.LevelCollection[i + 1].TranslationKey), false);
					string fileInfo = GetFileInfo(CurrentLevelData.LevelCollection[i + 1].FileName);
					StartCoroutine(LevelEditorSaveLoad.LoadPremadeGame(fileInfo, CurrentLevelData, CurrentLevelData.LevelCollection[i + 1].FileName, true));
					// The camera keeps its current z and takes x and y from the next level's
					// CameraStartLocation.
					CameraMovement.Instance.SetCameraPosition(new Vector3(CurrentLevelData.LevelCollection[i + 1].CameraStartLocation.x, CurrentLevelData.LevelCollection[i + 1].CameraStartLocation.y, Camera.main.gameObject.transform.position.z), true);
				}
				else
				{
					ToggleMainMenu();
				}
			}
		}
	}

	/// <summary>
	/// Finds which resource folder lists a given mission file. The asset is loaded on each call;
	/// the first location whose FileNames contains the name wins, and an empty string comes back
	/// when nothing matches or the asset is missing. Example: a location with FolderName "X" and
	/// files "a" and "b" returns "X" for "b".
	/// </summary>
	public static string GetFileInfo(string fileName)
	{
		GameMissionFilesScriptableObject gameMissionFiles = Resources.Load<GameMissionFilesScriptableObject>("Data/GameMissionFiles");
		if (gameMissionFiles)
		{
			foreach (GameMissionFilesScriptableObject.SaveFileLocations saveFileLocations in gameMissionFiles.ResourceLocationPaths)
			{
				foreach (string fileNameToCheck in saveFileLocations.FileNames)
				{
					if (fileName == fileNameToCheck)
					{
						return saveFileLocations.FolderName;
					}
				}
			}
		}
		return "";
	}

	/// <summary>
	/// Checks reachability with a request that has a 5 s timeout. A failure marks the network
	/// Offline. On success it pads the wait so the check takes at least 2 s (a reply after 0.5 s
	/// waits another 1.5 s), then signs the player in unless both states are already Online.
	/// </summary>
	public IEnumerator CheckInternetConnection(bool closeLoadingScreen = true)
	{
		float startTime = Time.time + 2f;

		string ConnectionCheckURL = "http://game-server.example/HiddenPHPFiles/Secured_ConfirmOnlineCheckTest.php";
		using UnityWebRequest www = new UnityWebRequest(ConnectionCheckURL);
		www.timeout = 5;

		yield return www.SendWebRequest();
		if (www.error != null || www.isNetworkError)
		{
			CurrentNetworkState = OnlineState.Offline;
		}
		else
		{
			if (startTime > Time.time)
			{
				yield return new WaitForSeconds(startTime - Time.time);
			}

			// Both states being Online means a sign-in has already completed, so a second one is
			// not started.
			if (CurrentNetworkState == OnlineState.Online && CurrentOnlineState == OnlineState.Online) // Check that multiple sign-ins haven't started
			{
				yield break;
			}

			CurrentNetworkState = OnlineState.Online;
			yield return DBManager.SigninPlayer(closeLoadingScreen);
		}
	}

	/// <summary>
	/// Same reachability check and 2 s minimum as CheckInternetConnection, but it only updates
	/// CurrentNetworkState and never signs in.
	/// </summary>
	public IEnumerator PerformConnectionTestToServer()
	{
		float startTime = Time.time + 2f;

		string ConnectionCheckURL = "http://game-server.example/HiddenPHPFiles/Secured_ConfirmOnlineCheckTest.php";
		using UnityWebRequest www = new UnityWebRequest(ConnectionCheckURL);
		www.timeout = 5;

		yield return www.SendWebRequest();
		if (www.error != null || www.isNetworkError)
		{
			CurrentNetworkState = OnlineState.Offline;
		}
		else
		{
			if (startTime > Time.time)
			{
				yield return new WaitForSeconds(startTime - Time.time);
			}

			if (CurrentNetworkState == OnlineState.Online && CurrentOnlineState == OnlineState.Online) // Check that multiple sign-ins haven't started
			{
				yield break;
			}

			CurrentNetworkState = OnlineState.Online;
		}
	}
	/// <summary>
	/// Empties the undo and redo history. Before each action list is cleared, any recorded object
	/// whose UniqueIdentificationComponent is marked IsDeleted is destroyed; once the lists are
	/// cleared those objects could no longer be reached through them.
	/// </summary>
	public void ClearRedoUndo()
	{
		foreach (List<LevelEditorPlayer.ActionWithObject> actionList in LevelEditorPlayer.UndoStack)
		{
			if (actionList != null)
			{
				foreach (LevelEditorPlayer.ActionWithObject objectAction in actionList)
				{
					if (objectAction.RecordedObject != null && objectAction.RecordedObject.GetComponent<UniqueIdentificationComponent>() && objectAction.RecordedObject.GetComponent<UniqueIdentificationComponent>().IsDeleted)
					{
						Destroy(objectAction.RecordedObject.gameObject);
					}
				}
				actionList.Clear();
			}
		}
		LevelEditorPlayer.UndoStack.Clear();


		foreach (List<LevelEditorPlayer.ActionWithObject> actionList in LevelEditorPlayer.RedoStack)
		{
			if (actionList != null)
			{
				foreach (LevelEditorPlayer.ActionWithObject objectAction in actionList)
				{
					if (objectAction.RecordedObject != null && objectAction.RecordedObject.GetComponent<UniqueIdentificationComponent>() && objectAction.RecordedObject.GetComponent<UniqueIdentificationComponent>().IsDeleted)
					{
						Destroy(objectAction.RecordedObject.gameObject);
					}
				}
				actionList.Clear();
			}
		}
		LevelEditorPlayer.RedoStack.Clear();
	}

	/// <summary>
	/// Decides each frame whether editor input should treat the pointer as over UI. In mouse mode
	/// the flag is cleared only when an EventSystem exists, nothing is selected, the pointer is not
	/// over UI and no loading screen or dialog is open; with a controller only the window checks
	/// apply. Otherwise it is set, so a selected input field or a missing EventSystem counts as
	/// over UI.
	/// </summary>
	public void CheckIfOverUI()
	{
		if (!PlayerInput.UsingController)
		{
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
			{
				if (!EventSystem.current.IsPointerOverGameObject() && !LoadingScreenUIWindow.ActiveUIWindow && ErrorWindow == null && ConfirmationWindow == null && InputWindow == null)
				{
					HoveringOverUI = false;
					return;
				}
			}
		}
		else
		{
			if (!LoadingScreenUIWindow.ActiveUIWindow && ErrorWindow == null && ConfirmationWindow == null && InputWindow == null)
			{
				HoveringOverUI = false;
				return;
			}
		}
		HoveringOverUI = true;
	}

	#region Android platform

	[Header("Platform specific android package names")]
	[SerializeField]
	string _packageNameGoogle = "com.example.hidden";
	[SerializeField]
	string _packageNameAmazon = "com.example.hidden";
	[SerializeField]
	string _packageNameHuawei = "com.example.hiddenhuawei";

	/// <summary>
	/// Created on the first button click and reused after that.
	/// </summary>
	private AudioSource _buttonSound;
	/// <summary>
	/// Game time in seconds at which Update next autosaves; 0 until ResetAutoSaveTimer or the first
	/// autosave sets it.
	/// </summary>
	private float _nextAutoSaveTime;
	/// <summary>
	/// Autosave interval of 300 seconds, five minutes.
	/// </summary>
	private const float TIME_BETWEEN_AUTO_SAVES = 300f;
	private bool _hasButtonSound;

	#endregion
	
	/// <summary>
	/// Plays the shared click sound, creating it from the ButtonSound prefab on first use and
	/// keeping it across scenes. Volume is 0 if master or ambient sound is off, otherwise the
	/// product of both volumes divided by 10000: 80 and 50 give 4000 / 10000 = 0.4, so both
	/// settings reach full volume at 100.
	/// </summary>
	public void PlayButtonClickSound()
	{
		if (!_hasButtonSound)
		{
			_hasButtonSound = true;
			_buttonSound = (Instantiate(Resources.Load("SceneUtilities/ButtonSound")) as GameObject).GetComponent<AudioSource>();
			DontDestroyOnLoad(_buttonSound);
		}
		_buttonSound.volume = !OptionsSaveLoad.Options.MasterSoundEnabled || !OptionsSaveLoad.Options.AmbientSoundEnabled ? 0f : OptionsSaveLoad.Options.MasterSoundVolume * OptionsSaveLoad.Options.AmbientSoundVolume / 10000f;
		_buttonSound.Play();
	}
}
