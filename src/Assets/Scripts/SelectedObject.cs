using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On every object the level editor places: the editor's hand (LevelEditorPlayer) selects, moves, flips and scales objects
/// through it, and it records the placing and the moves of its object for undo.
/// </summary>
[RequireComponent(typeof(ClickAndDrag))]
public class SelectedObject : MonoBehaviour
{
    /// <summary>
    /// The highest number the objects of the map are named with; a newly spawned object is named with the next one
    /// </summary>
    public static int CurrentObjectCount = 0;

    /// <summary>
    /// Shown while the object is selected
    /// </summary>
    public GameObject SelectionOutline;

    /// <summary>
    /// Moves the object with the pointer while it is held
    /// </summary>
    public ClickAndDrag ClickAndDragComponent { get; private set; }

    /// <summary>
    /// The position of the object when it was selected or last put down: where an undo of its move puts it back
    /// </summary>
    public Vector2 CurrentPos { get; private set; }

    /// <summary>
    /// Spawned from the palette and not put down yet
    /// </summary>
    private bool _isSpawning;

    /// <summary>
    /// 1 while the object grows, -1 while it shrinks, 0 otherwise
    /// </summary>
    private float _scaleDirection;

    private const float SCALE_SPEED = 0.5f;
    private const float SCALE_STEP = 0.1f;
    private const float MIN_SCALE = 0.5f;
    private const float MAX_SCALE = 2f;

    private void Awake()
    {
        ClickAndDragComponent = GetComponent<ClickAndDrag>();
        // The palette's name of the object (the top bar's term), before it is named with its number
        GetComponent<UniqueIdentificationComponent>().ObjectName = name.Replace("(Clone)", "");
    }

    private void Update()
    {
        if (_scaleDirection == 0)
        {
            return;
        }

        Resize(_scaleDirection * SCALE_SPEED * Time.deltaTime);
    }

    private void Resize(float change)
    {
        Vector3 scale = transform.localScale;
        float size = Mathf.Clamp(Mathf.Abs(scale.y) + change, MIN_SCALE, MAX_SCALE);
        transform.localScale = new Vector3(scale.x < 0 ? -size : size, size, scale.z);
    }

    /// <summary>
    /// A new object from the palette: it is named with the next object number, becomes the only selected object and
    /// follows the pointer until it is put down (OnRelease)
    /// </summary>
    /// <param name="dragging">True when the object was dragged out of the palette (or spawned with a controller), false when the palette item was clicked</param>
    public void Spawn(bool dragging)
    {
        CurrentObjectCount++;
        name = CurrentObjectCount.ToString();

        foreach (SelectedObject selected in LevelEditorPlayer.CurrentSelectedObjects)
        {
            if (selected)
            {
                selected.DeSelect();
            }
        }
        LevelEditorPlayer.CurrentSelectedObjects.Clear();
        LevelEditorPlayer.CurrentSelectedObjects.Add(this);
        LevelEditorPlayer.LastClickedObject = this;
        LevelEditorPlayer.SpawnSelection = true;

        _isSpawning = true;
        CurrentPos = transform.position;
        ShowSelection();
        ClickAndDragComponent.Spawn(dragging);
    }

    /// <summary>
    /// Selects the object and picks it up: it follows the pointer until it is released. Keeps its position for the undo of the move
    /// </summary>
    public void Select()
    {
        CurrentPos = transform.position;
        ShowSelection();
        ClickAndDragComponent.OnClicked();
    }

    /// <summary>
    /// Removes the selection; an object still held is put down where it is
    /// </summary>
    public void DeSelect()
    {
        HideSelection();
        if (ClickAndDragComponent.IsMoving())
        {
            ClickAndDragComponent.OnDeselect();
        }
    }

    /// <summary>
    /// Puts the object down where it is. A new object records its placing, a moved one its move, on the undo stack
    /// </summary>
    public void OnRelease()
    {
        RemoveFirstClick();
        ClickAndDragComponent.OnReleased();

        if (_isSpawning)
        {
            _isSpawning = false;
            CurrentPos = transform.position;
            RecordUndoAction(UndoType.Spawn);
        }
        else if ((Vector2)transform.position != CurrentPos)
        {
            RecordUndoAction(UndoType.Transform);
            CurrentPos = transform.position;
        }
    }

    /// <summary>
    /// Ends the wait for the click that puts down an object spawned by a click on the palette
    /// </summary>
    public void RemoveFirstClick()
    {
        ClickAndDragComponent.FirstClick = false;
    }

    /// <summary>
    /// Puts the object at a position and scale (the undo and redo of a move)
    /// </summary>
    public void SetCorrect(Vector2 position, Vector3 scale)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        transform.localScale = scale;
        CurrentPos = position;

        CharacterMovebehaviour characterMove = GetComponent<CharacterMovebehaviour>();
        if (characterMove)
        {
            characterMove.UpdatePosition();
        }
    }

    /// <summary>
    /// Mirrors the object horizontally
    /// </summary>
    public void Flip()
    {
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
    }

    /// <summary>
    /// Grows the object by a step (a click of the builder's scale button) and goes on growing until ScaleUpDone
    /// </summary>
    public void ScaleUp()
    {
        Resize(SCALE_STEP);
        _scaleDirection = 1;
    }

    public void ScaleUpDone()
    {
        _scaleDirection = 0;
    }

    /// <summary>
    /// Shrinks the object by a step and goes on shrinking until ScaleDownDone
    /// </summary>
    public void ScaleDown()
    {
        Resize(-SCALE_STEP);
        _scaleDirection = -1;
    }

    public void ScaleDownDone()
    {
        _scaleDirection = 0;
    }

    public void ShowSelection()
    {
        SelectionOutline.SetActive(true);
    }

    public void HideSelection()
    {
        SelectionOutline.SetActive(false);
    }

    /// <summary>
    /// Adds an action on this object to the undo stack; a new action ends what could be redone
    /// </summary>
    private void RecordUndoAction(UndoType undoType)
    {
        List<LevelEditorPlayer.ActionWithObject> actions = null;
        LevelEditorPlayer.RecordAction(ref actions, this, undoType);
        LevelEditorPlayer.ClearRedoStack();
        LevelEditorPlayer.AddToStack(true, actions);
    }
}
