using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Attached to the Player so that we can take SelectedObjects and change them
/// Contains a list of all objects currently selected, holding down Multi Select button will make it possible to add to the list without losing the objects already in the list
/// </summary>
public class LevelEditorPlayer : MonoBehaviour
{
    #region Public Variables

    /// <summary>
    /// The Actions that have been recorded and saved for the Undo Function
    /// </summary>
    public static List<List<ActionWithObject>> UndoStack { get; } = new List<List<ActionWithObject>>();

    /// <summary>
    /// The MAX number of lists that can be tracked should the editor continue to grow
    /// </summary>
    public static int MaxListCount = 50;

    /// <summary>
    /// The Actions that have been undone and moved to the Redo Function
    /// </summary>
    public static List<List<ActionWithObject>> RedoStack { get; } = new List<List<ActionWithObject>>();

    /// <summary>
    /// Is the Undo Function currently Running
    /// (Used for knowing when an Undo action is executed so we can move it to the Redo list)
    /// </summary>
    public static bool Undoing { get; set; } = false;

    /// <summary>
    /// Is the Redo Function currently Running
    /// (Used for knowing when an Redo action is executed so we know the action came from the Redo List and doesn't need to be saved)
    /// </summary>
    public static bool redoing { get; set; } = false;

    /// <summary>
    /// The SelectedObject currently being held by the user
    /// </summary>
    public static List<SelectedObject> CurrentSelectedObjects { get; set; } = new List<SelectedObject>();

    /// <summary>
    /// Is the Player in the Process of spawning a new object, this is used in the Objective Manager to check whether the user wants to do something with the object or is just spawning something for fun
    /// </summary>
    public static bool SpawnSelection = false;

    /// <summary>
    /// The last object placed (Used for references if the user wants to click the viewpoint button)
    /// </summary>
    public static SelectedObject LastClickedObject = null;

    /// <summary>
    /// All the objects placed by the user that are currently visible
    /// </summary>
    public static List<SelectedObject> CurrentObjects = new List<SelectedObject>();

    /// <summary>
    /// MAX amount of objects that can be currently held in the CurrentObjects list
    /// </summary>
    public static int MaxItemCount = 2000;
    
    /// <summary>
    /// Is the user controlling an object with the right stick on a controller
    /// </summary>
    public static bool ControllerSelection = false;
    #endregion

    #region Private Variables

    private bool _clearRedo;

    /// <summary>
    /// Holds the live scene objects, not snapshots, so a paste uses their state at paste time.
    /// Entries destroyed or deactivated since the copy are skipped.
    /// </summary>
    private List<GameObject> _copiedObjects = new List<GameObject>();

    /// <summary>
    /// A visable box that stretched from the location the user clicks and where the user is dragging the click
    /// </summary>
    private RectTransform _selectedSquare;

    /// <summary>
    /// The start position where the SelectedBox was first created
    /// </summary>
    private Vector3 _selectedRecStartPos;

    /// <summary>
    /// The end position where the SelectedBox was moved to
    /// </summary>
    private Vector3 _selectedRecEndPos;

    /// <summary>
    /// Is the player currently dragging 
    /// this is used so that if the user clicks on an object and then starts dragging we can still show the box
    /// </summary>
    private bool _dragging;
    #endregion

    #region Collecting Variables
    /// <summary>
    /// Is the player currently touching or interacting with a Waypoint
    /// </summary>
    public bool IsHoldingWaypoint { get; set; }
    #endregion

    /// <summary>
    /// Runs when the scene starts up Sets up the buttons needed through events, and spawns the SelectedBox
    /// </summary>
    private void Start()
    {
        // OnDestroy removes the same set of handlers under the same condition; a handler added
        // here must also be removed there.
        if (GameManager.Instance.HasPlayerInput)
        {
            GameManager.Instance.PlayerInputComponent.ClickDragButtonPressed += Selected;
            GameManager.Instance.PlayerInputComponent.ClickDragButtonReleased += OnRelease;
            GameManager.Instance.PlayerInputComponent.ClickUndo += UndoAction;
            GameManager.Instance.PlayerInputComponent.ClickRedo += RedoAction;
            GameManager.Instance.PlayerInputComponent.ClickScaleUp += ScaleUp;
            GameManager.Instance.PlayerInputComponent.ClickScaleDown += ScaleDown;
            GameManager.Instance.PlayerInputComponent.ClickScaleUpRelease += ScaleUpReleased;
            GameManager.Instance.PlayerInputComponent.ClickScaleDownRelease += ScaleDownReleased;
            GameManager.Instance.PlayerInputComponent.ClickDelete += Delete;
            GameManager.Instance.PlayerInputComponent.ClickCopy += Copy;
            GameManager.Instance.PlayerInputComponent.ClickPaste += Paste;
            GameManager.Instance.PlayerInputComponent.ClickCopyPaste += DirectCopy;
            GameManager.Instance.PlayerInputComponent.ClickMultiPaste += DirectCopy;
            GameManager.Instance.PlayerInputComponent.ClickDeSelect += Deselect;
            GameManager.Instance.PlayerInputComponent.ClickMultiSelect += MultiSelect;
            GameManager.Instance.PlayerInputComponent.ClickFlip += FlipAsset;
        }

        var square = Resources.Load<GameObject>("UI/LevelEditorUI/SelectionDragBox");
        if (square)
        {
            // If the parent path is missing, the box is created with no parent.
            _selectedSquare = Instantiate(square, GameObject.Find("Canvas/Dynamic")?.transform).GetComponent<RectTransform>();
            _selectedSquare.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Called when the player enters creation mode through the main menu
    /// </summary>
    public void StartCreationMode()
    {
    }

    /// <summary>
    /// The function to update and check everything in the level editor
    /// Creates and destroys the selection box, checks if the player is hovering over the UI
    /// Checks player input, Undo and Redo, Copy Paste and Delete.
    /// </summary>
    public void Update()
    {
        // While a waypoint is held or the camera moves or zooms, the box keeps its current state
        // and size.
        if (IsHoldingWaypoint || PlayerInput.IsMovingCamera || PlayerInput.IsZoomingCamera)
            return;

        // An active drag goes on even if the mode, menu or UI hover state changes partway through;
        // only an idle editor hides the box here.
        if (!_dragging)
        {
            if (GameManager.CurrentMode != CurrentState.CreateMode || GameManager.IsInMenu || GameManager.HoveringOverUI)
            {
                _selectedSquare.gameObject.SetActive(false);
                _dragging = false;
                return;
            }
        }
        
        if (!PlayerInput.UsingController)
        {
            // A box drag starts only on empty space (no 2D collider under the pointer) and only
            // when nothing is selected.
            if (Input.GetMouseButtonDown(0) && CheckHittingFirstObjectIsGround() && CurrentSelectedObjects.Count == 0)
            {
                _selectedRecStartPos = PlayerInput.GetInputPosition();
                _selectedRecStartPos.z = -10f;
                _selectedRecEndPos = _selectedRecStartPos;
                _dragging = true;
            }

            if (_dragging)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    _selectedSquare.gameObject.SetActive(false);
                    _dragging = false;
                    // The mouse path keeps screen positions; CheckIfObjectIsInRange converts them
                    // to world space.
                    CheckIfObjectIsInRange((_selectedRecStartPos + _selectedRecEndPos) / 2f);
                }

                if (Input.GetMouseButton(0))
                {
                    if (!_selectedSquare.gameObject.activeInHierarchy)
                    {
                        _selectedSquare.gameObject.SetActive(true);
                    }

                    _selectedRecEndPos = PlayerInput.GetInputPosition();
                    _selectedRecEndPos.z = -10f;
                    Vector3 pos = (_selectedRecStartPos + _selectedRecEndPos) / 2f;
                    _selectedSquare.transform.position = pos;

                    // Screen extent is divided by the canvas scale to get sizeDelta; a 300 pixel
                    // drag on a canvas scaled 0.5 gives 600.
                    float width = (Mathf.Abs(_selectedRecStartPos.x - _selectedRecEndPos.x)) / GameObject.Find("Canvas").transform.localScale.x;
                    float height = (Mathf.Abs(_selectedRecStartPos.y - _selectedRecEndPos.y)) / GameObject.Find("Canvas").transform.localScale.y;
                    _selectedSquare.sizeDelta = new Vector2(width, height);
                }
            }
        }
        else
        {
            if (GameManager.Instance.RewiredPlayer.GetButtonDown("DragSelectionControllerButton") && CheckHittingFirstObjectIsGround() && CurrentSelectedObjects.Count == 0)
            {
                // The controller path stores world positions and converts them back to screen
                // space only to draw the box.
                _selectedRecStartPos = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
                _selectedRecStartPos.z = -10f;
                _selectedRecEndPos = _selectedRecStartPos;
                _dragging = true;
            }

            if (_dragging)
            {
                if (GameManager.Instance.RewiredPlayer.GetButtonUp("DragSelectionControllerButton"))
                {
                    _selectedSquare.gameObject.SetActive(false);
                    _dragging = false;
                    CheckIfObjectIsInRangeController(_selectedRecStartPos, _selectedRecEndPos);
                }

                if (GameManager.Instance.RewiredPlayer.GetButton("DragSelectionControllerButton"))
                {
                    if (!_selectedSquare.gameObject.activeInHierarchy)
                    {
                        _selectedSquare.gameObject.SetActive(true);
                    }
                    _selectedRecEndPos = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
                    _selectedRecEndPos.z = -10f;
                    Vector3 pos = (Camera.main.WorldToScreenPoint(_selectedRecStartPos) + Camera.main.WorldToScreenPoint(_selectedRecEndPos)) / 2f;
                    _selectedSquare.transform.position = pos;
                    float width = (Mathf.Abs(Camera.main.WorldToScreenPoint(_selectedRecStartPos).x - Camera.main.WorldToScreenPoint(_selectedRecEndPos).x)) / GameObject.Find("Canvas").transform.localScale.x;
                    float height = (Mathf.Abs(Camera.main.WorldToScreenPoint(_selectedRecStartPos).y - Camera.main.WorldToScreenPoint(_selectedRecEndPos).y)) / GameObject.Find("Canvas").transform.localScale.y;
                    _selectedSquare.sizeDelta = new Vector2(width, height);
                }
            }
        }
    }

    /// <summary>
    /// Runs when a user releases a click, either mouse or controller
    /// Checks if an object has been selected, and prepares it to be drawn again if needed (checks if the object had ran out of Spawn waypoints and needs to show it's first location)
    /// </summary>
    private void OnRelease()
    {
        if (CurrentSelectedObjects == null)
            return;

        // With a controller, the first release after selecting hands the selection to the stick
        // instead of dropping it; the next release drops it.
        if(!ControllerSelection && PlayerInput.UsingController && CurrentSelectedObjects.Count > 0)
        {
            ControllerSelection = true;
        }
        else
        {
            // Objects are released only when the pointer is over ground and not over UI; otherwise
            // they stay held.
            if (HittingGround())
            {
                foreach (SelectedObject selected in CurrentSelectedObjects)
                {
                    selected.OnRelease();
                    // Stays unchanged when the list is empty.
                    ControllerSelection = false;
                }
            }
        }
    }

    /// <summary>
    /// When the object is destroyed unsubscribe from the events
    /// </summary>
    private void OnDestroy()
    {
        if (GameManager.Instance.HasPlayerInput)
        {
            GameManager.Instance.PlayerInputComponent.ClickDragButtonPressed -= Selected;
            GameManager.Instance.PlayerInputComponent.ClickUndo -= UndoAction;
            GameManager.Instance.PlayerInputComponent.ClickRedo -= RedoAction;
            GameManager.Instance.PlayerInputComponent.ClickScaleUp -= ScaleUp;
            GameManager.Instance.PlayerInputComponent.ClickScaleDown -= ScaleDown;
            GameManager.Instance.PlayerInputComponent.ClickDragButtonReleased -= OnRelease;
            GameManager.Instance.PlayerInputComponent.ClickDelete -= Delete;
            GameManager.Instance.PlayerInputComponent.ClickCopy -= Copy;
            GameManager.Instance.PlayerInputComponent.ClickPaste -= Paste;
            GameManager.Instance.PlayerInputComponent.ClickCopyPaste -= DirectCopy;
            GameManager.Instance.PlayerInputComponent.ClickScaleUpRelease -= ScaleUpReleased;
            GameManager.Instance.PlayerInputComponent.ClickScaleDownRelease -= ScaleDownReleased;
            GameManager.Instance.PlayerInputComponent.ClickMultiPaste -= DirectCopy;
            GameManager.Instance.PlayerInputComponent.ClickDeSelect -= Deselect;
            GameManager.Instance.PlayerInputComponent.ClickMultiSelect -= MultiSelect;
            GameManager.Instance.PlayerInputComponent.ClickFlip -= FlipAsset;
        }

        if (_selectedSquare)
        {
            // The box is parented to the canvas, not to this object, so it would otherwise outlive
            // it.
            Destroy(_selectedSquare.gameObject);
        }
    }

    /// <summary>
    /// Used to Multi Select objects in the scene when the multi select button is active
    /// Adds the object that was collided with to a list so that the list can be used to move the objects at the same time.
    /// Finds the object with highest priority and ignores the objects underneath
    /// </summary>
    private void MultiSelect()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        if (IsHoldingWaypoint)
            return;

        if (CurrentSelectedObjects.Count > 0)
        {
            foreach (SelectedObject o in CurrentSelectedObjects)
            {
                // An object still on its first click (being placed) blocks any further selection.
                if (o.ClickAndDragComponent && o.ClickAndDragComponent.FirstClick)
                {
                    return;
                }
            }
        }

        // Pick radius grows with zoom from 0.01 to 0.2 world units; at half of max zoom it is
        // 0.105.
        float brushSize = Mathf.Lerp(0.01f, 0.2f, CameraMovement.Instance.GetCameraZoom() / CameraMovement.Instance.GetCameraMaxZoom());
        RaycastHit2D[] hits;

        if (PlayerInput.UsingController)
        {
            hits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), brushSize, Vector2.zero);
        }
        else
        {
            hits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), brushSize, Vector2.zero);
        }

        SelectedObject curObj = null;
        foreach (RaycastHit2D h in hits)
        {
            if (h && h.collider != null && h.collider.transform.parent)
            {
                UniqueIdentificationComponent hitObj = h.collider.transform.parent.GetComponent<UniqueIdentificationComponent>();
                if (hitObj == null)
                {
                    continue;
                }

                // Picks the hit with the highest DepthLayer; on a tie, the lower y wins.
                if (curObj == null)
                {
                    curObj = hitObj.GetComponent<SelectedObject>();
                }
                else if (hitObj.DepthLayer > curObj.GetComponent<UniqueIdentificationComponent>().DepthLayer)
                {
                    curObj = hitObj.GetComponent<SelectedObject>();
                }
                else if (hitObj.DepthLayer == curObj.GetComponent<UniqueIdentificationComponent>().DepthLayer && hitObj.transform.position.y < curObj.transform.position.y)
                {
                    curObj = hitObj.GetComponent<SelectedObject>();
                }
            }
        }

        if (curObj != null && curObj)
        {
            LastClickedObject = curObj;
            bool alreadySelected = false;
            foreach (SelectedObject o in CurrentSelectedObjects)
            {
                if (o == curObj)
                {
                    alreadySelected = true;
                }
            }
            //if selected object is not already in the current Selected List then add it
            if (!alreadySelected)
            {
                _clearRedo = false;
                SpawnSelection = false;

                CurrentSelectedObjects.Add(curObj);
            }

            // Select runs again on every selected object, not only the one just added.
            foreach (SelectedObject objSelected in CurrentSelectedObjects)
            {
                objSelected.Select();
            }
        }
    }

    /// <summary>
    /// Used to select objects in the scene
    /// Adds the object that was collided with to a list so that the list can be used to move the objects at the same time.
    /// Finds the object with highest priority and ignores the objects underneath
    /// </summary>
    private void Selected()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        if (IsHoldingWaypoint)
            return;

        if (CurrentSelectedObjects.Count > 0)
        {
            foreach (SelectedObject o in CurrentSelectedObjects)
            {
                if (o.ClickAndDragComponent.FirstClick)
                {
                    Debug.Log("First click on current selected object, ignoring selected");
                    return;
                }
            }
        }

        CollectHitsUnderneatCursor(out RaycastHit2D[] hits);

        SelectedObject curObj = null;
        foreach (RaycastHit2D h in hits)
        {
            if (h && h.collider != null && h.collider.transform.parent)
            {
                UniqueIdentificationComponent hitObj = h.collider.transform.parent.GetComponent<UniqueIdentificationComponent>();
                if (hitObj == null)
                {
                    continue;
                }

                if (curObj == null)
                {
                    curObj = hitObj.GetComponent<SelectedObject>();
                }
                else if (!hitObj.GetComponent<InteractableBuilding>() || hitObj.GetComponent<InteractableBuilding>().IsShowingBuilding)
                {
                    if (curObj.GetComponent<InteractableBuilding>() && !curObj.GetComponent<InteractableBuilding>().IsShowingBuilding)
                    {
                        curObj = hitObj.GetComponent<SelectedObject>();
                    }
                    else if (hitObj.DepthLayer > curObj.GetComponent<UniqueIdentificationComponent>().DepthLayer)
                    {
                        curObj = hitObj.GetComponent<SelectedObject>();
                    }
                    else if (hitObj.DepthLayer == curObj.GetComponent<UniqueIdentificationComponent>().DepthLayer && hitObj.transform.position.y < curObj.transform.position.y)
                    {
                        curObj = hitObj.GetComponent<SelectedObject>();
                    }
                }
            }
            else if (h && h.collider)
            {
                // A collider with no parent anywhere under the pointer aborts the click and leaves
                // the selection as it is.
                return;
            }
        }

        if (curObj)
        {
            // Clicking a member of a group keeps the whole group through MultiSelect instead of
            // shrinking the selection to that object.
            if (CurrentSelectedObjects.Count > 1 && CurrentSelectedObjects.Contains(curObj))
            {
                MultiSelect();
                return;
            }

            Debug.Log("Found " + curObj.name + " as most important selection");
            // curObj is left out so it is not released and deselected just before being selected
            // again.
            ClearSelection(curObj);
            CurrentSelectedObjects.Add(curObj);
            curObj.Select();

            LastClickedObject = curObj;
            _clearRedo = false;
            SpawnSelection = false;
            return;
        }

        // An empty click clears the selection only over ground and not over UI.
        if (HittingGround())
        {
            Debug.Log("The click hit the ground, just clearing selection");
            ClearSelection();
        }
    }

    /// <summary>
    /// Collects the information on the objects underneath a touch/click
    /// </summary>
    /// <param name="hits">The out variable that stores all the hits under the position</param>
    private static void CollectHitsUnderneatCursor(out RaycastHit2D[] hits)
    {
        float brushSize = Mathf.Lerp(0.01f, 0.2f, CameraMovement.Instance.GetCameraZoom() / CameraMovement.Instance.GetCameraMaxZoom());

        if (PlayerInput.UsingController)
        {
            hits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), brushSize, Vector2.zero);
        }
        else
        {
            hits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), brushSize, Vector2.zero);
        }
    }

    /// <summary>
    /// Used when the Deselect button is triggered
    /// If an object is currently being placed and needs to be removed, it is removed from the scene
    /// If not object is being held, remove the selection
    /// </summary>
    public void Deselect()
    {
        // With exactly one object held, a waypoint under the pointer is removed instead. This is a
        // point ray, with no pick radius.
        if (CurrentSelectedObjects.Count == 1)
        {
            RaycastHit2D[] hits;
            if (PlayerInput.UsingController)
            {
                hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), Vector2.zero);
            }
            else
            {
                hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), Vector2.zero);
            }
            foreach (RaycastHit2D h in hits)
            {
                if (h.collider != null && h.collider.GetComponent<DragableWaypoint>())
                {
                    h.collider.GetComponent<DragableWaypoint>().DestroyObject();
                    return;
                }
            }
        }

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                if (curObj.ClickAndDragComponent.FirstClick)
                {
                    // An object not yet placed is removed, so cancelling a placement leaves
                    // nothing behind.
                    Destroy(curObj.gameObject);
                }
                else
                {
                    curObj.DeSelect();
                }
            }
        }
        CurrentSelectedObjects.Clear();
        ControllerSelection = false;
    }

    /// <summary>
    /// The Undo Action that is triggered when the Undo Button is pressed
    /// Checks the CurrentSelectedObject (removes the selection so that the object being edited is not selected)
    /// Checks what actions have been taken and records the information of the objects being affected
    /// Removes the last action and then adds it to the Redo List so that the Redo function still has the information required to redo the action
    /// </summary>
    public void UndoAction()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
            return;

        //Check if anything has been saved on the Undo list
        if (UndoStack.Count > 0)
        {
            if (_clearRedo)
            {
                //Clears the Redo Stack since a new action has been taken, and will not be able to redo past this point
                ClearRedoStack();
                _clearRedo = false;
            }

            //Gets the list for the last action
            List<ActionWithObject> recordedActions = new List<ActionWithObject>();
            // Each revert returns its own inverse, which goes onto the redo stack; undoing a Spawn
            // yields a Delete.
            foreach (ActionWithObject o in UndoStack.Last())
            {
                ActionWithObject ra = o.RevertActionOnObject();

                if (ra != null)
                {
                    recordedActions.Add(ra);
                }
            }

            UndoStack.Remove(UndoStack.Last());
            if (recordedActions.Count > 0)
            {
                AddToStack(false, recordedActions);
            }
            if (ObjectivesDisplayUI.ActiveUIWindow)
            {
                ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
            }
        }
    }

    /// <summary>
    /// Tge Redo Action that is triggered when the Redo Button is pressed
    /// Checks the CurrentSelectedObject (removes the selection so that the object being edited is not selected)
    /// Checks what actions have been taken and records the information of the objects being affected
    /// Removes the last action and then adds it to the Undo List so that the Undo function still has the information required to undo the action
    /// </summary>
    public void RedoAction()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
            return;

        if (RedoStack.Count <= 0)
        {
            return;
        }

        // Set for the whole redo, so code reached from the reverts can tell the change comes from
        // redo.
        redoing = true;
        List<ActionWithObject> recordedActions = new List<ActionWithObject>();
        foreach (ActionWithObject o in RedoStack.Last())
        {
            // Undo and redo entries both hold inverses, so reverting a redo entry applies the
            // original change again.
            ActionWithObject ra = o.RevertActionOnObject();

            if (ra != null)
            {
                recordedActions.Add(ra);
            }
        }
        if (recordedActions.Count > 0)
        {
            // Going back onto Undo does not clear Redo, unlike a fresh action.
            AddToStack(true, recordedActions);
        }
        RedoStack.Remove(RedoStack.Last());

        if (ObjectivesDisplayUI.ActiveUIWindow)
        {
            ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
        }
        redoing = false;

    }

    /// <summary>
    /// The Functionality of Recording an ActionWithObject
    /// Adds the object, its current position and the action type to the list, creating the list if needed
    /// </summary>
    /// <param name="actionWithObjects">The list the action is added to</param>
    /// <param name="selectedObject">The object the action was taken on</param>
    /// <param name="undoType">The type of action taken</param>
    public static void RecordAction(ref List<ActionWithObject> actionWithObjects, SelectedObject selectedObject, UndoType undoType)
    {
        if (selectedObject == null)
        {
            return;
        }
        if (actionWithObjects == null)
        {
            actionWithObjects = new List<ActionWithObject>();
        }

        // Callers record before applying the change, so RecordedPos is the position before it.
        // Only x and y are kept.
        actionWithObjects.Add(new ActionWithObject
        {
            RecordedObject = selectedObject,
            RecordedPos = selectedObject.CurrentPos,
            UndoAction = undoType
        });
    }

    /// <summary>
    /// Used when the ScaleUp Button is pressed to scale the size of the object up
    /// </summary>
    public void ScaleUp()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                curObj.ScaleUp();
            }
        }
    }
    /// <summary>
    /// Used when the ScaleUp Button is released to tell the object that the user has stopped pressing on the button
    /// </summary>
    public void ScaleUpReleased()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                curObj.ScaleUpDone();
            }
        }
    }
    /// <summary>
    /// Used when the ScaleDown Button is pressed to scale the size of the object down
    /// </summary>
    public void ScaleDown()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                curObj.ScaleDown();
            }
        }
    }

    /// <summary>
    /// Used when the ScaleDown Button is released to tell the object that the user has stopped pressing on the button
    /// </summary>
    public void ScaleDownReleased()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                curObj.ScaleDownDone();
            }
        }
    }

    /// <summary>
    /// Used when the Delete Button is pressed to Delete an Object
    /// </summary>
    public void Delete()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        // A new action drops the redo history. This also destroys inactive objects that only redo
        // could have brought back.
        ClearRedoStack();

        List<ActionWithObject> recordedActions = new List<ActionWithObject>();

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                RecordAction(ref recordedActions, curObj, UndoType.Delete);

                foreach (UniqueIdentificationComponent o in curObj.GetComponentsInChildren<UniqueIdentificationComponent>())
                {
                    // GetComponentsInChildren includes curObj itself, so the root and every nested
                    // object are marked deleted and removed from CurrentObjects.
                    o.IsDeleted = true;
                    CurrentObjects.Remove(o.GetComponent<SelectedObject>());
                }

                curObj.GetComponent<UniqueIdentificationComponent>().IsDeleted = true;
                // Deactivated rather than destroyed, so undo can reactivate the same object.
                curObj.gameObject.SetActive(false);
                curObj.DeSelect();
            }
        }
        CurrentSelectedObjects.Clear();

        if (recordedActions.Count > 0)
        {
            AddToStack(true, recordedActions);
        }
        if (ObjectivesDisplayUI.ActiveUIWindow)
        {
            ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
        }
    }

    /// <summary>
    /// Used when the Copy Button is pressed
    /// Records all the objects that are currently selected
    /// </summary>
    public void Copy()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        _copiedObjects.Clear();

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                _copiedObjects.Add(curObj.gameObject);
            }
        }
    }

    /// <summary>
    /// Used when the paste button is pressed.
    /// Finds where the mouse is currently on the scene and instantiates a new object in that place
    /// If the object is an enemy then it checks the MoveBehaviour and adds the timers loaded into it.
    /// </summary>
    public void Paste()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        // The selection is cleared even when nothing is copied.
        ClearSelection();

        List<ActionWithObject> recordedActions = new List<ActionWithObject>();

        // Defaults to the controller cursor and is replaced by the pointer position when no
        // controller is used.
        Vector3 mouse = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
        if (!PlayerInput.UsingController)
        {
            mouse = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition());
        }
        if (_copiedObjects.Count <= 0)
        {
            return;
        }

        // Placed after the empty check, so an empty paste keeps the redo history.
        ClearRedoStack();

        for (int i = 0; i < _copiedObjects.Count; i++)
        {
            if (_copiedObjects[i] && _copiedObjects[i].activeSelf)
            {
                // Stops at MaxItemCount (2000 by default). Objects pasted before the limit stay
                // and are still recorded for undo.
                if (CheckMaxObjects())
                {
                    break;
                }

                Vector3 pos = mouse;
                if (i > 0)
                {
                    // Keeps the copied layout relative to the first copy; first at (0,0) and
                    // second at (3,1), pasted at (10,5), puts the second at (13,6).
                    pos += _copiedObjects[i].transform.position - _copiedObjects[0].transform.position;
                }

                // Depth comes from this player's transform, not from the copied object.
                pos.z = transform.position.z;
                //instantiates the object
                SelectedObject o = Instantiate(_copiedObjects[i], pos,
                    Quaternion.identity).GetComponent<SelectedObject>();

                CurrentObjects.Add(o);
                o.GetComponent<UniqueIdentificationComponent>().ObjectName = _copiedObjects[i].GetComponent<UniqueIdentificationComponent>().ObjectName;

                recordedActions = PasteBehavior(o, recordedActions, _copiedObjects[i]);
            }
        }

        if (recordedActions.Count > 0)
        {
            AddToStack(true, recordedActions);
        }
    }

    /// <summary>
    /// Used to integrate all our different elements into one paste behaviour
    /// </summary>
    /// <param name="newSelection">The newly spawned selection</param>
    /// <param name="oldObject">The object that was copied</param>
    /// <param name="newAct">The action thats recording what the paste has done</param>
    /// <returns></returns>
    private List<ActionWithObject> PasteBehavior(SelectedObject newSelection, List<ActionWithObject> newAct, GameObject oldObject)
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return newAct;
        }

        if (newSelection.GetComponent<CharacterMovebehaviour>())
        {
            // The pasted character gets no move locations; the source's path is not carried over.
            newSelection.GetComponent<CharacterMovebehaviour>().MoveLocations.Clear();
            newSelection.GetComponent<CharacterMovebehaviour>().UpdatePosition();
        }
        if (newSelection.GetComponent<ClickAndDrag>())
        {
            //Tells the object that it needs to check whether it is stuck inside a wall
            newSelection.GetComponent<ClickAndDrag>().CheckForInsidePlacement();
        }

        newSelection.HideSelection();
        CurrentSelectedObjects.Add(newSelection);
        newSelection.Select();

        _clearRedo = false;
        SpawnSelection = false;

        // Recorded after Select but before release, so undo of the paste deactivates this new
        // object.
        RecordAction(ref newAct, newSelection, UndoType.Spawn);

        // Clearing the first click marks the paste as placed; otherwise Deselect would destroy it
        // as an unplaced object.
        newSelection.RemoveFirstClick();
        newSelection.OnRelease();

        // The source's depth layer is applied three frames later, read from the source at that
        // time.
        StartCoroutine(ChangeSortingOrder(oldObject, newSelection.GetComponentInChildren<UniqueIdentificationComponent>()));
        return newAct;
    }
    
    /// <summary>
    /// Used for the Copy Paste / Multi Paste function
    /// </summary>
    public void DirectCopy()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        Copy();
        Paste();
    }
    
    /// <summary>
    /// The function to Paste the object at the center of the screen
    /// Duplicates the current selected object and spawns it at the center of the screen
    /// </summary>
    public void DuplicateButton()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        Copy();
        PasteMiddleOfScreen();
    }

    /// <summary>
    /// The actual function that pastes the selected object at the center of the screen
    /// If multiple objects are copied it tries to maintain their location but applies the same offset on each item
    /// </summary>
    public void PasteMiddleOfScreen()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }

        ClearSelection();
        if (_copiedObjects.Count <= 0)
        {
            return;
        }
        ClearRedoStack();
        List<ActionWithObject> recordedActions = new List<ActionWithObject>();
        // Integer halving; a 1919 pixel wide screen gives 959.
        Vector3 mouse = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
        for (int i = 0; i < _copiedObjects.Count; i++)
        {
            if (!_copiedObjects[i] || !_copiedObjects[i].activeSelf)
            {
                continue;
            }

            if (CheckMaxObjects())
            {
                break;
            }

            Vector3 pos = mouse;
            if (i > 0)
            {
                pos += _copiedObjects[i].transform.position - _copiedObjects[0].transform.position;
            }

            pos.z = transform.position.z;
            //instantiates the object
            SelectedObject o = Instantiate(_copiedObjects[i], pos,
                Quaternion.identity).GetComponent<SelectedObject>();

            CurrentObjects.Add(o);
            o.GetComponent<UniqueIdentificationComponent>().ObjectName = _copiedObjects[i].GetComponent<UniqueIdentificationComponent>().ObjectName;

            recordedActions = PasteBehavior(o, recordedActions, _copiedObjects[i]);
        }

        if (recordedActions.Count > 0)
        {
            AddToStack(true, recordedActions);
        }
    }

    /// <summary>
    /// Coroutine to ensure that the UI and the render queue is correct after a few frames
    /// </summary>
    /// <param name="oldObject">The object that was copied that will be gotten the sorting order from</param>
    /// <param name="newObject">The new object that was just spawned in</param>
    /// <returns></returns>
    private IEnumerator ChangeSortingOrder(GameObject oldObject, UniqueIdentificationComponent newObject)
    {
        for (int i = 0; i < 3; i++)
        {
            yield return null;
        }
        if (oldObject)
        {
            if (oldObject.GetComponent<UniqueIdentificationComponent>() != null)
            {
                newObject?.ChangeDepthLayer(oldObject.GetComponent<UniqueIdentificationComponent>().DepthLayer);
            }
            if (oldObject.GetComponent<UniqueIdentificationComponent>() != null)
            {
                newObject?.ChangeDepthLayer(oldObject.GetComponent<UniqueIdentificationComponent>().DepthLayer);
            }
        }
    }

    /// <summary>
    /// Toggle the objects appearance on the Ui when created
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleCanvas(bool toggle)
    {
        if (GameManager.Instance.CanvasPanel)
        {
            GameManager.Instance.CanvasPanel.ToggleGrid(toggle);
        }
    }
    
    /// <summary>
    /// Used when you want the object to be shown in-game as it would be used (etc pitfall was seen temporarily as a black hole)
    /// </summary>
    public void SetPlayMode()
    {
        if (GameManager.Instance.CanvasPanel)
        {
            GameManager.Instance.CanvasPanel.SetPlayField();
        }
    }

    /// <summary>
    /// Used to show the object in the Edit mode (etc black hole become a pitfall)
    /// </summary>
    public void SetEditMode()
    {
        if (GameManager.Instance.CanvasPanel)
        {
            GameManager.Instance.CanvasPanel.SetEditField();
        }
    }

    /// <summary>
    /// Flips the currently selected assets if it supports flipping
    /// </summary>
    public void FlipAsset()
    {
        if (GameManager.CurrentMode != CurrentState.CreateMode)
        {
            return;
        }
        if (CurrentSelectedObjects.Count <= 0)
        {
            return;
        }

        ClearRedoStack();
        List<ActionWithObject> recordedActions = new List<ActionWithObject>();

        foreach (SelectedObject curObj in CurrentSelectedObjects)
        {
            if (curObj != null)
            {
                RecordAction(ref recordedActions, curObj, UndoType.Flip);
                curObj.Flip();
            }
        }

        if (recordedActions.Count > 0)
        {
            AddToStack(true, recordedActions);
        }
    }

    #region Collecting Information
    /// <summary>
    /// Checks if the user clicked on an object or a piece of ground
    /// </summary>
    /// <returns></returns>
    public bool HittingGround()
    {
        RaycastHit hit; //raycasts onto the ground to find the center of where a wall could spawn
        // A 3D raycast against the "Ground" layer, unlike the 2D checks elsewhere. It always uses
        // the pointer position, even with a controller, and returns false over UI.
        Physics.Raycast(Camera.main.ScreenPointToRay(PlayerInput.GetInputPosition()), out hit, float.MaxValue, 1 << LayerMask.NameToLayer("Ground"));
        return hit.transform != null && !EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Checks if the first object that is touched/collided with is the ground and ignores any objects behind it
    /// </summary>
    /// <returns></returns>
    public static bool CheckHittingFirstObjectIsGround()
    {
        RaycastHit2D hit;
        if (!PlayerInput.UsingController)
        {
            hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), Vector2.zero);
        }
        else
        {
            hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), Vector2.zero);
        }
        // Any 2D collider at the point counts as not ground; an empty point counts as ground.
        if (hit.collider != null)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Saving And Loading

    /// <summary>
    /// Clears the selection of all objects currently being moved/manipulated
    /// </summary>
    public void ClearSelection(SelectedObject ignoreSelection = null)
    {
        if (LevelBuilderUIWindow.ActiveUIWindow)
        {
            LevelBuilderUIWindow.ActiveUIWindow.ClearSpawnedWaypoints();
        }
        Debug.Log("clearing selection for " + CurrentSelectedObjects.Count + " objects, ignoring " + (ignoreSelection ? ignoreSelection.name : "nothing"));
        foreach (SelectedObject s in CurrentSelectedObjects)
        {
            if (s != null && s != ignoreSelection)
            {
                // A pending placement is committed and released before deselecting, so it is not
                // left half placed.
                s.RemoveFirstClick();
                s.OnRelease();
                s.DeSelect();
            }
        }
        // ignoreSelection is removed from the list too; callers add it back.
        CurrentSelectedObjects.Clear();
    }
    #endregion

    /// <summary>
    /// Adds a list of actions to the Undo or Redo stack, dropping the oldest entry when the stack is full
    /// </summary>
    /// <param name="UndoList">True to add to the Undo stack, false to add to the Redo stack</param>
    /// <param name="addItem">The actions to add</param>
    public static void AddToStack(bool UndoList, List<ActionWithObject> addItem)
    {
        // Empty groups are never pushed, so every stack entry holds at least one action.
        if (addItem.Count <= 0)
            return;

        if (UndoList)
        {
            // Capped at MaxListCount (50); pushing the 51st entry drops the oldest one.
            if (UndoStack.Count >= MaxListCount)
            {
                UndoStack.RemoveAt(0);
            }
            UndoStack.Add(addItem);
        }
        else
        {
            if (RedoStack.Count >= MaxListCount)
            {
                RedoStack.RemoveAt(0);
            }
            RedoStack.Add(addItem);
        }

    }
    /// <summary>
    /// Drops all redo entries, destroying recorded objects that are inactive at that moment.
    /// </summary>
    public static void ClearRedoStack()
    {
        foreach (List<ActionWithObject> l in RedoStack)
        {
            if (l != null)
            {
                foreach (ActionWithObject a in l)
                {
                    // Those objects can only return through redo, so destroying them is permanent.
                    if (a.RecordedObject != null && !a.RecordedObject.isActiveAndEnabled)
                    {
                        Destroy(a.RecordedObject.gameObject);
                    }
                }
            }
        }
        RedoStack.Clear();
    }

    /// <summary>
    /// True, after showing an error window, once CurrentObjects holds MaxItemCount objects (2000 by
    /// default).
    /// </summary>
    public bool CheckMaxObjects()
    {
        if (CurrentObjects.Count >= MaxItemCount)
        {
            GameManager.CreateErrorWindow(delegate { }, "MAX_OBJECTIVES_REACHED_TEXT", "ERROR_TITLE_TEXT", false, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// One recorded change on one object; a list of these is a single undo or redo step.
    /// </summary>
    [System.Serializable]
    public class ActionWithObject
    {
        public SelectedObject RecordedObject;
        public Vector2 RecordedPos;
        public UndoType UndoAction;

        public ActionWithObject RevertActionOnObject()
        {
            if (!RecordedObject)
            {
                Debug.LogWarning("Attempted to revert action of type " + UndoAction + " but the recorded object was null");
                return null;
            }
            // The inverse takes the current position before the revert runs, so reverting the
            // inverse returns the object to this position.
            ActionWithObject revertedAction = new ActionWithObject
            {
                RecordedObject = RecordedObject,
                RecordedPos = RecordedObject.transform.position
            };
            switch (UndoAction)
            {
                case UndoType.Transform:
                    // Restores position only; the current scale is passed back unchanged.
                    RecordedObject.SetCorrect(RecordedPos, RecordedObject.transform.localScale);
                    revertedAction.UndoAction = UndoType.Transform;
                    break;
                case UndoType.Delete:
                    foreach (UniqueIdentificationComponent o in RecordedObject.gameObject.GetComponentsInChildren<UniqueIdentificationComponent>())
                    {
                        o.IsDeleted = false;
                        // Children go back into CurrentObjects, mirroring what Delete removed.
                        CurrentObjects.Add(o.GetComponent<SelectedObject>());
                    }

                    RecordedObject.GetComponent<UniqueIdentificationComponent>().IsDeleted = false;
                    RecordedObject.gameObject.SetActive(true);
                    RecordedObject.gameObject.GetComponent<UniqueIdentificationComponent>().CheckIfObjectivesShouldBeCleared();
                    // An undone delete becomes a Spawn entry, whose revert deletes again.
                    revertedAction.UndoAction = UndoType.Spawn;
                    break;
                case UndoType.Spawn:
                    RecordedObject.gameObject.SetActive(false);
                    foreach (UniqueIdentificationComponent o in RecordedObject.gameObject.GetComponentsInChildren<UniqueIdentificationComponent>())
                    {
                        CurrentObjects.Remove(o.GetComponent<SelectedObject>());
                        o.IsDeleted = true;
                    }
                    RecordedObject.GetComponent<UniqueIdentificationComponent>().IsDeleted = true;
                    revertedAction.UndoAction = UndoType.Delete;
                    break;
                case UndoType.Flip:
                    RecordedObject.Flip();
                    revertedAction.UndoAction = UndoType.Flip;
                    break;
            }

            return revertedAction;
        }
    }

    /// <summary>
    /// Checks if multiple objects were selected crated by Dragging a selection box around the objects
    /// This checks if any objects are colliding with the Selection Box to add the object into the current selected objects
    /// </summary>
    /// <param name="Center">The Center of the Box that needs to be casted</param>
    public void CheckIfObjectIsInRange(Vector3 Center)
    {
        //Gets the Width Height Of the Existing Box
        float width = Mathf.Abs((Camera.main.ScreenToWorldPoint(_selectedRecStartPos) - Camera.main.ScreenToWorldPoint(_selectedRecEndPos)).x);
        // On the mouse path, start and end are screen positions, so they are converted to world
        // space here.
        float height = Mathf.Abs((Camera.main.ScreenToWorldPoint(_selectedRecStartPos) - Camera.main.ScreenToWorldPoint(_selectedRecEndPos)).y);
        //Starts the Box Cast
        RaycastHit2D[] hits = Physics2D.BoxCastAll(Camera.main.ScreenToWorldPoint(Center), new Vector2(width, height), 0f, Camera.main.transform.forward);

        // Without MultiSelect held, a box that hits something replaces the selection; an empty box
        // leaves the selection as it is.
        if (GameManager.Instance && !GameManager.Instance.RewiredPlayer.GetButton("MultiSelect") && hits.Length != 0)
        {
            ClearSelection();
        }

        foreach (RaycastHit2D h in hits)
        {
            // Several colliders of one object map to the same SelectedObject, and Contains stops
            // it being added twice.
            SelectedObject objSelected = h.transform.GetComponentInParent<SelectedObject>();
            if (!objSelected || CurrentSelectedObjects.Contains(objSelected))
            {
                continue;
            }
            _clearRedo = false;
            SpawnSelection = false;
            CurrentSelectedObjects.Add(objSelected);
            objSelected.Select();
            objSelected.OnRelease();
        }
    }

    /// <summary>
    /// Checks if multiple objects were selected crated by Dragging a selection box around the objects
    /// This checks if any objects are colliding with the Selection Box to add the object into the current selected objects
    /// </summary>
    /// <param name="startpos">The startposition of the Selection Box</param>
    /// <param name="endpos">The endposition of the Selection Box</param>
    public void CheckIfObjectIsInRangeController(Vector3 startpos, Vector3 endpos)
    {
        //Gets the Width Height Of the Existing Box
        float width = Mathf.Abs((_selectedRecStartPos - _selectedRecEndPos).x);
        // Controller drag positions are already in world space, so no conversion is needed.
        float height = Mathf.Abs((_selectedRecStartPos - _selectedRecEndPos).y);
        //Starts the Box Cast
        RaycastHit2D[] hits = Physics2D.BoxCastAll((_selectedRecStartPos + _selectedRecEndPos) / 2f, new Vector2(width, height), 0f, Camera.main.transform.forward);

        if (!GameManager.Instance.RewiredPlayer.GetButton("MultiSelect") && hits.Length != 0)
        {
            ClearSelection();
        }

        foreach (RaycastHit2D h in hits)
        {
            SelectedObject objSelected = h.transform.GetComponentInParent<SelectedObject>();
            if (!objSelected || CurrentSelectedObjects.Contains(objSelected))
            {
                continue;
            }
            _clearRedo = false;
            SpawnSelection = false;
            // Box selection ends any stick control of earlier picks.
            ControllerSelection = false;
            CurrentSelectedObjects.Add(objSelected);
            objSelected.Select();
            objSelected.OnRelease();
        }
    }
}
