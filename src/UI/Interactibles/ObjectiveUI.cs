/*
 * Builds and runs the in-game objective bar as a single window that CreateUI spawns under the
 * canvas. On Start it finds its child widgets by fixed paths, wires the menu and next-level
 * buttons, and clones a template entry for each objective ObjectiveManager holds. Clicking a
 * completed entry with the mouse plays a found effect and moves the camera to that object.
 * CompleteObjective tints entries by name, scrolls the match into view, and compares completed
 * objects with the next level's required finds, which either replays the lock animation or unlocks
 * the next-level button after a delay. Tooltips show either raw text or a localization term built
 * from a time-period prefix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using I2.Loc;
using UnityEngine.EventSystems;

public class ObjectiveUI : MonoBehaviour
{
    /// <summary>
    /// CreateUI looks up this path with GameObject.Find and parents the new window under it.
    /// </summary>
    public const string SpawnLocation = "Canvas/SafeArea";
    /// <summary>
    /// Resources path of the prefab that carries this component; Instantiate clones that prefab's
    /// whole GameObject.
    /// </summary>
    public const string WindowLocation = "UI/PlayerUI/ObjectiveUI";

    private TextMeshProUGUI _objectiveTooltip;
    private GameObject _objectiveTooltipBox;
    private Transform _scrollViewContentTransform;
    private GameObject _exampleObject;
    private RectTransform _bottomBar;
    private RectTransform _canvasRect;
    private Button _nextLevelButton;
    private GameObject _lockObject;
    private TextMeshProUGUI _lockText;
    private GameObject _foundEffect;
    private ObjectiveManager.ObjectivesToComplete _lastPressedObject;
    /// <summary>
    /// Seconds used three ways: the minimum gap before the same objective can retrigger its found
    /// effect, the lifetime of that effect, and the delay before the unlock animation enables the
    /// button.
    /// </summary>
    private const float TIME_BETWEEN_PRESSES = 2.5f;
    /// <summary>
    /// Absolute Time.time deadline rather than a countdown; each accepted press sets it to
    /// Time.time + TIME_BETWEEN_PRESSES.
    /// </summary>
    private float _timeUntilNewPress;
    private Button _menuButton;
    /// <summary>
    /// First objective button chosen for controller navigation; UpdateHintLoop wraps back to it
    /// when there is nothing further to the right.
    /// </summary>
    private Selectable _firstObjective;

    /// <summary>
    /// CreateUI destroys any previous window before it assigns a new instance, so only one window
    /// is tracked at a time.
    /// </summary>
    public static ObjectiveUI ActiveUIWindow { get; private set; }
    /// <summary>
    /// Horizontal gap after each entry, used by both GetSize and ScrollObjectiveIntoView to work
    /// out the width of one slot.
    /// </summary>
    private float _margin = 10;
    private float _convasBordermargin = 5;
    private Color CompleteColor = new Color(0.7f, 1, 0.3f);
    /// <summary>
    /// Entries created by AddObjective, in creation order. GetSize sizes the bar from the count,
    /// and CompleteObjective finds entries by GameObject name.
    /// </summary>
    public List<GameObject> ObjectivesUIList = new List<GameObject>();
    public static List<string> LevelDataList = new List<string>();

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so the old window can still exist briefly
    /// next to the new one. Creating the window also switches GameManager into PlayMode.
    /// </summary>
    public static void CreateUI()
    {
        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }

        GameObject spawnParent = GameObject.Find(SpawnLocation);
        ActiveUIWindow = Instantiate(Resources.Load<ObjectiveUI>(WindowLocation), spawnParent.transform);
        GameManager.CurrentMode = CurrentState.PlayMode;
    }


    /// <summary>
    /// Closes the map-name display first, then destroys whichever window is the active one, which
    /// may not be this instance.
    /// </summary>
    public void Close()
    {
        MapNameDisplay.ActiveUIWindow.Close();

        if (ActiveUIWindow)
        {
            Destroy(ActiveUIWindow.gameObject);
        }
    }

    private void Start()
    {
        // Uses Unity's implicit bool conversion, which is false both when there is no instance and
        // when the instance has been destroyed.
        bool hasGameManager = GameManager.Instance;

        // gets and sets button functions
        if (hasGameManager)
        {
            // set up the next level button only when not loaded from a custom map
            if (GameManager.Instance.IsInPlayMode && DBManager.CurrentMapInfo == null)
            {
                // This branch runs only in play mode on a built-in level, where
                // DBManager.CurrentMapInfo is null.
                Transform nextLevelTransform = transform.Find("NextLevelButton");
                if (nextLevelTransform)
                {
                    _nextLevelButton = nextLevelTransform.GetComponent<Button>();
                    if (_nextLevelButton)
                    {
                        _nextLevelButton.onClick.AddListener(OpenNextLevel);
                        _nextLevelButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);

                        // The button starts locked. It becomes interactable only through
                        // PlayUnlockAnimation, and PlayFoundObjectAnimation locks it again.
                        _nextLevelButton.interactable = false;
                        _lockObject = _nextLevelButton.transform.Find("LockV2")?.gameObject;
                        _lockText = _nextLevelButton.transform.Find("LockV2/LockInfo")?.GetComponent<TextMeshProUGUI>();

                        LevelBuilderUIWindow.AddTooltipToButton(_nextLevelButton.gameObject, "NEXT_LEVEL", false, true, "InGame");
                    }
                }
            }
            else
            {
                // In every other case the button is hidden and _nextLevelButton stays null, so
                // Update skips the controller glyph handling.
                Transform nextLevelTransform = transform.Find("NextLevelButton");
                if (nextLevelTransform)
                {
                    nextLevelTransform.gameObject.SetActive(false);
                }
            }
        }

        // These paths are fixed by the prefab hierarchy; renaming a child leaves the matching
        // field null.
        _scrollViewContentTransform = transform.Find("ScaleUIObject/BottomBar/Scroll View/Viewport/Content");
        _exampleObject = _scrollViewContentTransform?.Find("Example")?.gameObject;
        _bottomBar = StaticFunctions.FindDeepChild(transform, "BottomBar")?.GetComponent<RectTransform>();
        _objectiveTooltipBox = transform.Find("ScaleUIObject/BottomBar/ObjectiveTooltip")?.gameObject;
        _objectiveTooltip = _objectiveTooltipBox.transform.Find("ObjectiveTooltipText")?.GetComponent<TextMeshProUGUI>();
        if(_objectiveTooltip)
        {
            // Attaches a Localize component up front. ShowTooltip later sets its Term for
            // translated text and adds one again only if it is missing.
            _objectiveTooltip.gameObject.AddComponent<Localize>().Term = "";
        }

        // grab reference to buttons
        _menuButton = transform.Find("MenuButton")?.GetComponent<Button>();
        if (_menuButton)
        {
            _menuButton.onClick.AddListener(OpenMenu);
            if (hasGameManager)
            // start sound if in game manager
            {
                _menuButton.onClick.AddListener(GameManager.Instance.PlayButtonClickSound);
            }
        }
        HideTooltip();
        // The canvas width caps the bar in GetSize, so it must be set before the loop below,
        // because every AddObjective call runs GetSize.
        _canvasRect = GameObject.Find("Canvas")?.GetComponent<RectTransform>();

        // Set up ui for already picked up objects
        foreach (ObjectiveManager.ObjectivesToComplete objective in ObjectiveManager.Instance.ObjectiveObjects)
        {
            // Builds an entry for each objective ObjectiveManager already holds when the window
            // opens.
            AddObjective(objective);
        }

        if (_menuButton)
        {
            _menuButton.gameObject.SetActive(true);
        }

        if (PlayerInput.UsingController)
        {
            // With a controller, the first objective button gets focus so navigation starts inside
            // the bar.
            BackToSelectionBottom();
        }
        ObjectiveManager.Instance?.CanContinueToNextLevel();

        // Updates objective ui ("collected/remaining") if is not loaded from a custom map
        if (hasGameManager && GameManager.Instance.IsInPlayMode && DBManager.CurrentMapInfo == null && !GameManager.Instance.IsSavingRemote)
        {
            // UpdateNextLevelInfo depends on _nextLevelButton and _lockObject, which are set only
            // under the same play-mode, built-in-level condition used earlier.
            UpdateNextLevelInfo();
        }

        // Show map name display
        MapNameDisplay.CreateMapNameDisplay();
    }

    /// <summary>
    /// Runs every frame. With a controller it shows the Xbox glyph and lets the Flip button open
    /// the next level; with a mouse it hides all three glyph children.
    /// </summary>
    private void Update()
    {
        if (PlayerInput.UsingController)
        {
            //if there is a next level button - set it to be xbox
            if (_nextLevelButton)
            {
                EnableXboxButtons();
                if (GameManager.Instance.RewiredPlayer.GetButtonDown("Flip"))
                {
                    OpenNextLevel();
                    return;
                }
            }
        }
        else
        {
            if (_nextLevelButton)
            {
                DisableAll();
            }
        }
    }

    /// <summary>
    /// When OpenMenu is released, moves the selection to the right-hand neighbour of the current
    /// selection, or wraps to _firstObjective at the end of the row.
    /// </summary>
    void UpdateHintLoop()
    {
        if (GameManager.Instance.RewiredPlayer.GetButtonUp("OpenMenu"))
        {
            var selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if (selectable == null)
                return;

            //Find the next object to the right, or wrap around to the first objective
            selectable = selectable.FindSelectableOnRight();
            if (selectable == null && _firstObjective != null)
                selectable = _firstObjective;

            selectable?.Select();
        }
    }

    /// <summary>
    /// These helpers look up the glyph children by name on every call, so the XBOX, PS4 and Switch
    /// children must all exist.
    /// </summary>
    private void DisableAll()
    {
        _nextLevelButton.transform.Find("XBOX").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("PS4").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("Switch").gameObject.SetActive(false);
    }

    private void EnableXboxButtons()
    {
        _nextLevelButton.transform.Find("XBOX").gameObject.SetActive(true);
        _nextLevelButton.transform.Find("PS4").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("Switch").gameObject.SetActive(false);
    }

    private void EnablePSButtons()
    {
        _nextLevelButton.transform.Find("XBOX").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("PS4").gameObject.SetActive(true);
        _nextLevelButton.transform.Find("Switch").gameObject.SetActive(false);
    }

    private void EnableSwitchButtons()
    {
        _nextLevelButton.transform.Find("XBOX").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("PS4").gameObject.SetActive(false);
        _nextLevelButton.transform.Find("Switch").gameObject.SetActive(true);
    }

    /// <summary>
    /// Worked example with an entry width of 100, margin 10, border 5 and 3 entries: one slot is
    /// 110, so amount is 335. The content width becomes 320, which is three entries plus two gaps.
    /// The bar width becomes 335, clamped to at most the canvas width.
    /// </summary>
    public void GetSize()
    {
        float extrasize = _exampleObject.GetComponent<RectTransform>().sizeDelta.x + _margin;

        float amount = extrasize * ObjectivesUIList.Count + _convasBordermargin;
        _scrollViewContentTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(amount - _margin - _convasBordermargin, _bottomBar.sizeDelta.y);
        float clampedSize = Mathf.Clamp(amount, 0, _canvasRect.sizeDelta.x);

        _bottomBar.sizeDelta = new Vector2(clampedSize, _bottomBar.sizeDelta.y);
    }

    /// <summary>
    /// Creates a confirmation window that starts the next map, if the next level is unlocked.
    /// </summary>
    private void OpenNextLevel()
    {
        // Only an existing lock object that has been deactivated, which PlayUnlockAnimation does,
        // counts as unlocked. Otherwise the click does nothing. Declining the confirmation also
        // does nothing.
        if (_lockObject && (!_lockObject.activeSelf))
        {
            GameManager.CreateConfirmationWindow(
                () => {
                    GameManager.Instance.StartNextMap();
                },
                () => { },
                "CONTINUE_TO_NEXT_LEVEL",
                "NEXT_LEVEL_TITLE",
                false,
                "YES",
                "NO");
        }
    }

    private void BackToSelectionBottom()
    {
        // Sets the controller menu flag before the selection is changed.
        PlayerInput.StartMenuBehaviorController = true;

        if (_scrollViewContentTransform != null && _scrollViewContentTransform.GetComponentInChildren<Button>() != null)
        {
            EventSystem.current.SetSelectedGameObject(_scrollViewContentTransform.GetComponentInChildren<Button>().gameObject);
            // The button that was selected is remembered as the wrap target for UpdateHintLoop.
            _firstObjective = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
        }
    }

    /// <summary>
    /// Opens in game menu.
    /// </summary>
    private void OpenMenu()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OpenMenu();
        }
    }

    /// <summary>
    /// Add objective to UI.
    /// </summary>
    public void AddObjective(ObjectiveManager.ObjectivesToComplete item)
    {
        UniqueIdentificationComponent uniqueIdentificationComponent = null;
        // check for a valid objective with an identification component
        if (item == null || item.ObjectiveToFind == null || !(uniqueIdentificationComponent = item.ObjectiveToFind.GetComponent<UniqueIdentificationComponent>()))
           return;

        // Each entry is a clone of the Example template inside the scroll content, which is why
        // the clone is activated below.
        GameObject instantiatedObject = Instantiate(_exampleObject, _scrollViewContentTransform);

        // check for instantiation
        if (!instantiatedObject)
        {
            return;
        }

        instantiatedObject.SetActive(true);

        // check for thumb
        Transform thumb = instantiatedObject.transform.Find("Image");
        if (!thumb)
        {
            return;
        }

        Image thumbImage = thumb.GetComponent<Image>();

        // check for image
        if (!thumbImage)
        {
            return;
        }

        if (!uniqueIdentificationComponent)
        {
            return;
        }

        thumbImage.sprite = uniqueIdentificationComponent.UIImage;
        // The thumbnail mirrors the object's horizontal scale. For example, a flipped object with
        // localScale.x of -1 placed in a building scaled 2 gives a thumbnail x-scale of -2; with
        // no building the factor is 1.
        float scale = item.ObjectiveToFind.transform.localScale.x * (uniqueIdentificationComponent.BuildingPlacedIn != null ? uniqueIdentificationComponent.BuildingPlacedIn.transform.localScale.x : 1);
        thumbImage.transform.localScale = new Vector3(scale, 1, 1);
        // The name is copied so CompleteObjective can find this entry by the objective's name.
        // Entries with duplicate names all match.
        instantiatedObject.name = item.ObjectiveToFind.name;

        if (item.IsCompleted)
        {
            Image objectImage = instantiatedObject.GetComponent<Image>();
            if (objectImage)
            {
                // Objectives that were already completed when the window opened start tinted, the
                // same as those completed later.
                objectImage.color = CompleteColor;
            }
        }

        ObjectiveButtonInteractions objectButtonInteraction = instantiatedObject.GetComponent<ObjectiveButtonInteractions>();

        // check for script
        if (!objectButtonInteraction)
        {
            return;
        }

        InteractableObject interactObject = item.ObjectiveToFind.GetComponent<InteractableObject>();
        if (interactObject)
        {
            // An empty hint falls back to fixed English text. The IsTranslationKey flag is copied
            // from the object itself.
            objectButtonInteraction.Tooltip = interactObject.TooltipToFindObject == "" ? "No hint available." : interactObject.TooltipToFindObject;
            objectButtonInteraction.IsTranslationKey = item.ObjectiveToFind.IsTranslationKey;
        }

        // The delegate captures item, so each button reports its own objective.
        instantiatedObject.GetComponent<Button>()?.onClick.AddListener(delegate
        {
            OnButtonPressed(item);
            GameManager.Instance?.PlayButtonClickSound();
        });

        // adding the objective to the list
        ObjectivesUIList.Add(instantiatedObject);
        // getting the size of the scroll ruler
        GetSize();
    }

    private void OnButtonPressed(ObjectiveManager.ObjectivesToComplete objective)
    {
        // if player not using mouse - exit, otherwise start "show found" process.
        if (PlayerInput.UsingController)
        {
            return;
        }

        // if item is not completed - exit, otherwise start "show found" process.
        if (!objective.IsCompleted)
        {
            return;
        }

        // if item == last pressed && has not been enough time, return.
        if (_lastPressedObject == objective && _timeUntilNewPress > Time.time)
        {
            return;
        }

        // destroy previous found effect
        if (_foundEffect)
        {
             Destroy(_foundEffect.gameObject);
        }

        // set time for follow effect
        _timeUntilNewPress = TIME_BETWEEN_PRESSES + Time.time;
        // sets object pressed
        _lastPressedObject = objective;
        // spawns follow effect item
        _foundEffect = Instantiate(Resources.Load<GameObject>("UI/UI_Found"), GameObject.Find("Canvas/Dynamic").transform);
        // iniliate effect
        _foundEffect.GetComponent<PlaceUIItemAtObjectLocation>().ObjectToFollow = objective.ObjectiveToFind.gameObject;
        // play sound of current item found
        objective.ObjectiveToFind.PlaySound();
        // move camera to objective position
        CameraMovement.Instance.SetCameraPosition(objective.ObjectiveToFind.transform.position, false);
        // Destroy effect after move has been done
        Destroy(_foundEffect.gameObject, TIME_BETWEEN_PRESSES);
    }

    /// <summary>
    /// Finds the current level in the collection by DisplayName and checks progress against the
    /// following level. For a collection A,B,C with current level B, the loop matches at i=1 and
    /// uses C's RequiredFinds. If the current level is C, or is not in the list, i reaches 2, where
    /// i+1 equals the count, and the button is hidden.
    /// </summary>
    public void UpdateNextLevelInfo()
    {
        //return if there is no level data
        if (!GameManager.Instance.CurrentLevelData)
        {
            return;
        }

        //check to see which level is current and then get the next level name after
        for (int i = 0; i < GameManager.Instance.CurrentLevelData.LevelCollection.Count; i++)
        {
            //disable button if we are on the last level
            if (i + 1 >= GameManager.Instance.CurrentLevelData.LevelCollection.Count)
            {
                _nextLevelButton.gameObject.SetActive(false);
                return;
            }

            LevelData.LevelTypeData currentLevel = GameManager.Instance.CurrentLevelData.LevelCollection[i];
            if (currentLevel.DisplayName == GameManager.Instance.CurrentLevelName)
            {
                currentLevel = GameManager.Instance.CurrentLevelData.LevelCollection[i + 1];
                if (currentLevel == null)
                {
                    break;
                }

                // Below the requirement, the lock shows a count such as 3/5; at or above it, the
                // unlock coroutine runs.
                if (GameManager.AmountOfCompletedObjects < currentLevel.RequiredFinds)
                {
                    PlayFoundObjectAnimation(GameManager.AmountOfCompletedObjects, currentLevel.RequiredFinds);
                }
                else
                {
                    StartCoroutine(PlayUnlockAnimation(GameManager.AmountOfCompletedObjects, currentLevel.RequiredFinds));
                }
                break;
            }
        }
    }



    /// <summary>
    /// Marks the objective with the given name as completed in the UI.
    /// </summary>
    /// <param name="name">Name of the objective object.</param>
    public void CompleteObjective(string name)
    {
        if (ObjectivesUIList == null)
            return;

        foreach (GameObject objective in ObjectivesUIList)
        {
            if (objective && objective.name == name)
            {
                if (scrollRoutine != null)
                {
                    StopCoroutine(scrollRoutine);
                }

                scrollRoutine = StartCoroutine(ScrollObjectiveIntoView(objective));

                Image image = objective.GetComponent<Image>();
                if (image)
                {
                    image.color = CompleteColor;
                }
            }
        }
        // Updates ui
        if (GameManager.Instance && GameManager.Instance.IsInPlayMode && DBManager.CurrentMapInfo == null && !GameManager.Instance.IsSavingRemote)
        {
            UpdateNextLevelInfo();
        }
    }

    /// <summary>
    /// Kept so that a new completion stops the scroll that is still running.
    /// </summary>
    Coroutine scrollRoutine;
    /// <summary>
    /// -1 means the rest position has not been captured yet; the first scroll records the content's
    /// x position at that moment.
    /// </summary>
    float initialPos = -1;

    IEnumerator ScrollObjectiveIntoView(GameObject item)
    {
        if(initialPos == -1) //initialPos dosn't knnow the position when starting.
        {
            initialPos = _scrollViewContentTransform.transform.position.x;
        }

        float startPos = _scrollViewContentTransform.transform.position.x;
        // Target content x that brings the item one slot from the rest position. For example, with
        // a rest and start position of 0, a slot of 110 and the item at x 550, endPos is -440,
        // which moves the item to 110.
        float endPos = initialPos + (_exampleObject.GetComponent<RectTransform>().sizeDelta.x + _margin) - item.transform.position.x;

        float currentValue = 0;
        Vector3 previousPosition = _scrollViewContentTransform.transform.position;

        while (currentValue < 1)
        {
            // If the content moved since the last step, for example because the player dragged the
            // scroll view, the animation stops.
            if (previousPosition != _scrollViewContentTransform.transform.position)
            {
                //Stop the coroutine as we have no reason to run it any more, its manual interception time
                yield break;
            }

            Vector3 newPos = _scrollViewContentTransform.transform.position;
            newPos.x = Mathf.Lerp(startPos, endPos, currentValue);
            _scrollViewContentTransform.transform.position = newPos;

            previousPosition = _scrollViewContentTransform.transform.position;
            yield return null;
            // The factor of 0.5 makes the lerp take about two seconds. The loop ends once
            // currentValue reaches 1, so the last step applied is below 1 and the content can stop
            // slightly short of endPos.
            currentValue += Time.deltaTime * 0.5f;
        }
    }

    /// <summary>
    /// With translated set, looks for a time-period key inside text and uses prefix/text as the
    /// localization term. For example, "EGYPT_VASE" gives the term "EGYPT/EGYPT_VASE". Without a
    /// match, or without the flag, the raw text is shown.
    /// </summary>
    public void ShowTooltip(string text, Vector2 pos, bool translated = false)
    {
        if (translated)
        {
            foreach (TimePeriode timeperiod in System.Enum.GetValues(typeof(TimePeriode)))
            {
                string tpStr = "";
                switch (timeperiod)
                {
                    case TimePeriode.Prehistory:
                        tpStr = "PREHISTORY";
                        break;
                    case TimePeriode.MiddleAges:
                        tpStr = "MIDDLEAGES";
                        break;
                    case TimePeriode.Egypt:
                        tpStr = "EGYPT";
                        break;
                    case TimePeriode.Western:
                        tpStr = "WESTERN";
                        break;
                    case TimePeriode.Viking:
                        tpStr = "VIKING";
                        break;
                    case TimePeriode.Japan:
                        tpStr = "JAPAN";
                        break;
                    // Other enum values leave tpStr empty, so they are never matched.
                    default:
                        break;
                }

                if (!string.IsNullOrEmpty(tpStr) && text.Contains(tpStr))
                {
                    _objectiveTooltipBox.SetActive(true);
                    _objectiveTooltip.gameObject.SetActive(true);

                    //Set desired tooltip based on which object is picked up.
                    if (_objectiveTooltip.GetComponent<Localize>() == null)
                    {
                        _objectiveTooltip.gameObject.AddComponent<Localize>();
                    }
                    _objectiveTooltip.gameObject.GetComponent<Localize>().Term = tpStr + "/" + text;
                    return;
                }
            }
        }

        _objectiveTooltipBox.SetActive(true);
        _objectiveTooltip.gameObject.SetActive(true);
        _objectiveTooltip.text = text;
    }

    public void HideTooltip()
    {
        _objectiveTooltipBox.SetActive(false);
        _objectiveTooltip.gameObject.SetActive(false);
    }

    public IEnumerator PlayUnlockAnimation(int completedObj, int reqFinds)
    {
        // The count text is written before the animation so the final number shows during the
        // unlock.
        _lockText.text = completedObj + "/" + reqFinds;
        _lockObject.GetComponent<Animator>().ResetTrigger("PlayObjectFound");
        // Both triggers are reset before one is set, so a trigger left over from an earlier call
        // cannot fire afterwards.
        _lockObject.GetComponent<Animator>().ResetTrigger("PlayLevelUnlock");
        _lockObject.GetComponent<Animator>().SetTrigger("PlayLevelUnlock");
        yield return new WaitForSeconds(TIME_BETWEEN_PRESSES);
        // Deactivating the lock is what OpenNextLevel checks, so the button only works after this
        // delay.
        _lockObject.SetActive(false);
        _lockText.enabled = false;
        _nextLevelButton.interactable = true;
    }

    /// <summary>
    /// Relocks the button and replays the found animation with the updated count. It does nothing
    /// when the lock object is missing.
    /// </summary>
    public void PlayFoundObjectAnimation(int completedObj, int reqFinds)
    {
        if (_lockObject != null)
        {
            _lockObject.SetActive(true);
            _lockText.enabled = true;
            _nextLevelButton.interactable = false;
            _lockText.text = completedObj + "/" + reqFinds;
            _lockObject.GetComponent<Animator>().ResetTrigger("PlayLevelUnlock");
            _lockObject.GetComponent<Animator>().ResetTrigger("PlayObjectFound");
            _lockObject.GetComponent<Animator>().SetTrigger("PlayObjectFound");
        }
    }
}
