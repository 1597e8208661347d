/*
 * Lets the user drag one of a character's path points in the level editor. Initialize places the
 * marker and subscribes to the input's release event. While Clicked is set, Update follows the
 * pointer or controller cursor each frame and writes the position back into MoveLocations at the
 * stored index. DestroyObject removes that entry and hands selection back to the character.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class DragableWaypoint : MonoBehaviour
{
    private CharacterMovebehaviour _character;
    private int _locationIndex;
    public bool Clicked { get; set; }

    public void Initialize(CharacterMovebehaviour character, int locationIndex)
    {
        _character = character;
        _locationIndex = locationIndex;
        // The handler ObjectReleased is what clears Clicked when the drag button is let go.
        GameManager.Instance.PlayerInputComponent.ClickDragButtonReleased += ObjectReleased;
        // Index 0 is drawn 0.1 units lower, e.g. a location at (2, 3) shows at (2, 2.9),
        // presumably so it does not sit exactly on the character.
        transform.position = _character.MoveLocations[_locationIndex] - (_locationIndex == 0 ? new Vector2(0, 0.1f) : new Vector2(0,0));
}

    private void Update()
    {
        if (!Clicked) {
            return;
        }
        if (PlayerInput.UsingController) {
            transform.position = (Vector2)CameraMovement.MainCamera.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
        }
        else {
            transform.position = (Vector2)CameraMovement.MainCamera.ScreenToWorldPoint(PlayerInput.GetInputPosition());
        }

        // The stored index can point past the end after entries are removed; this guard skips the
        // write instead of throwing.
        if (_locationIndex < _character.MoveLocations.Count) {
            _character.MoveLocations[_locationIndex] = transform.position;
            _character.UpdatePosition();
            LevelBuilderUIWindow.ActiveUIWindow.UpdateDrawLinesForPath();
        }
        else {
            Debug.LogError("Trying to move a draggable waypoint that is not in the list.");
            Debug.Log("Count: " + _character.MoveLocations.Count +", Index: " + _locationIndex);
        }
    }

    public void ObjectClicked()
    {
        if (_locationIndex == 0) { // Dont move the original location
            return;
        }
        Clicked = true;
        GameManager.Instance.EditorPlayer.IsHoldingWaypoint = true;
    }

    public void ObjectReleased()
    {
        // While a controller selection is active, the release is ignored, so the point stays held.
        if (LevelEditorPlayer.ControllerSelection) {
            return;
        }
        if (Clicked) {
            Clicked = false;
            GameManager.Instance.EditorPlayer.IsHoldingWaypoint = false;
            LevelBuilderUIWindow.ActiveUIWindow.ResetCurrentSelected();
        }
    }

    public void DestroyObject()
    {
        // The entry is removed only if the index is still in range, but the refresh steps below
        // run either way.
        if (_character.MoveLocations.Count > _locationIndex) {
            _character.MoveLocations.RemoveAt(_locationIndex);
        }
        _character.UpdatePosition();
        LevelBuilderUIWindow.ActiveUIWindow.UpdateDrawLinesForPath();
        LevelBuilderUIWindow.ActiveUIWindow.ResetCurrentSelected();
        // Selection is replaced by the character's SelectedObject, so the character itself becomes
        // selected.
        LevelEditorPlayer.CurrentSelectedObjects.Clear();
        LevelEditorPlayer.CurrentSelectedObjects.Add(_character.GetComponent<SelectedObject>());
	}
}
