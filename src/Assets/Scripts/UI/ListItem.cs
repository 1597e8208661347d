/*
 * Turns an entry in a scrollable list into a source of new objects. ChangeImgage stores the object
 * to spawn and shows its icon. Pressing the entry records the pointer position; leaving it after a
 * mostly upward move ends the scroll gesture and spawns a copy under the pointer, while OnClicked
 * spawns one directly. Both spawn paths stop when CheckMaxObjects returns true, and both add the
 * new SelectedObject to LevelEditorPlayer.CurrentObjects before calling Spawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ListItem : MonoBehaviour, IPointerDownHandler, IPointerExitHandler
{
    public GameObject SpawnObject {  get; set; }
    Vector2 _mousePos = Vector2.zero;
    /// <summary>
    /// Half-width, in screen units, of the horizontal band StopDrag accepts around the press
    /// position.
    /// </summary>
    float _margen = 40;
    private SelectedObject _spawnedItem;
    public Image _Image;
    bool IsDragging;

    private ScrollRect _scrolRect;

    private void Start()
    {
        // Expects the ScrollRect exactly three levels above this entry; StopDrag uses it to end
        // the scroll gesture.
        _scrolRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
        Canvas.ForceUpdateCanvases();
    }

    public void ChangeImgage(GameObject obj)
    {
        SpawnObject = obj;
        UniqueIdentificationComponent uic = obj.GetComponentInChildren<UniqueIdentificationComponent>();
        // An icon on UniqueIdentificationComponent comes first; otherwise the first child
        // SpriteRenderer's sprite and tint are copied, and with neither the image stays unchanged.
        if (uic && uic.UIImage != null)
        {
            _Image.sprite = uic.UIImage;
        }
        else if (obj.GetComponentInChildren<SpriteRenderer>())
        {
            _Image.sprite = obj.GetComponentInChildren<SpriteRenderer>().sprite;
            _Image.color = obj.GetComponentInChildren<SpriteRenderer>().color;
        }
    }

    public void OnClicked() 
    {
        //Disable menu controller 
        PlayerInput.StartMenuBehaviorController = false;

        IsDragging = false;
        if (GameManager.Instance.EditorPlayer.CheckMaxObjects())
            return;

        if (!PlayerInput.UsingController)
        {
            // Selected objects still moving from an earlier drag are destroyed before the new one
            // appears.
            foreach (SelectedObject obj in LevelEditorPlayer.CurrentSelectedObjects)
            {
                if (obj.ClickAndDragComponent && obj.ClickAndDragComponent.IsMoving())
                {
                    Destroy(obj.gameObject);
                }
            }

            Vector3 pos = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition());
            _spawnedItem = Instantiate(SpawnObject, new Vector3(pos.x, pos.y, gameObject.transform.localPosition.z),
                Quaternion.identity).GetComponent<SelectedObject>();

            LevelEditorPlayer.CurrentObjects.Add(_spawnedItem);
            _spawnedItem.Spawn(false);
        }
        else
        {
            _spawnedItem = Instantiate(SpawnObject).GetComponent<SelectedObject>();
            LevelEditorPlayer.CurrentObjects.Add(_spawnedItem);
            Vector3 pos = Camera.main.ScreenToWorldPoint(PlayerManager.Instance.ControllerPos);
            // Set to z 0 here, while the pointer path keeps this entry's local z.
            pos.z = 0;
            _spawnedItem.transform.position = pos;
            EventSystem.current.SetSelectedGameObject(null);
            _spawnedItem.Spawn(true);
        }
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        StartDrag();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Only a press that began on this entry can become a spawn drag.
        if (IsDragging)
        {
            StopDrag(eventData);
        }
    }

    public void StartDrag()
    {
        IsDragging = true;
        _mousePos = PlayerInput.GetInputPosition();
    } 

    void StartDraggingBehavior() 
    {
        if (GameManager.Instance.EditorPlayer.CheckMaxObjects())
            return;

        if (!PlayerInput.UsingController)
        {
            foreach (SelectedObject obj in LevelEditorPlayer.CurrentSelectedObjects)
            {
                if (obj.ClickAndDragComponent && obj.ClickAndDragComponent.IsMoving())
                {
                    Destroy(obj.gameObject);
                }
            }


            Vector3 pos = Camera.main.ScreenToWorldPoint(PlayerInput.GetInputPosition());
            // Offsets the spawn point by the centre of the prefab's collider bounds, so a
            // PolygonCollider2D must exist in its children.
            _spawnedItem = Instantiate(SpawnObject, new Vector3(pos.x + SpawnObject.GetComponentInChildren<PolygonCollider2D>().bounds.center.x,
            pos.y + SpawnObject.GetComponentInChildren<PolygonCollider2D>().bounds.center.y, gameObject.transform.localPosition.z),
                Quaternion.identity).GetComponent<SelectedObject>();
            LevelEditorPlayer.CurrentObjects.Add(_spawnedItem);
            _spawnedItem.Spawn(true);
            IsDragging = true;
        }
    }

    public void StopDrag(PointerEventData eventData)
    {
        // For example, a press at (100,200) and an exit at (120,215) pass, since 215 > 210 and 120
        // lies between 60 and 140. An exit at (150,215) fails, and the list keeps scrolling.
        if (PlayerInput.GetInputPosition().y > _mousePos.y + 10 &&
            PlayerInput.GetInputPosition().x < (_mousePos.x + _margen) && PlayerInput.GetInputPosition().x > (_mousePos.x - _margen))
        {
            _scrolRect.OnEndDrag(eventData);

            EventSystem.current.SetSelectedGameObject(null);
            StartDraggingBehavior();
        }

        // Runs after StartDraggingBehavior, so the flag ends false on both paths.
        IsDragging = false;
    }

   
  
}
