/*
 * Turns the click/drag button's press and release events into clicks on level objects. A press
 * stores a deadline and may click a waypoint under the cursor. A release before that deadline, in
 * play mode or while playing, casts around the cursor and picks one InteractableObject by
 * priority.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    private float _timeUntilReleaseSkip;
    private const float RELEASE_SKIP_TIME = 0.3f;

    private void Awake()
    {
        GameManager.Instance.PlayerInputComponent.ClickDragButtonPressed += OnClickPressed;
        GameManager.Instance.PlayerInputComponent.ClickDragButtonReleased += OnClickRelease;
    }

    public void OnClickPressed()
    {
        // Returning here keeps the old deadline, so the release that follows usually fails the
        // time check as well.
        if (GameManager.HoveringOverUI) {
            return;
        }
        _timeUntilReleaseSkip = Time.time + RELEASE_SKIP_TIME;
        // The deadline is already stored, so with no selected object or several, a quick release
        // can still click objects.
        if (LevelEditorPlayer.CurrentSelectedObjects.Count != 1 || LevelEditorPlayer.ControllerSelection) {
            return;
        }
        RaycastHit2D[] allHits;
        if (PlayerInput.UsingController) {
            allHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), Vector2.zero);
        } else {
            allHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), Vector2.zero);
        }

        // In cast order, the first hit with a DragableWaypoint or AddableWaypoint is clicked and
        // the rest are ignored.
        foreach (var hit in allHits) {
            if (hit.collider != null && hit.collider.GetComponent<DragableWaypoint>()) {
                hit.collider.GetComponent<DragableWaypoint>().ObjectClicked();
                return;
            }
            if (hit.collider != null && hit.collider.GetComponent<AddableWaypoint>()) {
                hit.collider.GetComponent<AddableWaypoint>().ObjectClicked();
                return;
            }
        }
    }

    public void OnClickRelease()
    {
        if (_timeUntilReleaseSkip <= Time.time) {// Only a quick press and release counts as a click.
            return;
        }
        if (!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying) {
            return;
        }
        // The radius grows with zoom. At half the maximum zoom t is 0.5, giving 0.01 + 0.5 × 0.19
        // = 0.105.
        float castRadius = Mathf.Lerp(0.01f, 0.2f, CameraMovement.Instance.GetCameraZoom() / CameraMovement.Instance.GetCameraMaxZoom());
        RaycastHit2D[] allHits;
        if (PlayerInput.UsingController) {
            allHits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), castRadius, Vector2.zero);
        } else {
            allHits = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), castRadius, Vector2.zero);
        }

        // The best candidate so far; each hit's collider parent is read for the interactable
        // components.
        InteractableObject hiddenObject = null;
        foreach (var hit in allHits) {
            if (hit.collider != null) {
                InteractableObject item = hit.collider.transform.parent.GetComponent<InteractableObject>();
                if (item) {
                    InteractableDestructible destructible = hit.collider.transform.parent.GetComponent<InteractableDestructible>();
                    InteractableBuilding building = hit.collider.transform.parent.GetComponent<InteractableBuilding>();

                    if (building && building.IsShowingBuilding) {
                        // We always want to click on buildings that are inside if possible.
                        hiddenObject = building;
                        // Ends the scan so no later hit can replace this building.
                        break;
                    }

                    if (hiddenObject == null) {
                        hiddenObject = item;
                    } else if (!hiddenObject.GetComponent<InteractableDestructible>()) { // Dont overwrite destructibles with other objects.
                        if (destructible) { // If we are a destructible and the previous one was not, select destructible.
                            hiddenObject = destructible;
                        } else if (!hiddenObject.IsObjectiveToFind || hiddenObject.ObjectiveWasFound) { // Dont overwrite missions that havent been found yet.
                            if (item.IsObjectiveToFind && !item.ObjectiveWasFound) { // If we are missions not found, pick this.
                                hiddenObject = item;
                            } else if (item.GetComponent<UniqueIdentificationComponent>().DepthLayer > hiddenObject.GetComponent<UniqueIdentificationComponent>().DepthLayer) {
                                hiddenObject = item;
                            } else if (item.GetComponent<UniqueIdentificationComponent>().DepthLayer == hiddenObject.GetComponent<UniqueIdentificationComponent>().DepthLayer) {
                                if (item.transform.position.y < hiddenObject.transform.position.y) {
                                    hiddenObject = item;
                                }
                            }
                        }
                    }
                }
            }
        }
        // No click happens if nothing interactable was hit.
        if (hiddenObject) {
            hiddenObject.OnObjectClicked();
        }
    }
}
