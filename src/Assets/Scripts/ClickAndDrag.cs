/*
 * Moves a scene object after the mouse, touch or controller cursor while it is held, and places it
 * when let go. Drag state is two flags: OnClicked or Spawn set _isClicked, and Spawn without
 * dragging also sets FirstClick. Update moves the object while either flag is set. OnReleased and
 * OnDeselect set the parent to the object's building or to the scene root, then
 * CheckForInsidePlacement may register it with a building under the cursor.
 */
using UnityEngine;

public class ClickAndDrag : MonoBehaviour
{
    /// <summary>
    /// The gap between the cursor's world point and the object when it is grabbed, kept so the
    /// object does not jump onto the cursor.
    /// </summary>
    private float _startPosX;
    private float _startPosY;
    /// <summary>
    /// Set by Spawn for an object spawned by a click; the next release clears only this flag.
    /// </summary>
    public bool FirstClick { get; set; } = false;

    private bool _isClicked = false;
    public bool IsMoving()
    {
        return _isClicked || FirstClick;
    }

    private void Start()
    {
        // Switching controller runs the same handling as releasing the button.
        GameManager.Instance.PlayerInputComponent.ControllerChanged += OnReleased;
    }

    private void OnDestroy()
    {
        GameManager.Instance.PlayerInputComponent.ControllerChanged -= OnReleased;
    }

    private void Update()
    {
        // Example: with the object at x 3 and the cursor at 5 when grabbed, the offset is 2, so a
        // cursor at 7 puts the object at x 5; z is kept.
        if (_isClicked || FirstClick) {
            if (!PlayerInput.UsingController) {
                Vector3 input = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition());
                transform.position = new Vector3(input.x - _startPosX, input.y - _startPosY, transform.position.z);
            }
        }
        if (_isClicked || FirstClick) {
            if (PlayerInput.UsingController) {
                Vector3 input = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
                transform.position = new Vector3(input.x - _startPosX, input.y - _startPosY, transform.position.z);
            }
        }
        if (_isClicked || FirstClick) {
            if (PlayerInput.UsingController) {
                Vector3 input = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
                transform.position = new Vector3(input.x - _startPosX, input.y - _startPosY, transform.position.z);
            }
        }
    }

    public void OnClicked()
    {
        // Each selected object leaves its building before the move, and the release can register
        // it with a building again. Null entries, or entries without the identification component,
        // are logged and skipped.
        foreach (SelectedObject selected in LevelEditorPlayer.CurrentSelectedObjects) {
            if(selected == null || !selected.GetComponent<UniqueIdentificationComponent>()) {
                Debug.Log("Object was null or didnt have a uniqueIdentification component."+(selected ? selected.name : ""));
                continue;
            }
            if(selected.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn) {
                selected.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.GetComponent<InteractableBuilding>().RemoveFromInsideList(selected.gameObject);
            }
        }
        _isClicked = true;
        if (PlayerInput.UsingController) {
            _startPosX = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos).x - transform.localPosition.x;
            _startPosY = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos).y - transform.localPosition.y;
        } else {
            _startPosX = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()).x - transform.localPosition.x;
            _startPosY = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()).y - transform.localPosition.y;
        }
    }

    public void OnReleased()
    {
        // After a click spawn _isClicked is still true here, so the object keeps following the
        // cursor until a second release places it.
        if (FirstClick) {
            FirstClick = false;
            return;
        }
        if (_isClicked) {
            _isClicked = false;
            UniqueIdentificationComponent uicComponent = null;
            // Unity's bool conversion makes this both assign and test; an object without the
            // component keeps its parent.
            if (uicComponent = GetComponent<UniqueIdentificationComponent>()) {
                if (uicComponent.BuildingPlacedIn != null)
                {
                    transform.SetParent(uicComponent.BuildingPlacedIn.transform);
                }
                else
                {
                    transform.SetParent(null);
                }
            }
            CheckForInsidePlacement();
            LevelEditorPlayer.SpawnSelection = false;
            CharacterMovebehaviour characterMove = null;
            if (characterMove = GetComponent<CharacterMovebehaviour>()) {
                characterMove.UpdatePosition();
            }
        }
    }

    public void OnDeselect()
    {
        // Needs a UniqueIdentificationComponent. Unlike OnReleased, it places the object even when
        // no drag is active, and then clears both flags.
        if (GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn != null)
        {
            transform.SetParent(GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn.transform);
        }
        else
        {
            transform.SetParent(null);
        }
        CheckForInsidePlacement();
        LevelEditorPlayer.SpawnSelection = false;
        if (GetComponent<CharacterMovebehaviour>()) {
            GetComponent<CharacterMovebehaviour>().UpdatePosition();
        }
        FirstClick = false;
        _isClicked = false;
    }

    public void CheckForInsidePlacement()
    {
        if (GetComponent<UniqueIdentificationComponent>().CanBePlacedInBuilding) {
            RaycastHit2D[] circleCastAll;
            if (PlayerInput.UsingController) {
                // A cast with zero direction and radius 0.05 works as an overlap test around the
                // cursor.
                circleCastAll = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos), 0.05f, Vector2.zero);
            }
            else {
                circleCastAll = Physics2D.CircleCastAll(Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition()), 0.05f, Vector2.zero);
            }
            foreach (var hit in circleCastAll) {
                if (GetComponent<UniqueIdentificationComponent>().CanBePlacedInBuilding && hit.collider != null && hit.collider.transform.parent) {
                    InteractableBuilding building = hit.collider.transform.parent.GetComponent<InteractableBuilding>();
                    // A building counts only while it is not showing its inside. The return keeps
                    // the object from being added to more than one building.
                    if (building && !building.IsShowingBuilding) {
                        building.AddToInsideList(gameObject);//Add this object to the building's list so it has dependency in the future for example when we delete it.
                        return;
                    }
                }
            }
        }
    }

    public void Spawn(bool dragging = false)
    {
        // After a click spawn the first release is skipped; after a drag spawn the first release
        // drops the object.
        FirstClick = !dragging;
        _isClicked = true;
        LevelBuilderUIWindow window = LevelBuilderUIWindow.ActiveUIWindow;
        if (window && PlayerInput.UsingController) {
            window.GoToFreeMode();
        }
        // Zero offsets put the object right on the cursor from the first Update.
        _startPosX = 0;
        _startPosY = 0;
    }

    public void SetOnPosition(Vector2 pos)
    {
        // The Vector2 becomes a Vector3 with z 0, so any earlier local z is lost.
        gameObject.transform.localPosition = pos;
    }
}
