/*
 * Lets a building swap between its outside view and its inside. ForegroundObjects make up the
 * exterior, while BackgroundObjects and the placed objects in _objectsInsideBuilding make up the
 * interior. IsShowingBuilding is the one state flag: each ToggleInside call flips it and sets
 * every group's active state from it, and with Editor set it also moves SelectedObject highlights
 * to the visible side. Start and ResetToStart force the exterior view, play-mode clicks flip it,
 * and AddToInsideList and RemoveFromInsideList reparent objects and keep the inside list in step.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class InteractableBuilding : InteractableObject
{
    protected override void Start()
    {
        // Order becomes important here!
        base.Start();
        // Setting false and then toggling leaves IsShowingBuilding true, with the exterior on and
        // the background off; the inside list is still empty at this point.
        IsShowingBuilding = false;
        ToggleInside();

        // Loop through all objects placed in building to assign the building as parent of these. 
        foreach (var uniqueComp in gameObject.GetComponentsInChildren<UniqueIdentificationComponent>())
        {
            // GetComponentsInChildren includes the building's own component, which is skipped
            // here; AddToInsideList also skips foreground and background members.
            if (uniqueComp.gameObject != gameObject)
            {
                AddToInsideList(uniqueComp.gameObject);
            }
        }
    }

    public override void OnObjectClicked()
    {
        // Because Unity's events, we cannot prevent it from firing, so...
        if (!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying)
        {
            return;
        }

        base.OnObjectClicked();
        // Flips between exterior and interior on each play-mode click, after the base sound,
        // animation and effect have run.
        ToggleInside(false);
    }

    public override void ResetToStart()
    {
        base.ResetToStart();
        // Same false-then-toggle step as Start, returning to the exterior view.
        IsShowingBuilding = false;
        ToggleInside(false);
    }


    /// <summary>
    /// True while the exterior is shown; Start sets it to false right before toggling, so the
    /// initial value is overwritten.
    /// </summary>
    public bool IsShowingBuilding { get; private set; } = true;

    public GameObject[] ForegroundObjects;
    public GameObject[] BackgroundObjects;
    /// <summary>
    /// Objects placed inside and reparented under this building; their active state follows the
    /// opposite of IsShowingBuilding.
    /// </summary>
    private readonly List<GameObject> _objectsInsideBuilding = new List<GameObject>();

    /// <summary>
    /// Flips the view and applies it to all three groups. With Editor true, highlights are hidden
    /// on a group before it is deactivated and shown after it is activated, so only the visible
    /// side keeps SelectedObject highlights. With Editor false, only active states change.
    /// </summary>
    public void ToggleInside(bool Editor = false)
    {
        // Toggle statemachine
        IsShowingBuilding = !IsShowingBuilding;

        if (ForegroundObjects != null)
        {
            foreach (var obj in ForegroundObjects)
            {
                if (!IsShowingBuilding)
                {
                    if (Editor && obj.GetComponentInParent<SelectedObject>())
                    {
                        if (IsShowingBuilding)
                        {
                            obj.GetComponentInParent<SelectedObject>().ShowSelection();
                        }
                        else
                        {
                            obj.GetComponentInParent<SelectedObject>().HideSelection();
                        }
                    }
                }

                // Toggle visibility of foreground
                if (obj)
                {
                    // Foreground is active exactly when the exterior is shown; the background
                    // below uses the opposite value.
                    obj.SetActive(IsShowingBuilding);    
                }
                
                if (IsShowingBuilding)
                {
                    if (Editor && obj.GetComponentInParent<SelectedObject>())
                    {
                        if (IsShowingBuilding)
                        {
                            obj.GetComponentInParent<SelectedObject>().ShowSelection();
                        }
                        else
                        {
                            obj.GetComponentInParent<SelectedObject>().HideSelection();
                        }
                    }                    
                }
            }
        }
        
        if (BackgroundObjects != null)
        {
            foreach (var obj in BackgroundObjects)
            {
                if (IsShowingBuilding)
                {
                    if (Editor && obj.GetComponentInParent<SelectedObject>())
                    {
                        if (!IsShowingBuilding)
                        {
                            obj.GetComponentInParent<SelectedObject>().ShowSelection();
                        }
                        else
                        {
                            obj.GetComponentInParent<SelectedObject>().HideSelection();
                        }
                    }                    
                }
                
                // Toggle visibility of background
                if (obj)
                {
                    obj.SetActive(!IsShowingBuilding);
                }
                
                if (!IsShowingBuilding)
                {
                    if (Editor && obj.GetComponentInParent<SelectedObject>())
                    {
                        if (!IsShowingBuilding)
                        {
                            obj.GetComponentInParent<SelectedObject>().ShowSelection();
                        }
                        else
                        {
                            obj.GetComponentInParent<SelectedObject>().HideSelection();
                        }
                    }
                }
            }
        }

        // loop through children
        if (_objectsInsideBuilding != null)
        {
            foreach (var obj in _objectsInsideBuilding)
            {
                if (obj)
                {
                    if (IsShowingBuilding)
                    {
                        if (Editor && obj.GetComponentInParent<SelectedObject>())
                        {
                            if (!IsShowingBuilding)
                            {
                                obj.GetComponentInParent<SelectedObject>().ShowSelection();
                            }
                            else
                            {
                                obj.GetComponentInParent<SelectedObject>().HideSelection();
                            }
                        }                        
                    }
                    
                    // Check if it's not deleted, in which case it should never be shown in either mode. 
                    if (obj && obj.GetComponent<UniqueIdentificationComponent>() && !obj.GetComponent<UniqueIdentificationComponent>().IsDeleted)
                    {
                        obj.SetActive(!IsShowingBuilding);

                        if (!IsShowingBuilding)
                        {
                            if (Editor && obj.GetComponentInParent<SelectedObject>())
                            {
                                if (!IsShowingBuilding)
                                {
                                    obj.GetComponentInParent<SelectedObject>().ShowSelection();
                                }
                                else
                                {
                                    obj.GetComponentInParent<SelectedObject>().HideSelection();
                                }
                            }                                    
                        }                        
                    }
                }
            }
        }
    }


    public void AddToInsideList(GameObject obj)
    {
        // Validations
        if (obj == gameObject || _objectsInsideBuilding.Contains(obj) ||
            BackgroundObjects.ToList().Contains(obj) || ForegroundObjects.ToList().Contains(obj))
        {
            return;
        }

        // Set the Parent 
        obj.transform.parent = transform;
        // This is so we can reset it from within code. Also might be useful for other purposes. 
        obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn = gameObject;

        // Raises the object's depth layer to the building's when it is lower, so 2 inside a
        // building at 5 becomes 5; equal or higher layers are left as they are.
        if (obj.GetComponent<UniqueIdentificationComponent>().DepthLayer <
            GetComponent<UniqueIdentificationComponent>().DepthLayer)
        {
            obj.GetComponent<UniqueIdentificationComponent>()
                .ChangeDepthLayer(GetComponent<UniqueIdentificationComponent>().DepthLayer);
        }

        // The object takes the interior's visibility at once, staying hidden while the exterior is
        // shown.
        _objectsInsideBuilding.Add(obj);

        // Toggle visibility
        obj.SetActive(!IsShowingBuilding);
    }

    /// <summary>
    /// Undoes AddToInsideList's parent and BuildingPlacedIn for members only. The object's active
    /// state and depth layer are left unchanged.
    /// </summary>
    public void RemoveFromInsideList(GameObject obj)
    {
        //Validations
        if (obj == gameObject || !_objectsInsideBuilding.Contains(obj) ||
            BackgroundObjects.ToList().Contains(obj) || ForegroundObjects.ToList().Contains(obj))
        {
            return;
        }

        // Reset the parent
        obj.transform.parent = null;
        // This is so we can reset it from within code. Also might be useful for other purposes. 
        obj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn = null;
        _objectsInsideBuilding.Remove(obj);
    }
}
