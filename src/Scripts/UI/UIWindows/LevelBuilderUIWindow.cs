/*
 * Drives the level editor's main screen in Unity. It lists placeable prefabs filtered by time
 * period, category and search text, and wires the buttons to the editor player on
 * GameManager.Instance. Update animates three slide-out menus (timeline, color, save/load) and
 * closes them when input lands elsewhere. It also keeps one shared tooltip box beside the hovered
 * button and shows a top bar for a single selected object, with waypoint handles and a looped path
 * line for characters. OpenWindow must set ActiveUIWindow before Open runs, because Open finds
 * every child through that instance. The chosen period, category, color and grid state are stored
 * in GameManager.LevelBuilderSettings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using Crosstales.BWF.Manager;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// Child lookups by name throughout the class mean that renaming an object in the window prefab
/// breaks the matching lookup here.
/// </summary>
public class LevelBuilderUIWindow : UIWindow
{
	/// <summary>
	/// The one live editor window. OpenWindow closes the previous one before replacing it, and
	/// Open, Close and the child lookups all go through this reference rather than through this.
	/// </summary>
	public static LevelBuilderUIWindow ActiveUIWindow { get; private set; }

	public float PhoneHeight = 140f;
	/// <summary>
	/// Height that Open gives to the bottom item panel.
	/// </summary>
	public float OtherHeight = 100f;

	public const string WindowLocation = "UI/UIWindows/LevelBuilderUI";

	/// <summary>
	/// Names of child objects that the BackToSelection methods search for to restore controller
	/// focus in a panel. An empty string means nothing is remembered, and this class only reads
	/// these values.
	/// </summary>
	public static string LAST_LEFT_SELECTION = string.Empty;
	public static string LAST_BOTTOM_SELECTION = string.Empty;
	public static string LAST_RIGHT_SELECTION = string.Empty;

	#region Private_Members
	private HorizontalLayoutGroup _topContent;
	private GameObject _sideContentCategory;
	private ListItem _listItem;
	private GameObject _catItem;

	/// <summary>
	/// Horizontal gap placed before each spawned list item and added to the item content width.
	/// </summary>
	private float _marge = 20;
	/// <summary>
	/// Vertical gap added above each category entry. Each entry also takes 80 units of height.
	/// </summary>
	private float _margeCat = 30;
	/// <summary>
	/// List item objects currently spawned in the item strip. ResetContent destroys and empties it.
	/// </summary>
	private List<GameObject> ItemsInList = new List<GameObject>();
	/// <summary>
	/// Category entries in the side list. They are built only once, when the window opens.
	/// </summary>
	private List<GameObject> CategoryInList = new List<GameObject>();

	/// <summary>
	/// Every prefab under the LevelEditorObjects resources folder, loaded in Open. The item strip
	/// is a filtered view of this array.
	/// </summary>
	private GameObject[] _allObjects;

	private Button _showGridButton;
	private Button _undoButton;
	private Button _redoButton;

	private Button _deleteButton;
	private Button _changeTimeline;
	private Button _changeColor;
	private Button _saveLoadButton;

	private Button _playMode;
	private Button _flipButton;

	private Button _leftPanelButton;
	private Button _rightPanelButton;
	private Button _topPanelButton;

	private Button _menuButton;
	private Button DuplicateButton = null;
	private Button _hideObjectives = null;
	/// <summary>
	/// Open flags of the three slide-out menus. Each toggle method flips one of them and Update
	/// animates toward the new state.
	/// </summary>
	private bool _timeLineOpen;
	private bool _colorOpen;
	private bool _saveLoadOpen;
	private bool _showGrid = true; 
	private bool _showObjectives = true;
	private GameObject _timeLineObject;
	private GameObject _colorObject;
	private GameObject _saveLoadObject;
	
	private TimePeriode _selectedTimePeriode;
	private Category _selectedCategroy;

	private TimePeriodeColor _selectedColor = TimePeriodeColor.Color2;

	private CanvasGroup LeftPanel;
	private CanvasGroup TopPanel;
	private CanvasGroup BottomPanel;
	private CanvasGroup RightPanel;

	/// <summary>
	/// Set when a menu toggles and cleared by Update once the width passes its limit. Animation
	/// only runs while a flag is set.
	/// </summary>
	private bool _playSlideTimelineAnimation;
	private bool _playSlideColorAnimation;
	private bool _playSlideSaveLoadAnimation;

	private RectTransform _slideRect;
	private RectTransform _colorRect;
	private RectTransform _saveLoadRect;

	/// <summary>
	/// Target width of the opened timeline menu. Closing shrinks it toward 100 and hides it below
	/// 110.
	/// </summary>
	private float _slideSize = 660f;
	/// <summary>
	/// Open and close width limits for the color menu. Update aims 30 past each limit so the lerp
	/// actually crosses it and the animation can finish.
	/// </summary>
	private float _colorSizeMax = 280f;
	private float _colorSizeMin = 60f;
	private float _saveLoadSizeMax = 250f;
	private float _SaveLoadSizeMin = 60f;
	private float _sliderSpeed = 6f;

	private GameObject _sideScroll;
	/// <summary>
	/// Category entry whose world y the side scroll eases toward in Update. Null means no
	/// scrolling.
	/// </summary>
	private RectTransform _newMovePos = null;
	private float _sideScrollSpeed = 10f;

	private GameObject _toolsObject;

	/// <summary>
	/// World position of the item content, recorded before any item exists. Each spawn snaps the
	/// strip back to it.
	/// </summary>
	private Vector3 _initialPosition;

	public bool ComesFromContinue;

	private ObjectivesDisplayUI _objectivesUI = null;

	private InputField _inputFieldItems;
	private string _searchText = "";

	private GameObject _timeLineToolTipObject;

	/// <summary>
	/// Object names that count as inside the color menu. A click or focus elsewhere closes that
	/// menu in Update.
	/// </summary>
	private List<string> NamesToCheckColor = new List<string>()
	{
		"FillColor"
	};

	/// <summary>
	/// Object names that count as inside the save/load menu, used the same way for closing it.
	/// </summary>
	private List<string> NamesToCheckSave = new List<string>()
	{
		"PublishButton",
		"LoadButton",
		"SaveButton",
		"SaveLoadButton"
	};

	private GameObject _topBar;
	private Button _objectiveButton;
	private Button _tooltipButton;
	private Button _foregroundBackgroundButton;
	private Button _toggleInside;

	/// <summary>
	/// Localize component of the top bar's item name label. RebuildTopContent sets its term.
	/// </summary>
	private Localize _itemLocalizedName = null;

	/// <summary>
	/// Static because the static tooltip code also needs it. It is looked up lazily when still
	/// unset.
	/// </summary>
	private static RectTransform _canvasRect = null;

	/// <summary>
	/// Panel that controller navigation last entered. GoToFreeMode resets it to None at the end of
	/// the frame.
	/// </summary>
	public static BuilderMenuState CurrentMenuState = BuilderMenuState.None;
	/// <summary>
	/// One tooltip box shared by every button given a tooltip through the static helpers, on any
	/// window. ToolTipFollowBox is the rect it currently sits beside.
	/// </summary>
	private static RectTransform TooltipBoxRect = null;
	private static RectTransform ToolTipFollowBox = null;
	private static TextMeshProUGUI TooltipBoxText = null;

	/// <summary>
	/// While true, Update repositions the tooltip every frame so it follows its button.
	/// </summary>
	private static bool _toolTipVisible = false;
	private static bool _toolTipBottomLine = false;
	private static bool _toolTipTopLine = false;

	/// <summary>
	/// Prefabs for draggable waypoints and for the insert handles shown between them. The two lists
	/// hold the instances now in the scene.
	/// </summary>
	private GameObject _addableWaypoint;
	private GameObject _waypoint;
	private List<GameObject> _waypoints = new List<GameObject>();
	private List<GameObject> _addableWaypoints = new List<GameObject>();
	/// <summary>
	/// Static so the line instance outlives a window. Open creates it only when none exists or the
	/// old one was destroyed.
	/// </summary>
	private static LineRenderer _pathRenderer;
	/// <summary>
	/// Object the top bar and the path handles currently describe. Null means the bar is hidden.
	/// </summary>
	private SelectedObject _CurrentSelectedObject = null;
	/// <summary>
	/// Selection count seen on the last frame. -1 after an empty selection, so the next single
	/// selection always rebuilds the top bar.
	/// </summary>
	private int _previousAmountCount = -1;

	#endregion

	#region Public_Functions
	/// <summary>
	/// Closes any existing editor window, then instantiates the window prefab under the shared
	/// spawn location and makes it the active one.
	/// </summary>
	public static LevelBuilderUIWindow OpenWindow()
	{
		if(ActiveUIWindow)
		{
			ActiveUIWindow.Close();
		}
		GameObject spawnParent = GameObject.Find(SpawnLocation);
		ActiveUIWindow = Instantiate(Resources.Load<LevelBuilderUIWindow>(WindowLocation), spawnParent.transform);

		return ActiveUIWindow;
	}

	/// <summary>
	/// Finds and wires every control in the window and restores the saved editor choices. The item
	/// list is built before the buttons are wired. Ends in free mode with the tutorial shown on
	/// first use.
	/// </summary>
	public override void Open()
	{
		base.Open();
		GameManager.IsInMenu = false;
		GameManager.Instance.IsInPlayMode = false;
		GameManager.Instance.IsPlaying = false;

		// Restores the saved period, category and color before the lists and buttons are built,
		// because those steps highlight whatever is selected.
		_selectedTimePeriode = GameManager.LevelBuilderSettings.LastTimePeriode;
		_selectedCategroy = GameManager.LevelBuilderSettings.LastCategory;
		_selectedColor = GameManager.LevelBuilderSettings.LastColor;
		
		PlayEditSwapUI.OpenWindow();

		_allObjects = Resources.LoadAll("LevelEditorObjects", typeof(GameObject)).Cast<GameObject>().ToArray();
		// Children are found through ActiveUIWindow, so OpenWindow must already have assigned it.
		_topContent = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TopContent").GetComponent<HorizontalLayoutGroup>();
		_initialPosition = _topContent.GetComponent<RectTransform>().position;

		_sideContentCategory = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "SideContent").gameObject;
		_listItem = Resources.Load<ListItem>("UI/UIObjects/ListItem");
		_catItem = Resources.Load<GameObject>("UI/UIObjects/CategoryItem");
		
		// Needs _allObjects, both content containers and both item prefabs, so it must stay after
		// the lookups above. The true argument builds the category list once.
		OnResetType(true);

		// These handlers move controller focus between panels. OnDestroy removes the same set, so
		// any handler added here must also be removed there.
		if (GameManager.Instance.HasPlayerInput) {
			//Add listeners for controller ui changes
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationRight +=
				BackToSelectionRight;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationBottom +=
				BackToSelectionBottom;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationTop +=
				BackToSelectionTop;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationLeft +=
				BackToSelectionLeft;
			GameManager.Instance.PlayerInputComponent.ClickMenuDeactivation += GoToFreeMode;
			GameManager.Instance.PlayerInputComponent.ControllerChanged += GoToFreeMode;
		}

		_showGridButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "GridButton").GetComponent<Button>();
		_showGridButton.onClick.AddListener(() => { ToggleGrid(); });
		// The tooltip names the action the next click performs, so a visible grid gets the hide
		// text.
		_showGrid = GameManager.LevelBuilderSettings.GridEnabled;

		if (_showGrid)
		{
			AddTooltipToButton(_showGridButton.gameObject, "HIDE_GRID", false, true);
		}
		else
		{
			AddTooltipToButton(_showGridButton.gameObject, "SHOW_GRID", false, true);
		}

		// Passing false applies the saved grid state to the editor canvas and the icon without
		// flipping it.
		ToggleGrid(false);

		_redoButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "RedoButton").GetComponent<Button>();
		_redoButton.onClick.AddListener(RedoButton);

		AddTooltipToButton(_redoButton.gameObject, "REDO", false, true);

		_deleteButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "DeleteButton").GetComponent<Button>();
		_deleteButton.onClick.AddListener(DeleteButton);
		
		AddTooltipToButton(_deleteButton.gameObject, "DELETE", false, true);

		_undoButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "UndoButton").GetComponent<Button>();
		_undoButton.onClick.AddListener(UndoButton);

		AddTooltipToButton(_undoButton.gameObject, "UNDO", false, true);

		_playMode = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "PlayButton").GetComponent<Button>();
		_playMode.onClick.AddListener(StartPlayMode);

		AddTooltipToButton(_playMode.gameObject, "PLAY", false, true);

		_flipButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "FlipButton").GetComponent<Button>();
		_flipButton.onClick.AddListener(FlipButton);

		AddTooltipToButton(_flipButton.gameObject, "FLIP", false, true);

		_leftPanelButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "LeftPanelButton").GetComponent<Button>();
		_leftPanelButton.onClick.AddListener(MoveLeftPanel);
		LeftPanel = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "LeftPanel").GetComponent<CanvasGroup>();

		_rightPanelButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "RightPanelButton").GetComponent<Button>();
		_rightPanelButton.onClick.AddListener(MoveRightPanel);
		RightPanel = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "RightPanel").GetComponent<CanvasGroup>();

		_topPanelButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TopPanelButton").GetComponent<Button>();
		_topPanelButton.onClick.AddListener(MoveTopPanel);
		BottomPanel = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "BottomPanel").GetComponent<CanvasGroup>();
		
		// Only the height changes; the current width is kept.
		BottomPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(BottomPanel.GetComponent<RectTransform>().sizeDelta.x, OtherHeight);

		_menuButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "MenuButton").GetComponent<Button>();
		_menuButton.onClick.AddListener(OpenMenu);

		AddTooltipToButton(_menuButton.gameObject, "OPEN_MENU", false, true);

		_changeTimeline = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TimeSelectionButton").GetComponent<Button>();
		_changeTimeline.onClick.AddListener(TimeLineButton);

		_timeLineToolTipObject = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TimeToolTipLocation").gameObject;
		// This tooltip is anchored to a separate placeholder object instead of the button itself.
		AddTooltipToButtonOnOtherLocation(_changeTimeline.gameObject, _timeLineToolTipObject, "CHANGE_TIME_PEROID", false, true);

		_timeLineObject = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TimeLineObject").gameObject;

		_changeColor = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "ColorSelectionButton").GetComponent<Button>();
		_changeColor.onClick.AddListener(ToggleColorSideMenu);
		
		_colorObject = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "ColorObject").gameObject;
		_colorRect = _colorObject.gameObject.GetComponent<RectTransform>();

		AddTooltipToButton(_changeColor.gameObject, "CHANGE_BACKGROUND_COLOR", false, true);

		_saveLoadButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "SaveLoadButton").GetComponent<Button>();
		_saveLoadButton.onClick.AddListener(ToggleSaveLoadSideMenu);

		AddTooltipToButton(_saveLoadButton.gameObject, "SAVE_LOAD", false, true);

		_saveLoadObject = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "SaveLoadObject").gameObject;
		_saveLoadRect = _saveLoadObject.gameObject.GetComponent<RectTransform>();
		
		StaticFunctions.FindDeepChild(_saveLoadObject.transform, "PublishButton").GetComponent<Button>().onClick.AddListener(PublishGame);
		StaticFunctions.FindDeepChild(_saveLoadObject.transform, "LoadButton").GetComponent<Button>().onClick.AddListener(LoadGame);
		StaticFunctions.FindDeepChild(_saveLoadObject.transform, "SaveButton").GetComponent<Button>().onClick.AddListener(SaveGame);
		
		Button[] colorButtons = _colorObject.GetComponentsInChildren<Button>();

		// Each color button's tag must parse as a TimePeriodeColor name. Its numeric value indexes
		// GameManager.Instance.BackgroundColors, which gives the button its color.
		for(int i = 0; i < colorButtons.Length; i++)
		{
			Button ColorButton = colorButtons[i];
			// ColorButton is declared inside the loop, so each listener captures its own button.
			ColorButton.onClick.AddListener(() => { ChangeColor(ColorButton.gameObject); });

			TimePeriodeColor TimolineColor;

			if(Enum.TryParse(ColorButton.gameObject.tag, out TimolineColor))
			{
				ColorButton.GetComponent<Image>().color = GameManager.Instance.BackgroundColors[(int)TimolineColor];

				// Moving the selected swatch's parent to first sibling puts it at the front of the
				// menu. The menu button and editor background then take its color.
				if(TimolineColor == _selectedColor)
				{
					_changeColor.GetComponent<Image>().color = ColorButton.gameObject.GetComponent<Image>().color;
					ColorButton.transform.parent.SetAsFirstSibling();
					GameManager.Instance.CanvasPanel.ChangeColorEditor(ColorButton.GetComponent<Image>().color);
				}
			}
		}

		DuplicateButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "DuplicateButton").GetComponent<Button>();
		DuplicateButton.onClick.AddListener(Duplicate);

		AddTooltipToButton(DuplicateButton.gameObject, "DUPLICATE", false, true);
		
		_slideRect = _timeLineObject.gameObject.GetComponent<RectTransform>();

		// Each timeline button carries the period it stands for. The selected one lends its sprite
		// to the menu button and moves to the front.
		LevelBuilderTimelineSelectionButton[] buttons = _timeLineObject.GetComponentsInChildren<LevelBuilderTimelineSelectionButton>();
		foreach(LevelBuilderTimelineSelectionButton id in buttons)
		{
			Button timeLineButton = id.GetComponent<Button>();
			Image timeLineImage = timeLineButton.targetGraphic as Image;

			timeLineButton.onClick.AddListener(() => { ChangeTimeLine(timeLineImage, timeLineButton.transform); });

			if(id.LinkedTimeperiod == _selectedTimePeriode)
			{
				_changeTimeline.GetComponent<Image>().sprite = timeLineImage.sprite;
				timeLineImage.transform.SetAsFirstSibling();
			}
		}

		_sideScroll = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "SideScroll").gameObject;
		_toolsObject = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "ToolsObject").gameObject;

		GameManager.Instance.EditorPlayer.SetEditMode();

		_showGridButton.gameObject.GetComponent<Image>().sprite = _showGrid ? GameManager.Instance.IconData.GridOn : GameManager.Instance.IconData.GridOf;
		// Sets panel buttons for the current input device and clears focus. It also closes any
		// menu left open.
		GoToFreeMode();
		GameManager.CurrentMode = CurrentState.CreateMode;

		_canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();

		_objectivesUI = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "ObjectiveDisplayUI").GetComponent<ObjectivesDisplayUI>();

		_hideObjectives = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "HideObjectives").GetComponent<Button>();
		_hideObjectives.onClick.AddListener(() =>
		{
			HideObjectives(!_showObjectives);
		});

		if(_showObjectives)
		{
			AddTooltipToButton(_hideObjectives.gameObject, "HIDE_OBJECTIVES", false, true);
		}
		else
		{
			AddTooltipToButton(_hideObjectives.gameObject, "SHOW_OBJECTIVES", false, true);
		}

		_hideObjectives.gameObject.GetComponent<Image>().sprite = _showObjectives ? GameManager.Instance.IconData.ObjectivesOn : GameManager.Instance.IconData.ObjectivesOff;

		_inputFieldItems = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "InputFieldItems").GetComponent<InputField>();
		// Every edit of the search field rebuilds the item strip with the full field text.
		_inputFieldItems.onValueChanged.AddListener((string a) => { SpawnItemsWith(_inputFieldItems.text); });

		// The comparison uses Unity's object-to-bool conversion, so a destroyed renderer is also
		// replaced.
		if(_pathRenderer == false) {
			_pathRenderer = Instantiate(Resources.Load<LineRenderer>("PathUtilities/LineRenderer"));
		}
		_pathRenderer.positionCount = 0;

		_waypoint = Resources.Load<GameObject>("PathUtilities/Waypoint");
		_addableWaypoint = Resources.Load<GameObject>("PathUtilities/AddableWaypoint");

		_topBar = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TopPanel").gameObject;
		_objectiveButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "IsObjectiveButton").GetComponent<Button>();
		_objectiveButton.onClick.AddListener(PressObjective);
		// These top bar tooltips use the top-line layout, which places the box centered below the
		// button.
		AddTooltipToButton(_objectiveButton.gameObject, "MAKE_OBJECTIVES", false, true, "InGame", true);

		_tooltipButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "AddToolTipButton").GetComponent<Button>();
		_tooltipButton.onClick.AddListener(AddToolTip);
		AddTooltipToButton(_tooltipButton.gameObject, "ADD_DESCRIPTION", false, true, "InGame", true);

		_foregroundBackgroundButton = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "CycleTroughGroundsButton").GetComponent<Button>();
		_foregroundBackgroundButton.onClick.AddListener(CycleTroughDepthLayer);
		AddTooltipToButton(_foregroundBackgroundButton.gameObject, "CYCLE_THROUGH_LAYERS", false, true, "InGame", true);

		_toggleInside = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "ToggleInsideButton").GetComponent<Button>();
		_toggleInside.onClick.AddListener(OnBuildingInsideToggled);
		AddTooltipToButton(_toggleInside.gameObject, "TOGGLE_INSIDE", false, true, "InGame", true);

		TopPanel = StaticFunctions.FindDeepChild(ActiveUIWindow.transform, "TopPanel").GetComponent<CanvasGroup>();

		_itemLocalizedName = _topBar.transform.Find("ItemNameBackground/ItemNameText").GetComponent<Localize>();
		// The top bar stays hidden until ShowTopBarLogic sees exactly one selected object.
		_topBar.SetActive(false);

		MapNameDisplay.CreateMapNameDisplay();

		// The tutorial opens only once. The seen flag is saved right away, so later openings skip
		// it.
		if(!OptionsSaveLoad.Options.HasSeenTutorial)
		{
			EditorTutorialWindow.OpenWindow();
			OptionsSaveLoad.Options.HasSeenTutorial = true;
			OptionsSaveLoad.SaveOptions();
		}
	}

	/// <summary>
	/// Attaches a new ButtonHighlight whose hover shows the shared tooltip beside obj and whose
	/// exit hides it. With isTranslation the text is treated as a localization term under
	/// translationSubCat. isBottomLine and isTopLine choose the placement used by UpdateToolbox.
	/// </summary>
	public static void AddTooltipToButton(GameObject obj, string tooltip, bool isBottomLine = false, bool isTranslation = false, string translationSubCat = "InGame", bool isTopLine = false)
	{
		ButtonHighlight highlight = obj.AddComponent<ButtonHighlight>();
		highlight.OnPointerEntered += (GameObject go) => { PointerEnter(obj, tooltip, isBottomLine, isTranslation, translationSubCat, isTopLine); };
		highlight.OnPointerExited += (GameObject go) => { PointerExit(); };
	}

	/// <summary>
	/// Same as AddTooltipToButton, but the box is placed beside otherLocation while hovering obj.
	/// </summary>
	public static void AddTooltipToButtonOnOtherLocation(GameObject obj, GameObject otherLocation, string tooltip, bool isBottomLine = false, bool isTranslation = false, string translationSubCat = "InGame", bool isTopLine = false)
	{
		ButtonHighlight highlight = obj.AddComponent<ButtonHighlight>();
		highlight.OnPointerEntered += (GameObject go) => { PointerEnter(otherLocation, tooltip, isBottomLine, isTranslation, translationSubCat, isTopLine); };
		highlight.OnPointerExited += (GameObject go) => { PointerExit(); };
	}

	/// <summary>
	/// Removes the hover tooltip from obj. TimeLineButton and the menu toggles use it while their
	/// menu is open.
	/// </summary>
	public static void RemoveToolTip(GameObject obj)
	{
		ButtonHighlight highlight = obj.GetComponent<ButtonHighlight>();
		if(highlight)
		{
			GameObject.DestroyImmediate(highlight);
		}
	}

	/// <summary>
	/// Replaces the tooltip text by removing the old highlight before adding a new one.
	/// DestroyImmediate removes it at once rather than at the end of the frame.
	/// </summary>
	public static void ChangeTooltipButton(GameObject obj, string tooltip, bool isBottomLine = false, bool isTranslation = false, string translationSubCat = "InGame", bool isTopLine = false)
	{
		ButtonHighlight oldHighlight = obj.GetComponent<ButtonHighlight>();
		if(oldHighlight)
		{
			GameObject.DestroyImmediate(oldHighlight);
		}

		ButtonHighlight newHighlight = obj.AddComponent<ButtonHighlight>();
		newHighlight.OnPointerEntered += (GameObject go) => { PointerEnter(obj, tooltip, isBottomLine, isTranslation, translationSubCat, isTopLine); };
		newHighlight.OnPointerExited += (GameObject go) => { PointerExit(); };
	}
	#endregion

	#region Private_Functions
	/// <summary>
	/// The tooltip box is instantiated once, on first hover, and reused afterward.
	/// </summary>
	private static void PointerEnter(GameObject obj, string tooltip, bool isBottomLine, bool isTranslation, string translationSubCat, bool isTopLine)
	{
		if(!TooltipBoxRect)
		{
			GameObject spawnParent = GameObject.Find(SpawnLocation);
			GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("UI/UIUtilities/TooltipBox"), spawnParent.transform);
			TooltipBoxRect = go.GetComponent<RectTransform>();
			TooltipBoxText = go.GetComponentInChildren<TextMeshProUGUI>();
		}
		if(isTranslation)
		{
			// For translated text the Localize term is set to the form subcategory/key, for
			// example InGame/UNDO.
			TooltipBoxText.gameObject.GetComponent<Localize>().Term = translationSubCat + "/" + tooltip;
		}
		else
		{
			TooltipBoxText.text = tooltip;
		}

		// The width grows with character count: 30 plus 13 per character. A 10-character text
		// gives 30 + 130 = 160 units.
		float newWidth = 30 + TooltipBoxText.text.Length * 13;

		TooltipBoxRect.sizeDelta = new Vector2(newWidth, TooltipBoxRect.sizeDelta.y);

		// Moving to last sibling draws the box above the other children of the spawn parent.
		TooltipBoxRect.transform.SetAsLastSibling();
		TooltipBoxRect.gameObject.SetActive(true);
		ToolTipFollowBox = obj.GetComponent<RectTransform>();

		_toolTipBottomLine = isBottomLine;
		_toolTipTopLine = isTopLine;

		UpdateToolbox();
		_toolTipVisible = true;
	}

	/// <summary>
	/// Picks pivot and offset by where the followed button sits horizontally, testing left edge,
	/// left half, right edge, then the rest in that order. Offsets multiply the button's rect size
	/// by the canvas scale to convert to world units. Only the bottom-line variant uses the left
	/// and right edge cases.
	/// </summary>
	private static void UpdateToolbox()
	{
		if(!_canvasRect)
		{
			_canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
		}

		// Near the left edge, within 1.5 box widths of x = 0, the box grows rightward from its
		// bottom-left corner, 5 units right of the button and one button height up. A 160-wide box
		// switches to this case left of x = 240.
		if(ToolTipFollowBox.transform.position.x < TooltipBoxRect.sizeDelta.x * 1.5f && _toolTipBottomLine)
		{
			//LEFT
			TooltipBoxRect.pivot = new Vector2(0, 0);
			TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position + new Vector3(5, _toolTipBottomLine ? ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y : 0, 0);
			return;
		}
		// Left half of the canvas. The half width comes from the unscaled canvas size, while the
		// button x is a world position.
		if(_canvasRect.sizeDelta.x / 2 > ToolTipFollowBox.transform.position.x)
		{
			//MIDDLE
			if(_toolTipTopLine)
			{
				TooltipBoxRect.pivot = new Vector2(0.5f, 1f);
				TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position + new Vector3(0, -(ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y), 0);
			}
			else
			{
				// Bottom-line tooltips sit centered above the button. Others sit at its right
				// edge, vertically centered.
				TooltipBoxRect.pivot = new Vector2(_toolTipBottomLine ? 0.5f : 0, _toolTipBottomLine ? 0 : 0.5f);
				TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position + new Vector3(_toolTipBottomLine ? 0 : ToolTipFollowBox.rect.width * _canvasRect.transform.localScale.x, _toolTipBottomLine ? ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y : 0, 0);
			}
			return;
		}
		// Near the right edge, within one box width of the scaled canvas width, a bottom-line box
		// grows leftward from its bottom-right corner, 5 units left of the button.
		if(ToolTipFollowBox.transform.position.x > _canvasRect.sizeDelta.x * _canvasRect.transform.localScale.x - TooltipBoxRect.sizeDelta.x && _toolTipBottomLine)
		{
			//RIGHT
			TooltipBoxRect.pivot = new Vector2(1, 0);
			TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position + new Vector3(-5, _toolTipBottomLine ? ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y : 0, 0);
			return;
		}

		//POST - RIGHT_OUTSIDE
		if(_toolTipTopLine)
		{
			TooltipBoxRect.pivot = new Vector2(0.5f, 1f);
			TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position + new Vector3(0, -(ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y + ToolTipFollowBox.rect.height * 1.5f), 0);
		}
		else
		{
			TooltipBoxRect.pivot = new Vector2(_toolTipBottomLine ? 0.5f : 1f, _toolTipBottomLine ? 0 : 0.5f);
			TooltipBoxRect.transform.position = ToolTipFollowBox.transform.position - new Vector3(_toolTipBottomLine ? 0 : ToolTipFollowBox.rect.width * _canvasRect.transform.localScale.x, _toolTipBottomLine ? -(ToolTipFollowBox.rect.height * _canvasRect.transform.localScale.y) : 0, 0);
		}
	}

	/// <summary>
	/// Hides the shared box and stops the per-frame repositioning. It does nothing while the box is
	/// not yet created.
	/// </summary>
	private static void PointerExit()
	{
		if(TooltipBoxRect)
		{
			TooltipBoxRect.gameObject.SetActive(false);
			_toolTipVisible = false;
		}
	}
	/// <summary>
	/// Removes the controller handlers that Open added, so the input component does not call a
	/// destroyed window.
	/// </summary>
	public void OnDestroy()
	{
		if (GameManager.Instance.HasPlayerInput) {
			//Remove listeners for controller ui changes
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationRight -=
				BackToSelectionRight;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationTop -=
				BackToSelectionTop;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationBottom -=
				BackToSelectionBottom;
			GameManager.Instance.PlayerInputComponent.ClickMenuActivationLeft -=
				BackToSelectionLeft;
			GameManager.Instance.PlayerInputComponent.ClickMenuDeactivation -= GoToFreeMode;
			GameManager.Instance.PlayerInputComponent.ControllerChanged -= GoToFreeMode;
		}
	}

	void OpenMenu()
	{
		if(GameManager.Instance != null)
		{
			GameManager.Instance.OpenMenu();
		}
	}

	/// <summary>
	/// Runs per-frame work: three menu width animations, side scroll easing, tooltip tracking and
	/// outside-input closing. It ends with the top bar refresh.
	/// </summary>
	public void Update()
	{
		if(_timeLineOpen && _playSlideTimelineAnimation)
		{
			if(_slideRect.sizeDelta.x <= _slideSize)
			{
				// Lerp with factor speed times deltaTime eases the width toward the target,
				// covering a fixed share of the remaining gap each frame.
				float newWidth = Mathf.Lerp(_slideRect.sizeDelta.x, _slideSize, _sliderSpeed * Time.deltaTime);

				_slideRect.sizeDelta = new Vector2(newWidth, _slideRect.sizeDelta.y);
			}
			else
			{
				_playSlideTimelineAnimation = false;
			}
		}

		if(!_timeLineOpen && _playSlideTimelineAnimation)
		{
			// Closing eases toward 100. Once under 110, the timeline buttons are disabled, the
			// menu is hidden and its tooltip comes back.
			if(_slideRect.sizeDelta.x >= 100 + 10)
			{
				float newWidth = Mathf.Lerp(_slideRect.sizeDelta.x, 100, _sliderSpeed * Time.deltaTime);

				_slideRect.sizeDelta = new Vector2(newWidth, _slideRect.sizeDelta.y);
			}
			else
			{
				Button[] buttons = _timeLineObject.GetComponentsInChildren<Button>();
				foreach(Button id in buttons)
				{
					id.enabled = false;
				}

				_playSlideTimelineAnimation = false;
				_timeLineObject.gameObject.SetActive(false);

				AddTooltipToButtonOnOtherLocation(_changeTimeline.gameObject, _timeLineToolTipObject, "CHANGE_TIME_PEROID", false, true);
			}
		}

		if(_colorOpen && _playSlideColorAnimation)
		{
			if(_colorRect.sizeDelta.x <= _colorSizeMax)
			{
				// The target is 30 beyond the limit, so the width does cross 280 and the opening
				// animation can end. Closing aims at 30 to cross 60 in the same way.
				float newWidth = Mathf.Lerp(_colorRect.sizeDelta.x, _colorSizeMax + 30, _sliderSpeed * Time.deltaTime);

				_colorRect.sizeDelta = new Vector2(newWidth, _colorRect.sizeDelta.y);
			}
			else
			{
				_playSlideColorAnimation = false;
			}
		}

		if(!_colorOpen && _playSlideColorAnimation)
		{
			if(_colorRect.sizeDelta.x >= _colorSizeMin)
			{
				float newWidth = Mathf.Lerp(_colorRect.sizeDelta.x, _colorSizeMin - 30, _sliderSpeed * Time.deltaTime);

				_colorRect.sizeDelta = new Vector2(newWidth, _colorRect.sizeDelta.y);
			}
			else
			{
				Button[] colorButtons = _colorObject.GetComponentsInChildren<Button>();
				foreach(Button id in colorButtons)
				{
					id.enabled = false;
				}

				_playSlideColorAnimation = false;
				_colorObject.gameObject.SetActive(false);

				ChangeTooltipButton(_changeColor.gameObject, "CHANGE_BACKGROUND_COLOR", false, true);
			}
		}

		if(_saveLoadOpen && _playSlideSaveLoadAnimation)
		{
			if(_saveLoadRect.sizeDelta.x <= _saveLoadSizeMax)
			{
				float newWidth = Mathf.Lerp(_saveLoadRect.sizeDelta.x, _saveLoadSizeMax + 30, _sliderSpeed * Time.deltaTime);

				_saveLoadRect.sizeDelta = new Vector2(newWidth, _saveLoadRect.sizeDelta.y);
			}
			else
			{
				_playSlideSaveLoadAnimation = false;
			}
		}

		if(!_saveLoadOpen && _playSlideSaveLoadAnimation)
		{
			if(_saveLoadRect.sizeDelta.x >= _SaveLoadSizeMin)
			{
				float newWidth = Mathf.Lerp(_saveLoadRect.sizeDelta.x, _SaveLoadSizeMin - 30, _sliderSpeed * Time.deltaTime);

				_saveLoadRect.sizeDelta = new Vector2(newWidth, _saveLoadRect.sizeDelta.y);
			}
			else
			{
				Button[] colorButtons = _saveLoadObject.GetComponentsInChildren<Button>();
				foreach(Button id in colorButtons)
				{
					id.enabled = false;
				}

				_playSlideSaveLoadAnimation = false;
				_saveLoadObject.gameObject.SetActive(false);

				ChangeTooltipButton(_saveLoadButton.gameObject, "SAVE_LOAD", false, true);
			}
		}

		// The side scroll moves only vertically toward the chosen category's y and stops within
		// 0.01 units.
		if(_newMovePos && Math.Abs(_sideScroll.transform.position.y - _newMovePos.position.y) > 0.01f)
		{
			Vector3 calc = _sideScroll.transform.position;
			calc.y = Mathf.Lerp(_sideScroll.transform.position.y, _newMovePos.position.y,  _sideScrollSpeed * Time.deltaTime);
			_sideScroll.transform.position = calc;
		}

		if(_toolTipVisible)
		{
			UpdateToolbox();
		}

		// With a mouse, a left click on anything but a button named in the list closes the color
		// menu. With a controller, focus that is empty, or on an object that is neither listed nor
		// the color button, closes it.
		if(_colorOpen)
		{
			if(PlayerInput.UsingController == false)
			{
				if(Input.GetMouseButtonDown(0) && !UIRaycast.CheckIfHit<Button>(NamesToCheckColor))
				{
					ToggleColorSideMenu();
				}
			}
			else
			{
				if(EventSystem.current.currentSelectedGameObject == null)
				{
					ToggleColorSideMenu();
				}
				else if((!NamesToCheckColor.Contains(EventSystem.current.currentSelectedGameObject.name)) && EventSystem.current.currentSelectedGameObject != _changeColor.gameObject)
				{
					ToggleColorSideMenu();
				}
			}
		}

		if(_saveLoadOpen)
		{
			if(PlayerInput.UsingController == false)
			{
				if(Input.GetMouseButtonDown(0) && !UIRaycast.CheckIfHit<Button>(NamesToCheckSave))
				{
					ToggleSaveLoadSideMenu();
				}
			}
			else
			{
				if(EventSystem.current.currentSelectedGameObject == null)
				{
					ToggleSaveLoadSideMenu();
				}
				else if((!NamesToCheckSave.Contains(EventSystem.current.currentSelectedGameObject.name)))
				{
					ToggleSaveLoadSideMenu();
				}
			}
		}

		ShowTopBarLogic();
	}

	/// <summary>
	/// Closes the map name display and removes the path handles. Hides the editor grid canvas and
	/// destroys the active window's object.
	/// </summary>
	public override void Close()
	{
		MapNameDisplay.ActiveUIWindow.Close();
		ClearSpawnedWaypoints();

		GameManager.Instance.EditorPlayer.ToggleCanvas(false);
		if(ActiveUIWindow)
		{
			Destroy(ActiveUIWindow.gameObject);
		}
	}

	/// <summary>
	/// Orders names alphabetically, except when both contain digits and the same text remains after
	/// removing the first digit run. Those compare by number: Tree2 before Tree10, where plain text
	/// order puts Tree10 first. A digit run too long for int falls back to text order.
	/// </summary>
	static int SortByName(GameObject o1, GameObject o2)
	{
		string _prefix1 = Regex.Match(o1.name, @"\d+").Value;
		string _prefix2 = Regex.Match(o2.name, @"\d+").Value;

		// Replace removes every occurrence of that digit run, so A1B1 becomes AB.
		if(_prefix1 != "" && _prefix2 != "" && o1.name.Replace(_prefix1, "") == o2.name.Replace(_prefix2, ""))
		{
			string _number1 = Regex.Match(o1.name, @"\d+").Value;
			string _number2 = Regex.Match(o2.name, @"\d+").Value;
			int s1 = 0;
			int s2 = 0;

			if(int.TryParse(_number1, out s1) && int.TryParse(_number2, out s2))
			{
				return s1.CompareTo(s2);
			}
		}

		return o1.name.CompareTo(o2.name);
	}

	/// <summary>
	/// Rebuilds the item strip from _allObjects. It keeps prefabs of the selected period and
	/// category whose names contain the search text, ignoring case, then sorts them with
	/// SortByName. An empty search keeps every match.
	/// </summary>
	private void OnResetType(bool FirstTime = false)
	{
		ResetContent(FirstTime);
		SpawnCategoryInList(FirstTime);

		List<GameObject> sortedList = new List<GameObject>();

		foreach(GameObject go in _allObjects)
		{
			// Every prefab in the folder needs a UniqueIdentificationComponent, or this line
			// throws.
			UniqueIdentificationComponent comp = go.GetComponent<UniqueIdentificationComponent>();
			if(comp.CurrentTimePeriode == _selectedTimePeriode && comp.CurrentCategory == _selectedCategroy)
			{
				if(_searchText == "" || go.gameObject.name.CaseInsensitiveContains(_searchText))
				{
					sortedList.Add(go);
				}
			}
		}

		sortedList.Sort(SortByName);

		foreach(GameObject go in sortedList)
		{
			SpawnObjectInList(go);
		}

		StartCoroutine(RefreshTopContent());
	}

	/// <summary>
	/// Disabling the layout group for two frames and enabling it again makes it lay out the newly
	/// spawned items.
	/// </summary>
	private IEnumerator RefreshTopContent()
	{
		_topContent.enabled = false;
		yield return null;
		yield return null;
		_topContent.enabled = true;
	}

	/// <summary>
	/// Spawns one item button at the right end of the strip and widens the content. With a 100-wide
	/// item and a gap of 20, the first goes at x = 20 and the content becomes 120 wide; the second
	/// goes at x = 140.
	/// </summary>
	private void SpawnObjectInList(GameObject obj)
	{
		ListItem newListItem = Instantiate(_listItem.gameObject).GetComponent<ListItem>();
		newListItem.transform.SetParent(_topContent.transform);

		Vector2 pos = _topContent.GetComponent<RectTransform>().sizeDelta;
		pos.y = 0;
		pos.x += _marge;

		newListItem.transform.localPosition = pos;
		_topContent.GetComponent<RectTransform>().sizeDelta += new Vector2(newListItem.GetComponent<RectTransform>().rect.width + _marge, 0);
		newListItem.transform.localScale = new Vector3(1, 1, 1);

		newListItem.ChangeImgage(obj);

		newListItem.name = obj.name;

		ItemsInList.Add(newListItem.gameObject);

		// Item tooltips are bottom-line translations under the subcategory Items_ plus the
		// prefab's time period name.
		AddTooltipToButton(newListItem.gameObject, obj.name, true, true, "Items_" + obj.GetComponentInChildren<UniqueIdentificationComponent>().CurrentTimePeriode.ToString(), false);

		// Restores the strip's start position and halts scroll inertia, so each rebuild starts
		// scrolled to the beginning.
		_topContent.GetComponent<RectTransform>().position = _initialPosition;
		_topContent.transform.parent.parent.GetComponent<ScrollRect>().StopMovement();
	}

	/// <summary>
	/// Builds one entry per Category value, stacked downward, only on the first build. Each entry
	/// takes 110 units (80 plus the 30 gap), so the first sits at y = -30 and the second at y =
	/// -140.
	/// </summary>
	private void SpawnCategoryInList(bool FirstTime)
	{
		if(FirstTime == false)
			return;

		foreach(Category enumValue in Enum.GetValues(typeof(Category)))
		{
			GameObject obj = Instantiate(_catItem.gameObject);
			obj.transform.SetParent(_sideContentCategory.transform);

			Vector2 pos = -_sideContentCategory.GetComponent<RectTransform>().sizeDelta;
			pos.y -= _margeCat;
			pos.x = 0;

			obj.transform.localPosition = pos;
			_sideContentCategory.GetComponent<RectTransform>().sizeDelta += new Vector2(0, 80 + _margeCat);

			LevelEditorIconData.CategoryDescription description = GameManager.Instance.IconData.GetCategoryDescription(enumValue);
			Sprite defaultSprite = description.Default;
			Sprite selectedIndicator = description.Selected;

			CategoryItem categoryItem = obj.transform.GetComponent<CategoryItem>();
			
			CategoryInList.Add(obj.gameObject);
			obj.gameObject.name = enumValue.ToString();
			obj.transform.localScale = new Vector3(1, 1, 1);

			if(categoryItem != null)
			{
				// The selected category shows its selected icon and side marker. Pressed,
				// highlighted and focused states also use the selected icon.
				categoryItem.Icon.sprite = _selectedCategroy == enumValue ? selectedIndicator : defaultSprite;

				categoryItem.CategoryButton.onClick.RemoveAllListeners();
				// enumValue is the foreach variable, which C# gives a fresh copy per iteration, so
				// each listener selects its own category.
				categoryItem.CategoryButton.onClick.AddListener(() => { SelectCategory(enumValue, categoryItem.gameObject.GetComponent<RectTransform>()); });
				categoryItem.SideImage.enabled = _selectedCategroy == enumValue;

				SpriteState state = new SpriteState();
				state.pressedSprite = selectedIndicator;
				state.highlightedSprite = selectedIndicator;
				state.selectedSprite = selectedIndicator;

				categoryItem.CategoryButton.spriteState = state;

				if(FirstTime && _selectedCategroy == enumValue)
				{
					// ignoreReset only sets the scroll target here, because OnResetType is already
					// building the item list for this category.
					SelectCategory(enumValue, categoryItem.gameObject.GetComponent<RectTransform>(), true);
				}
			}

			AddTooltipToButton(obj.gameObject, description.TranlationKey, false, true);
		}
	}

	/// <summary>
	/// Destroys the spawned items in reverse and zeroes the content size. Categories go only when
	/// firstTime is set. Destroy takes effect at the end of the frame, but the lists are emptied at
	/// once.
	/// </summary>
	private void ResetContent(bool FirstTime)
	{
		for(int i = ItemsInList.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(ItemsInList[i]);
			ItemsInList[i] = null;
			ItemsInList.RemoveAt(i);
		}

		ItemsInList.Clear();

		_topContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

		if(FirstTime)
		{
			for(int i = CategoryInList.Count - 1; i >= 0; i--)
			{
				GameObject.Destroy(CategoryInList[i]);
				CategoryInList[i] = null;
				CategoryInList.RemoveAt(i);
			}


			CategoryInList.Clear();
			_sideContentCategory.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
		}
	}

	/// <summary>
	/// Controller entry into the top bar. It ignores the request while the bar is hidden, makes
	/// every panel interactable and focuses the bar's first Selectable. If the bar has none, it
	/// focuses any Selectable in the scene.
	/// </summary>
	public void BackToSelectionTop()
	{
		if(TopPanel.gameObject.activeInHierarchy == false)
		{
			return;
		}

		BottomPanel.interactable = true;
		LeftPanel.interactable = true;
		RightPanel.interactable = true;
		TopPanel.interactable = true;
		PlayerInput.StartMenuBehaviorController = true;

		if(Selectable.allSelectableCount > 0)
		{
			Selectable sel = TopPanel.GetComponentInChildren<Selectable>();
			if(sel)
			{
				SetHighlightedUIObject(sel.gameObject);
			}
			else
			{
				SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
			}
		}
		CurrentMenuState = BuilderMenuState.Top;
	}

	/// <summary>
	/// Controller entry into the bottom panel. It focuses the remembered child by name when found,
	/// otherwise the panel's first Selectable, otherwise any Selectable in the scene.
	/// </summary>
	public void BackToSelectionBottom()
	{
		BottomPanel.interactable = true;
		LeftPanel.interactable = true;
		RightPanel.interactable = true;
		TopPanel.interactable = true;
		PlayerInput.StartMenuBehaviorController = true;

		if(LAST_BOTTOM_SELECTION == string.Empty)
		{
			if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = BottomPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}
		else
		{
			Transform t = StaticFunctions.FindDeepChild(BottomPanel.transform, LAST_BOTTOM_SELECTION);
			if(t)
			{
				SetHighlightedUIObject(t.gameObject);
			}
			else if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = BottomPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}
		CurrentMenuState = BuilderMenuState.Bottom;
	}

	/// <summary>
	/// Same as the bottom case, but with no remembered child it prefers the first button in the
	/// category list.
	/// </summary>
	public void BackToSelectionLeft()
	{
		BottomPanel.interactable = true;
		LeftPanel.interactable = true;
		RightPanel.interactable = true;
		TopPanel.interactable = true;
		PlayerInput.StartMenuBehaviorController = true;

		if(LAST_LEFT_SELECTION == string.Empty)
		{
			if(_sideContentCategory.GetComponentInChildren<Button>() != null)
			{
				SetHighlightedUIObject(_sideContentCategory.GetComponentInChildren<Button>().gameObject);
			}
			else if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = LeftPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}
		else
		{
			Transform t = StaticFunctions.FindDeepChild(LeftPanel.transform, LAST_LEFT_SELECTION);
			if(t)
			{
				SetHighlightedUIObject(t.gameObject);
			}
			else if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = LeftPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}
		CurrentMenuState = BuilderMenuState.Left;
	}

	/// <summary>
	/// Same pattern for the right panel, with the undo button as the default focus.
	/// </summary>
	public void BackToSelectionRight()
	{
		BottomPanel.interactable = true;
		LeftPanel.interactable = true;
		RightPanel.interactable = true;
		TopPanel.interactable = true;
		PlayerInput.StartMenuBehaviorController = true;

		if (LAST_RIGHT_SELECTION == string.Empty)
		{
			if(_undoButton.GetComponent<Selectable>() != null)
			{
				SetHighlightedUIObject(_undoButton.gameObject);
			}
			else if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = RightPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}
		else
		{
			Transform t = StaticFunctions.FindDeepChild(RightPanel.transform, LAST_RIGHT_SELECTION);
			if(t)
			{
				SetHighlightedUIObject(t.gameObject);
			}
			else if(Selectable.allSelectableCount > 0)
			{
				Selectable sel = RightPanel.GetComponentInChildren<Selectable>();
				if(sel)
				{
					SetHighlightedUIObject(sel.gameObject);
				}
				else
				{
					SetHighlightedUIObject(Selectable.allSelectablesArray[0].gameObject);
				}
			}
		}

		CurrentMenuState = BuilderMenuState.Right;
	}

	/// <summary>
	/// Leaves controller panel navigation. It clears focus, shows or hides the panel toggles and
	/// search field for the input device, and closes both side menus. Also wired to the
	/// controller-change event so the layout follows the device.
	/// </summary>
	public void GoToFreeMode()
	{
		if(PlayerInput.UsingController)
		{
			if(_leftPanelButton != null)
			{
				_leftPanelButton.gameObject.SetActive(false);
			}
			if(_topPanelButton != null)
			{
				_topPanelButton.gameObject.SetActive(false);
			}
			if(_rightPanelButton != null)
			{
				_rightPanelButton.gameObject.SetActive(false);
			}
			if(_inputFieldItems)
			{
				_inputFieldItems.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			if(BottomPanel != null)
			{
				BottomPanel.interactable = true;
			}
			if(LeftPanel != null)
			{
				LeftPanel.interactable = true;
			}
			if(RightPanel != null)
			{
				RightPanel.interactable = true;
			}
			if(TopPanel != null)
			{
				TopPanel.interactable = true;
			}

			if(_leftPanelButton != null)
			{
				_leftPanelButton.gameObject.SetActive(true);
			}
			if(_topPanelButton != null)
			{
				_topPanelButton.gameObject.SetActive(true);
			}
			if(_rightPanelButton != null)
			{
				_rightPanelButton.gameObject.SetActive(true);
			}
			if(_inputFieldItems)
			{
				_inputFieldItems.transform.parent.gameObject.SetActive(true);
			}
		}

		PlayerInput.StartMenuBehaviorController = false;

		SetHighlightedUIObject(null);
		// CurrentMenuState goes back to None only at the end of the frame, so code running later
		// this frame still sees the panel that was left.
		StartCoroutine(SetLateEnumMode());
		if(_colorOpen)
		{
			if(!PlayerInput.UsingController)
			{
				if(Input.GetMouseButtonDown(0) && !UIRaycast.CheckIfHit<Button>(NamesToCheckColor))
				{
					ToggleColorSideMenu();
				}
			}
			else if(GameManager.Instance.RewiredPlayer.GetButtonDown(PlayerInput.MENU_CONFIRM_INPUT))
			{
				if(EventSystem.current.currentSelectedGameObject == null)
				{
					ToggleColorSideMenu();
				}
				else
				{
					foreach(string s in NamesToCheckColor)
					{
						if(EventSystem.current.currentSelectedGameObject.name != s && EventSystem.current.currentSelectedGameObject.name != _changeColor.gameObject.name)
						{
							ToggleColorSideMenu();
						}
					}
				}
			}
		}

		// Whatever the checks above did, a menu still open is closed here and the tooltip is
		// hidden.
		if(_saveLoadOpen)
		{
			ToggleSaveLoadSideMenu();
		}

		if(_colorOpen)
		{
			ToggleColorSideMenu();
		}

		PointerExit();
	}

	private IEnumerator SetLateEnumMode()
	{
		yield return new WaitForEndOfFrame();
		CurrentMenuState = BuilderMenuState.None;
	}

	/// <summary>
	/// With changeGrid false it applies the current flag without flipping it. Either way the flag
	/// is saved to settings and pushed to the editor canvas and the button icon.
	/// </summary>
	private void ToggleGrid(bool changeGrid = true)
	{
		if(GameManager.Instance)
		{
			if(changeGrid)
			{
				_showGrid = !_showGrid;
				if(_showGrid)
				{
					ChangeTooltipButton(_showGridButton.gameObject, "HIDE_GRID", false, true);
				}
				else
				{
					ChangeTooltipButton(_showGridButton.gameObject, "SHOW_GRID", false, true);
				}
			}

			GameManager.LevelBuilderSettings.GridEnabled = _showGrid;
			GameManager.Instance.EditorPlayer.ToggleCanvas(_showGrid);
			if(_showGridButton != null)
			{
				_showGridButton.gameObject.GetComponent<Image>().sprite = _showGrid ? GameManager.Instance.IconData.GridOn : GameManager.Instance.IconData.GridOf;
			}
		}
	}

	private void UndoButton()
	{
		if(GameManager.Instance)
		{
			// The last clicked object is cleared before undoing.
			LevelEditorPlayer.LastClickedObject = null;
			GameManager.Instance.EditorPlayer.UndoAction();
		}
	}

	private void RedoButton()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.RedoAction();
		}
	}

	private void DeleteButton()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.Delete();
		}
	}

	/// <summary>
	/// Calls the press and the release back to back, so one click acts as a press followed at once
	/// by its release.
	/// </summary>
	private void ScaleUpButton()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.ScaleUp();
			GameManager.Instance.EditorPlayer.ScaleUpReleased();
		}
	}

	private void ScaleDownButton()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.ScaleDown();
			GameManager.Instance.EditorPlayer.ScaleDownReleased();
		}
	}

	private void FlipButton()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.FlipAsset();
		}
	}

	private void Duplicate()
	{
		if(GameManager.Instance)
		{
			GameManager.Instance.EditorPlayer.DuplicateButton();
		}
	}

	/// <summary>
	/// Flips the timeline menu. Opening removes the tooltip, shows the menu, enables its buttons
	/// and starts at width 110, just above the close threshold. Closing only sets flags; Update
	/// finishes the work and restores the tooltip.
	/// </summary>
	private void TimeLineButton()
	{
		_timeLineOpen = !_timeLineOpen;
		_playSlideTimelineAnimation = true;

		if(_timeLineOpen)
		{
			LevelBuilderUIWindow.RemoveToolTip(_changeTimeline.gameObject);

			_timeLineObject.gameObject.SetActive(true);
			Button[] buttons = _timeLineObject.GetComponentsInChildren<Button>();
			foreach(Button id in buttons)
			{
				id.enabled = true;
			}

			_slideRect.sizeDelta = new Vector2(100 + 10, _slideRect.sizeDelta.y);
		}
	}

	/// <summary>
	/// Same pattern as TimeLineButton for the color menu. Update hides it and restores its tooltip
	/// once it has shrunk.
	/// </summary>
	private void ToggleColorSideMenu()
	{
		_colorOpen = !_colorOpen;
		_playSlideColorAnimation = true;

		if(_colorOpen)
		{
			LevelBuilderUIWindow.RemoveToolTip(_changeColor.gameObject);

			_colorObject.gameObject.SetActive(true);
			Button[] colorButtons = _colorObject.GetComponentsInChildren<Button>();
			foreach(Button id in colorButtons)
			{
				id.enabled = true;
			}

			_colorRect.sizeDelta = new Vector2(100 + 10, _colorRect.sizeDelta.y);
		}
	}

	private void ToggleSaveLoadSideMenu()
	{
		_saveLoadOpen = !_saveLoadOpen;
		_playSlideSaveLoadAnimation = true;

		if(_saveLoadOpen)
		{
			LevelBuilderUIWindow.RemoveToolTip(_saveLoadButton.gameObject);

			_saveLoadObject.gameObject.SetActive(true);
			Button[] colorButtons = _saveLoadObject.GetComponentsInChildren<Button>();
			foreach(Button id in colorButtons)
			{
				id.enabled = true;
			}
			// Gives a controller immediate focus on the publish button.
			StaticFunctions.FindDeepChild(_saveLoadObject.transform, "PublishButton").GetComponent<Button>().Select();
			_saveLoadRect.sizeDelta = new Vector2(100 + 10, _saveLoadRect.sizeDelta.y);
		}
	}

	/// <summary>
	/// Ignores objects whose tag is not a TimePeriodeColor name. Otherwise it closes the menu,
	/// brings the swatch to the front, recolors the menu button and editor background, and saves
	/// the choice.
	/// </summary>
	private void ChangeColor(GameObject gameObjecTransform)
	{
		TimePeriodeColor TimolineColor;

		if(Enum.TryParse(gameObjecTransform.tag, out TimolineColor))
		{
			ToggleColorSideMenu();
			gameObjecTransform.transform.parent.SetAsFirstSibling();
			_changeColor.GetComponent<Image>().color = gameObjecTransform.GetComponent<Image>().color;

			GameManager.Instance.CanvasPanel.ChangeColorEditor(gameObjecTransform.GetComponent<Image>().color);

			_selectedColor = TimolineColor;
			GameManager.LevelBuilderSettings.LastColor = _selectedColor;
		}
	}

	/// <summary>
	/// A period without its DLC opens the store prompt and then refreshes the button's lock visuals
	/// with the result, leaving the menu open. Otherwise the menu closes, and only a different
	/// period rebuilds the item list.
	/// </summary>
	private void ChangeTimeLine(Image image, Transform gameObjecTransform)
	{
		TimePeriode selectedTime = gameObjecTransform.GetComponent<LevelBuilderTimelineSelectionButton>().LinkedTimeperiod;
		if(!DLCManager.IsDLCTimeperiodAvailable(selectedTime))
		{
			// Ask the player for a confirmation to go to dlc
			StartCoroutine(DLCManager.ShowDLCStorePrompt(selectedTime, (bool unlocked) =>
			{
				gameObjecTransform.GetComponent<LevelBuilderTimelineSelectionButton>().IsDLCAvailable = unlocked;
				gameObjecTransform.GetComponent<LevelBuilderTimelineSelectionButton>().UpdateDLCLockstateVisuals();
			}));
			return;
		}

		gameObjecTransform.SetAsFirstSibling();
		_changeTimeline.GetComponent<Image>().sprite = image.sprite;

		TimeLineButton();

		if(selectedTime == _selectedTimePeriode)
			return;

		_selectedTimePeriode = selectedTime;
		GameManager.LevelBuilderSettings.LastTimePeriode = _selectedTimePeriode;
		OnResetType();
	}

	/// <summary>
	/// Sets the side scroll target and saves the category. The item list is rebuilt unless
	/// ignoreReset is set.
	/// </summary>
	private void SelectCategory(Category cat, RectTransform pos, bool ignoreReset = false)
	{
		_newMovePos = pos;
		_selectedCategroy = cat;
		GameManager.LevelBuilderSettings.LastCategory = _selectedCategroy;

		if(ignoreReset)
			return;

		OnResetType();
	}

	/// <summary>
	/// An unsaved level, one with an empty name, gets an error whose confirm opens the save window
	/// and closes this one. Otherwise it clears the selection and applies the saved background
	/// color. Characters and interactive objects go back to their start state before the objective
	/// UI opens.
	/// </summary>
	private void StartPlayMode()
	{
		if(GameManager.Instance.CurrentLevelName == "")
		{
			GameManager.CreateErrorWindow(
				() => 
				{
					SaveUIWindow.OpenWindow();
					Close();
				}, 
				"SAVE_MAP_BEFORE_PLAYING_TEXT",
				"ERROR_TITLE_TEXT",
				false);
			return;
		}
		GameManager.Instance.EditorPlayer.ClearSelection();
		if(PlayEditSwapUI.ActiveUIWindow)
		{
			GameManager.Instance.IsPlaying = true;
		}
		GameManager.Instance.CanvasPanel.ChangeColorPlay(GameManager.Instance.BackgroundColors[(int)GameManager.LevelBuilderSettings.LastColor]);

		foreach(CharacterMovebehaviour character in CharacterMovebehaviour.Characters)
		{
			character.ResetToInitialLocation();
		}

		foreach(UniqueIdentificationComponent comp in UniqueIdentificationComponent.AllUniqueObjects)
		{
			if(comp.GetComponent<InteractableObject>())
			{
				comp.GetComponent<InteractableObject>().ResetToStart();
			}
			if(comp.GetComponent<AnimationHandler>())
			{
				comp.GetComponent<AnimationHandler>().ResetAnimation();
			}
		}
		
		// The coroutine runs on GameManager, so it keeps running if this window's object is
		// destroyed.
		GameManager.Instance.StartCoroutine(GameManager.OpenObjectiveUI(true, true));
	}

	/// <summary>
	/// Slides the left panel between x = 0 and its own negative width. The timeline button's parent
	/// is hidden while the panel is collapsed.
	/// </summary>
	private void MoveLeftPanel()
	{
		RectTransform rect = LeftPanel.GetComponent<RectTransform>();

		if(rect.anchoredPosition.x == 0)
		{
			_changeTimeline.gameObject.transform.parent.gameObject.SetActive(false);
			rect.anchoredPosition = new Vector3(-rect.sizeDelta.x, rect.anchoredPosition.y);
		}
		else
		{
			_changeTimeline.gameObject.transform.parent.gameObject.SetActive(true);
			rect.anchoredPosition = new Vector3(0, rect.anchoredPosition.y);
		}
	}

	/// <summary>
	/// Slides the bottom item panel between y = 0 and its negative height, then rebuilds the item
	/// list.
	/// </summary>
	private void MoveTopPanel()
	{
		RectTransform rect = BottomPanel.GetComponent<RectTransform>();

		if(rect.anchoredPosition.y == 0)
		{
			rect.anchoredPosition = new Vector2(0, -rect.sizeDelta.y);
		}
		else
		{
			rect.anchoredPosition = new Vector2(0, 0);
		}

		OnResetType();
	}

	/// <summary>
	/// Slides the right panel off to its own width and back. The tools object is shown only while
	/// the panel is in place.
	/// </summary>
	private void MoveRightPanel()
	{
		RectTransform rect = RightPanel.GetComponent<RectTransform>();

		if(rect.anchoredPosition.x == 0)
		{
			rect.anchoredPosition = new Vector2(rect.sizeDelta.x, rect.anchoredPosition.y);
			_toolsObject.SetActive(false);
		}
		else
		{
			rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
			_toolsObject.SetActive(true);
		}
	}

	/// <summary>
	/// Receives the negation of _showObjectives from the button. Only ToggleObjectiveButton changes
	/// that flag and the icon.
	/// </summary>
	private void HideObjectives(bool show)
	{
		_objectivesUI.ToggleVisibility(show);
	}

	/// <summary>
	/// Saves the visibility and updates the hide/show button's tooltip and icon to match.
	/// </summary>
	public void ToggleObjectiveButton(bool show)
	{
		GameManager.LevelBuilderSettings.ObjectivesVisible = show;
		_showObjectives = show;
		if(_showObjectives)
		{
			ChangeTooltipButton(_hideObjectives.gameObject, "HIDE_OBJECTIVES", false, true);
		}
		else
		{
			ChangeTooltipButton(_hideObjectives.gameObject, "SHOW_OBJECTIVES", false, true);
		}

		_hideObjectives.gameObject.GetComponent<Image>().sprite = _showObjectives ? GameManager.Instance.IconData.ObjectivesOn : GameManager.Instance.IconData.ObjectivesOff;
	}

	/// <summary>
	/// Rebuilds the item strip for a new search text, keeping the current categories. Unlike
	/// OnResetType it does not sort, so items appear in prefab array order.
	/// </summary>
	public void SpawnItemsWith(string name)
	{
		ResetContent(false);
		_searchText = name;

		foreach(GameObject go in _allObjects)
		{
			UniqueIdentificationComponent comp = go.GetComponent<UniqueIdentificationComponent>();
			if(comp.CurrentTimePeriode == _selectedTimePeriode && comp.CurrentCategory == _selectedCategroy && go.gameObject.name.CaseInsensitiveContains(_searchText))
			{

				SpawnObjectInList(go);
			}
		}

		StartCoroutine(RefreshTopContent());
	}

	private void SaveGame()
	{
		SaveUIWindow.OpenWindow();
		Close();
	}

	private void LoadGame()
	{
		LoadUIWindow.OpenWindow();
		Close();
	}

	/// <summary>
	/// Publishing needs remote saving allowed and a locally saved level; either failure shows an
	/// error and returns to free mode. Objective hint texts are then checked for banned words. Only
	/// a clean level reaches the confirmation, and the window closes right after showing it.
	/// </summary>
	private void PublishGame()
	{
		if(!GameManager.Instance.CanSaveRemote)
		{
			GameManager.CreateErrorWindow(
				() =>
				{	
					GoToFreeMode();
				}, 
				"CANNOT_UPLOAD_TWICE",
				"ERROR_TITLE_TEXT",
				false);
			return;
		}

		if(GameManager.Instance.CurrentLevelName == "")
		{
			GameManager.CreateErrorWindow(
				() =>
				{	
					GoToFreeMode();
				}, 
				"SAVE_LOCALLY_TEXT",
				"ERROR_TITLE_TEXT",
				false);
			return;
		}
		HashSet<string> badWords = new HashSet<string>();
		bool bad = false;
		
		// Offending hints are cleaned in place with the banned words removed, and the words found
		// are collected without duplicates.
		foreach(UniqueIdentificationComponent id in UniqueIdentificationComponent.AllUniqueObjects)
		{
			InteractableObject pre = id.GetComponent<InteractableObject>();
			if(pre && pre.IsObjectiveToFind && !string.IsNullOrEmpty(pre.TooltipToFindObject) && BadWordManager.Contains(pre.TooltipToFindObject))
			{
				bad = true;
				badWords.UnionWith(BadWordManager.GetAll(pre.TooltipToFindObject));
				pre.TooltipToFindObject = BadWordManager.ReplaceAll(pre.TooltipToFindObject, false, "", "");
			}
		}
		
		if(bad)
		{
			// The error text is the translated message, a blank line, then the words joined by
			// commas. Two words give message, newline, space, newline, then w1, w2.
			string final = I2.Loc.LocalizationManager.GetTermTranslation("InGame/ILLEGAL_WORD_ERROR_TEXT");
			if(badWords.Count > 0)
			{
				final += "\n \n";
				bool first = false;
				foreach(string word in badWords)
				{
					if(first)
					{
						final += ", ";
					}
					else
					{
						first = true;
					}
					final += word;
				}
			}
			GameManager.CreateErrorWindow(
			() =>
			{
				return;
			}, 
			final,
			"ERROR_TITLE_TEXT",
			false,
			false);
			return;
		}
		
		// Yes marks the game as playing and starts remote save verification on GameManager. No
		// goes back to editor mode.
		GameManager.CreateConfirmationWindow(
			() =>
			{
				GameManager.Instance.IsPlaying = true;
        		GameManager.Instance.StartCoroutine(GameManager.Instance.StartRemoteSaveVerification());
			},
			() =>
			{
				GameManager.Instance.OpenEditorMode();
			},
			"SAVE_MAP_REMOTE_CONFIRM_TEXT",
			"PUBLISH_MAP_TEXT",
			false, "YES", "NO", true);

		Close();
	}

	/// <summary>
	/// Shows the buttons that fit the selected object and sizes the bar to their count times the
	/// objective button's width. A plain object counts 3: the base slot, objective and layer. Being
	/// an objective, a building or a character each adds one, up to 6. Controller focus is saved
	/// and put back afterward.
	/// </summary>
	public void RebuildTopContent()
	{
		if(_CurrentSelectedObject == null)
		{
			DisableTopBar();
			return;
		}

		GameObject select = EventSystem.current.currentSelectedGameObject;

		SetHighlightedUIObject(null);

		byte buttonCount = 1; //BackgroundSelection
		_objectiveButton.gameObject.SetActive(true);
		buttonCount++;
		if(_CurrentSelectedObject.GetComponent<InteractableObject>() ? _CurrentSelectedObject.GetComponent<InteractableObject>().IsObjectiveToFind : false)
		{
			buttonCount++;
			_objectiveButton.image.sprite = GameManager.Instance.IconData.IsObjectifOn;
			_tooltipButton.gameObject.SetActive(true);
		}
		else
		{
			_objectiveButton.image.sprite = GameManager.Instance.IconData.IsObjectifOff;
			_tooltipButton.gameObject.SetActive(false);
		}

		if(_CurrentSelectedObject.GetComponent<InteractableBuilding>())
		{
			buttonCount++;
			_toggleInside.gameObject.SetActive(true);
			if(_CurrentSelectedObject.GetComponent<InteractableBuilding>().IsShowingBuilding)
			{
				_toggleInside.image.sprite = GameManager.Instance.IconData.HouseOutside;
			}
			else
			{
				_toggleInside.image.sprite = GameManager.Instance.IconData.HouseInside;
			}
		}
		else
		{
			_toggleInside.gameObject.SetActive(false);
		}

		_foregroundBackgroundButton.gameObject.SetActive(true);

		// Layers 0 to 2 each have an icon. Any other value only logs an error and keeps the old
		// sprite.
		switch(_CurrentSelectedObject.GetComponent<UniqueIdentificationComponent>().GetLayer())
		{
			case 0:
			_foregroundBackgroundButton.image.sprite = GameManager.Instance.IconData.BackgroundForeground1;
			break;

			case 1:
			_foregroundBackgroundButton.image.sprite = GameManager.Instance.IconData.BackgroundForeground2;
			break;

			case 2:
			_foregroundBackgroundButton.image.sprite = GameManager.Instance.IconData.BackgroundForeground3;
			break;

			default:
			Debug.LogError("TO MUCH LAYERS");
			break;
		}
		buttonCount++;

		// Characters get path handles drawn. Otherwise the path line is cleared.
		if(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>())
		{
			buttonCount++;
			UpdateInputVectors();
		}
		else if(_pathRenderer)
		{
			_pathRenderer.positionCount = 0;
		}

		if(MapNameDisplay.ActiveUIWindow)
		{
			MapNameDisplay.ActiveUIWindow.Close();
		}

		_topBar.GetComponent<RectTransform>().sizeDelta = new Vector2(_objectiveButton.gameObject.GetComponent<RectTransform>().sizeDelta.x * buttonCount, _topBar.GetComponent<RectTransform>().sizeDelta.y);
		_topBar.SetActive(true);
		// The name label uses the term Items_ plus the period, a slash, and the object's name.
		_itemLocalizedName.Term = "Items_" + _CurrentSelectedObject.GetComponentInChildren<UniqueIdentificationComponent>().CurrentTimePeriode.ToString() + "/" + _CurrentSelectedObject.GetComponent<UniqueIdentificationComponent>().ObjectName;

		SetHighlightedUIObject(select);
	}

	/// <summary>
	/// Clears focus, then restores it half a second later.
	/// </summary>
	IEnumerator SetSelectedObject(GameObject select)
	{
		SetHighlightedUIObject(null);
		yield return new WaitForSeconds(0.5f);
		SetHighlightedUIObject(select);
	}

	/// <summary>
	/// Toggles the objective flag on every selected object after releasing their drag. An object
	/// whose identification number is shared by another live object cannot be an objective, and
	/// meeting one stops the loop. A new objective may get an InteractableObject added by code, and
	/// the user is asked for a hint. Clearing the flag removes a component that code added.
	/// </summary>
	private void PressObjective()
	{
		InteractableObject inter = null;

		foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
		{
			id.OnRelease();
		}

		foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
		{
			InteractableObject pre = id.GetComponent<InteractableObject>();
			if(ObjectiveOfTypeExists(id.GetComponent<UniqueIdentificationComponent>()))
			{
				if(pre)
				{
					pre.IsObjectiveToFind = false;
				}

				GameManager.CreateErrorWindow(
					() =>
					{
					},
					"ONLY_UNIQUE_ITEMS_OBJECTIVE_TEXT",
					"ERROR_TITLE_TEXT",
					false);

				// These early returns skip the remaining selected objects and the objective list
				// refresh below.
				RebuildTopContent();
				return;
			}
			else if(!pre || pre.IsObjectiveToFind == false)
			{
				// The objective limit is checked before the flag is set, so an object is never
				// marked past the maximum.
				if(ObjectivesDisplayUI.ActiveUIWindow.MaxObjectiveAmountReached())
				{
					GameManager.CreateErrorWindow(
						() =>
						{
						},
						"MAX_OBJECTIVES_REACHED_TEXT",
						"ERROR_TITLE_TEXT",
						false);

					RebuildTopContent();
					return;
				}

				if(!pre)
				{
					pre = id.gameObject.AddComponent<InteractableObject>();
					pre.AddedThroughCode = true;
				}
				pre.IsObjectiveToFind = true;

				GameManager.CreateConfirmationWindow(
					() =>
					{
						AddToolTip();
					},
					() =>
					{
					},
					"SET_HINT_TEXT",
					"SET_HINT_TITLE",
					false, "YES", "NO", true);

				if(!inter)
				{
					inter = pre;
				}
			}
			else if(pre)
			{
				if(pre.AddedThroughCode)
				{
					pre.IsObjectiveToFind = false;
					// A component that only exists to carry the flag is destroyed rather than left
					// behind.
					GameObject.Destroy(pre);
				}
				else
				{
					pre.IsObjectiveToFind = false;
				}
			}
		}

		if(ObjectivesDisplayUI.ActiveUIWindow)
		{
			ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
		}

		RebuildTopContent();
	}

	/// <summary>
	/// Works only when the current object has an InteractableObject. It releases the drag and opens
	/// an input box prefilled with the existing hint. Confirming applies the text to every selected
	/// object; cancel returns to free mode.
	/// </summary>
	private void AddToolTip()
	{
		if(_CurrentSelectedObject && _CurrentSelectedObject.GetComponent<InteractableObject>())
		{
			foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
			{
				id.OnRelease();
			}

			GameManager.CreateInputWindow(ChangeToolTip, () => { GoToFreeMode(); }, _CurrentSelectedObject.GetComponent<InteractableObject>().TooltipToFindObject, "CHANGE_OBJECT_TOOLTIP");
		}
	}

	private void ChangeToolTip(string ToolTipText)
	{
		foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
		{
			InteractableObject pre = id.GetComponent<InteractableObject>();
			if(pre)
			{
				pre.TooltipToFindObject = ToolTipText;
			}
		}
	}

	/// <summary>
	/// One object steps to its next layer. With several, the first steps and the rest take the
	/// layer it returns, so all end on the same layer.
	/// </summary>
	private void CycleTroughDepthLayer()
	{
		if(LevelEditorPlayer.CurrentSelectedObjects.Count == 1)
		{
			LevelEditorPlayer.CurrentSelectedObjects[0].GetComponent<UniqueIdentificationComponent>().CylceTroughLayers();
		}
		else
		{
			int nuberToSet = LevelEditorPlayer.CurrentSelectedObjects[0].GetComponent<UniqueIdentificationComponent>().CylceTroughLayers();
			for(int i = 1; i < LevelEditorPlayer.CurrentSelectedObjects.Count; i++)
			{
				LevelEditorPlayer.CurrentSelectedObjects[i].GetComponent<UniqueIdentificationComponent>().ChangeDepthLayer(nuberToSet);
			}
		}

		RebuildTopContent();
	}

	/// <summary>
	/// Expects every selected object to be an InteractableBuilding. The button appears only when
	/// exactly one building is selected.
	/// </summary>
	public void OnBuildingInsideToggled()
	{
		foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
		{
			id.GetComponent<InteractableBuilding>().ToggleInside();
		}

		RebuildTopContent();
	}

	/// <summary>
	/// Rebuilds the handles, then returns the draggable handle at idx, which must be below the
	/// rebuilt handle count.
	/// </summary>
	public DragableWaypoint AddNewDragableWaypoing(int idx)
	{
		UpdateInputVectors();
		return _waypoints[idx].GetComponent<DragableWaypoint>();
	}

	/// <summary>
	/// Respawns path handles for a single selected character and makes it the current object. One
	/// stored location gets only an insert handle, 0.1 below the character, with index 1. With
	/// more, location 0 is pinned to the character's current position and every location gets a
	/// draggable handle.
	/// </summary>
	public void UpdateInputVectors()
	{
		ClearSpawnedWaypoints();

		if(LevelEditorPlayer.CurrentSelectedObjects.Count != 1)
		{
			return;
		}
		
		_CurrentSelectedObject = LevelEditorPlayer.CurrentSelectedObjects[0];
		if(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>() == null)
		{
			return;
		}
		if(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations.Count == 1)
		{
			AddableWaypoint added = Instantiate(_addableWaypoint).GetComponent<AddableWaypoint>();
			added.name = "AddableWaypoint";
			added.transform.position = _CurrentSelectedObject.transform.position - new Vector3(0,0.1f,0);
			added.Initialize(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>(), 1);
			_addableWaypoints.Add(added.gameObject);
			return;
		}
		else if(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations.Count > 1)
		{
			_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations[0] = _CurrentSelectedObject.transform.position;
		}

		for(int i = 0; i < _CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations.Count; i++)
		{
			DragableWaypoint waypoint = Instantiate(_waypoint).GetComponent<DragableWaypoint>();
			waypoint.name = "Waypoint_" + i;
			waypoint.Initialize(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>(), i);
			_waypoints.Add(waypoint.gameObject);
		}

		UpdateDrawLinesForPath();
	}

	/// <summary>
	/// Draws the path as a closed loop by repeating the first location, so 3 locations give 4 line
	/// points. The insert handles are then replaced. Fewer than two locations clears the line.
	/// </summary>
	public void UpdateDrawLinesForPath()
	{
		if(_CurrentSelectedObject == null || _CurrentSelectedObject.GetComponent<CharacterMovebehaviour>() == null ||
			_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations.Count <= 1)
		{
			if(_pathRenderer)
			{
				_pathRenderer.positionCount = 0;
			}
			return;
		}

		List<Vector3> path = new List<Vector3>();
		foreach(Vector2 vec in _CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations)
		{
			path.Add(vec);
		}
		path.Add(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>().MoveLocations[0]);
		if(_pathRenderer)
		{
			_pathRenderer.positionCount = path.Count;
			_pathRenderer.SetPositions(path.ToArray());
		}

		for(int i = _addableWaypoints.Count - 1; i >= 0; i--)
		{
			Destroy(_addableWaypoints[i]);
		}
		_addableWaypoints.Clear();

		// Each segment at least 2 units long gets an insert handle at its midpoint, carrying the
		// index of the segment's later point. From (0,0) to (4,0) the handle goes at (2,0) with
		// index 1. The closing segment's index equals the location count.
		for(int i = 1; i < path.Count; i++)
		{
			Vector3 dirAndDist = path[i-1] - path[i];
			float dist = dirAndDist.magnitude;

			if(dist < 2f)
			{
				// Only create a new waypoint segment if there is enough space
				continue;
			}

			Vector3 directionPos = (dirAndDist/dist) * (dist / 2f);

			AddableWaypoint added = Instantiate(_addableWaypoint).GetComponent<AddableWaypoint>();
			added.name = "AddableWaypoint";
			added.transform.position = path[i] + directionPos;
			added.Initialize(_CurrentSelectedObject.GetComponent<CharacterMovebehaviour>(), i);
			_addableWaypoints.Add(added.gameObject);
		}
	}

	/// <summary>
	/// Destroys all draggable and insert handles and clears the path line. Close,
	/// UpdateInputVectors and DisableTopBar all use it.
	/// </summary>
	public void ClearSpawnedWaypoints()
	{
		for(int i = _waypoints.Count - 1; i >= 0; i--)
		{
			Destroy(_waypoints[i]);
		}
		_waypoints.Clear();

		for(int i = _addableWaypoints.Count - 1; i >= 0; i--)
		{
			Destroy(_addableWaypoints[i]);
		}
		_addableWaypoints.Clear();

		if(_pathRenderer)
		{
			_pathRenderer.positionCount = 0;
		}
	}

	public void ResetCurrentSelected()
	{
		_CurrentSelectedObject = null;
	}

	/// <summary>
	/// True when another, non-deleted object has the same identification number. As a side effect
	/// it clears that other object's objective flag and refreshes the objective list.
	/// </summary>
	private bool ObjectiveOfTypeExists(UniqueIdentificationComponent id)
	{
		foreach(UniqueIdentificationComponent uic in UniqueIdentificationComponent.AllUniqueObjects)
		{
			if(uic != id && !uic.GetComponent<UniqueIdentificationComponent>().IsDeleted && uic.IdentificationNumber == id.IdentificationNumber)
			{
				if(uic.GetComponent<InteractableObject>())
				{
					uic.GetComponent<InteractableObject>().IsObjectiveToFind = false;
					if(ObjectivesDisplayUI.ActiveUIWindow)
					{
						ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
					}
				}
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Called every frame from Update. A pause window hides the bar, and holding a waypoint skips
	/// all work so handles are not rebuilt mid-drag. The bar is rebuilt only when the single
	/// selected object or the selection count changes, and is hidden for several objects. While the
	/// first selected object is being moved, the handles are rebuilt each frame so they follow it.
	/// </summary>
	private void ShowTopBarLogic()
	{
		if(IngamePauseUIWindow.ActiveUIWindow)
		{
			DisableTopBar();
			return;
		}
		else if(GameManager.Instance.EditorPlayer.IsHoldingWaypoint)
		{
			return;
		}

		if(LevelEditorPlayer.CurrentSelectedObjects.Count == 0 || LevelEditorPlayer.CurrentSelectedObjects[0] == null ||
			LevelEditorPlayer.CurrentSelectedObjects[0].GetComponent<UniqueIdentificationComponent>() == null)
		{
			_previousAmountCount = -1;
			DisableTopBar();
			return;
		}

		if(LevelEditorPlayer.CurrentSelectedObjects.Count == 1)
		{
			if(_CurrentSelectedObject != LevelEditorPlayer.CurrentSelectedObjects[0] || _previousAmountCount != LevelEditorPlayer.CurrentSelectedObjects.Count)
			{
				_previousAmountCount = LevelEditorPlayer.CurrentSelectedObjects.Count;
				_CurrentSelectedObject = LevelEditorPlayer.CurrentSelectedObjects[0];
				RebuildTopContent();
			}
		}
		else
		{
			_previousAmountCount = LevelEditorPlayer.CurrentSelectedObjects.Count;
			DisableTopBar();
		}

		if(LevelEditorPlayer.CurrentSelectedObjects[0].ClickAndDragComponent.IsMoving())
		{
			UpdateInputVectors();
            return;
        }
	}

	/// <summary>
	/// Hides the top bar. A path stays drawn while any selected object is a character, and the
	/// current object is kept in that case. Otherwise the handles are cleared and the current
	/// object is reset.
	/// </summary>
	public void DisableTopBar()
	{
		if(MapNameDisplay.ActiveUIWindow)
		{
			MapNameDisplay.CreateMapNameDisplay();
		}
		_topBar.SetActive(false);

		if(_pathRenderer && _pathRenderer.positionCount != 0)
		{
			foreach(SelectedObject id in LevelEditorPlayer.CurrentSelectedObjects)
			{
				if(id && id.GetComponent<CharacterMovebehaviour>())
				{
					UpdateDrawLinesForPath();
					return;
				}
			}

			UpdateDrawLinesForPath();
			ClearSpawnedWaypoints();
			_CurrentSelectedObject = null;
		}
		else
		{
			_CurrentSelectedObject = null;
		}
	}

	#endregion

	/// <summary>
	/// Sets controller focus through the event system; passing null clears it.
	/// </summary>
	private void SetHighlightedUIObject(GameObject newObject)
	{
		EventSystem.current.SetSelectedGameObject(newObject);
	}
}

/// <summary>
/// Button tags must match these names, and each value's number is its index into
/// GameManager.Instance.BackgroundColors.
/// </summary>
public enum TimePeriodeColor
{
	Color0 = 0,
	Color1 = 1,
	Color2 = 2,
	Color3 = 3,
	Color4 = 4,
	Color5 = 5,
	Color6 = 6,
	Color7 = 7,
	Color8 = 8,
	Color9 = 9,
	ColorAll = 10
}

/// <summary>
/// Which editor panel controller navigation is in; None is free mode.
/// </summary>
public enum BuilderMenuState
{
	None, Left, Right, Bottom, Top
}
