/*
 * Turns a clicked placeholder marker into a real path point: its position goes into the
 * character's move list, a draggable waypoint is created and grabbed there, and the marker is
 * removed.
 */
using UnityEngine;

public class AddableWaypoint : MonoBehaviour
{
    private CharacterMovebehaviour _character;
    private int _locationIndex;

    public void Initialize(CharacterMovebehaviour character, int locationIndex)
    {
        _character = character;
        _locationIndex = locationIndex;
    }

    public void ObjectClicked()
    {
        // Insert shifts later points up by one, so the new point lands before the one that held
        // this index.
        _character.MoveLocations.Insert(_locationIndex, transform.position);
        DragableWaypoint newWayPoint =  LevelBuilderUIWindow.ActiveUIWindow.AddNewDragableWaypoing(_locationIndex);
        newWayPoint.ObjectClicked();
        Destroy(gameObject);
    }
}
