/*
 * Tags level-editor objects with an identification number and a sorting depth, and keeps every
 * started instance in a shared static list. Each object owns a band of AMOUNT_OF_LAYERS sorting
 * orders starting at SortOrderOffset * AMOUNT_OF_LAYERS. The increase, decrease and cycle methods
 * move within that band and push the value to child renderers through ChangeDepthLayer. On Start,
 * an object not flagged by loading takes its base layer and is checked for another objective with
 * the same number, which opens a confirmation dialog. Loaded objects can instead be attached to a
 * parent building once the save loader allows linking.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

#endregion

/// <summary>
///     This Class is needed, so we can identify each Object that was modified by the LevelEditor, as we only create
///     standard templates of the Objects. Later on we download only the modified data (the ID and the position for us).
///     The Order is used so we know in wich depthlayer every object needs to spawn.
/// </summary>
public class UniqueIdentificationComponent : MonoBehaviour
{
    public int IdentificationNumber;
    public int DepthLayer { get; set; }
    public Sprite UIImage;
    public TimePeriode CurrentTimePeriode = TimePeriode.MiddleAges;
    public Category CurrentCategory = Category.Characters;

    /// <summary>
    /// Once true, Start leaves DepthLayer alone and skips the objective check. ChangeDepthLayer
    /// also sets it, so a layer applied before Start survives.
    /// </summary>
    public bool SetByLoading { get; set; } = false;

    public string ObjectName { get; set; }

    public bool IsDeleted { get; set; }
    public bool CanBePlacedInBuilding = false;

    public const int AMOUNT_OF_LAYERS = 3;
    [Tooltip("Increases or decreases the sorting order by SortOrderOffset * AMOUNT_OF_LAYERS")]
    public int SortOrderOffset = 0;
    /// <summary>
    /// Instances are added in Start, without duplicates, and removed in OnDestroy, so the list
    /// holds only objects that have started and are not yet destroyed.
    /// </summary>
    public static List<UniqueIdentificationComponent> AllUniqueObjects = new List<UniqueIdentificationComponent>();
    
    public GameObject BuildingPlacedIn { get; set; }

    /// <summary>
    /// Sets the base layer so DepthLayer is valid before Start runs.
    /// </summary>
    private void Awake()
    {
        DepthLayer = SortOrderOffset * AMOUNT_OF_LAYERS;
    }

    private void Start()
    {
        if (!SetByLoading)
        {
            DepthLayer = SortOrderOffset * AMOUNT_OF_LAYERS;
            ChangeDepthLayer(SortOrderOffset * AMOUNT_OF_LAYERS);
            CheckIfObjectivesShouldBeCleared();
        }

        // Registration comes after the objective check, and the check skips this instance either
        // way.
        if (!AllUniqueObjects.Contains(this))
        {
            AllUniqueObjects.Add(this);
        }
    }

    public void CheckIfObjectivesShouldBeCleared()
    {
        bool found = false;
        List<InteractableObject> objectives = new List<InteractableObject>();
        // A match is another non-deleted object with the same IdentificationNumber whose
        // InteractableObject is marked as an objective. Objects currently selected in the editor
        // are left out of the comparison.
        foreach (UniqueIdentificationComponent uniqueItem in AllUniqueObjects)
        {
            if (uniqueItem != this && uniqueItem.GetComponent<InteractableObject>() &&
                !LevelEditorPlayer.CurrentSelectedObjects.Contains(uniqueItem.GetComponent<SelectedObject>()) &&
                !uniqueItem.GetComponent<UniqueIdentificationComponent>().IsDeleted &&
                uniqueItem.IdentificationNumber == IdentificationNumber &&
                uniqueItem.GetComponent<InteractableObject>().IsObjectiveToFind)
            {
                found = true;
                objectives.Add(uniqueItem.GetComponent<InteractableObject>());
                if (ObjectivesDisplayUI.ActiveUIWindow)
                {
                    ObjectivesDisplayUI.ActiveUIWindow.UpdateObjectives();
                }
            }
        }

        string errorText = "UNIQUE_OBJECTIVE_ERROR_TEXT";

        if (found)
        {
            if (LevelBuilderUIWindow.ActiveUIWindow)
            {
                LevelBuilderUIWindow.ActiveUIWindow.Close();
            }

            // The first callback deselects and destroys this object. The second clears
            // IsObjectiveToFind on every matched object and on this one. Both reopen the builder
            // window closed above, and the gameObject check covers this object being gone while
            // the dialog is open.
            GameManager.CreateConfirmationWindow(
                delegate ()
                {
                    LevelBuilderUIWindow.OpenWindow();
                    if (gameObject)
                    {
                        GetComponent<SelectedObject>().DeSelect();
                        LevelEditorPlayer.CurrentSelectedObjects.Remove(GetComponent<SelectedObject>());
                        Destroy(gameObject);
                    }

                    return;
                },
                delegate ()
                {
                    LevelBuilderUIWindow.OpenWindow();
                    if (gameObject)
                    {
                        for (int i = objectives.Count - 1; i >= 0; i--)
                        {
                            objectives[i].IsObjectiveToFind = false;
                        }

                        if (GetComponent<InteractableObject>())
                        {
                            GetComponent<InteractableObject>().IsObjectiveToFind = false;
                        }
                    }

                    return;
                }, errorText, "ERROR_TITLE_TEXT", false, "KEEP_OBJECTIVE", "REMOVE_OBJECTIVE", true);
        }
    }

    private void OnDestroy()
    {
        AllUniqueObjects.Remove(this);
    }

    /// <summary>
    /// Inactive children are included. Particle renderers get idx + 1, so with idx 4 the sprites
    /// sort at 4 and the effects at 5, one order above.
    /// </summary>
    public void ChangeDepthLayer(int idx)
    {
        SetByLoading = true;
        DepthLayer = idx;

        foreach (SortingGroup sortingGroup in GetComponentsInChildren<SortingGroup>(true))
        {
            sortingGroup.sortingOrder = idx;
        }

        foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
        {
            spriteRenderer.sortingOrder = idx;
        }

        foreach (ParticleSystemRenderer particleSystemRenderer in GetComponentsInChildren<ParticleSystemRenderer>(true))
        {
            particleSystemRenderer.sortingOrder = idx + 1;
        }
    }

    /// <summary>
    /// With SortOrderOffset 2 the band is 6 to 8, and decreasing stops at 6.
    /// </summary>
    public void DecreaseDepthLayer()
    {
        DepthLayer--;
        if (DepthLayer < SortOrderOffset * AMOUNT_OF_LAYERS)
        {
            DepthLayer = SortOrderOffset * AMOUNT_OF_LAYERS;
        }
        ChangeDepthLayer(DepthLayer);
    }

    /// <summary>
    /// With SortOrderOffset 2, increasing stops at 8, the last order below the next object band at
    /// 9.
    /// </summary>
    public void IncreaseDepthLayer()
    {
        DepthLayer++;
        if (DepthLayer >= (SortOrderOffset + 1) * AMOUNT_OF_LAYERS)
        {
            DepthLayer = ((SortOrderOffset + 1) * AMOUNT_OF_LAYERS) - 1;
        }
        ChangeDepthLayer(DepthLayer);
    }

    /// <summary>
    /// Steps up and wraps from the top of the band to the bottom, so with offset 2 the sequence is
    /// 6, 7, 8, 6. Returns the new sorting order.
    /// </summary>
    public int CylceTroughLayers()
    {
        DepthLayer++;
        if (DepthLayer >= (SortOrderOffset + 1) * AMOUNT_OF_LAYERS)
        {
            DepthLayer = SortOrderOffset * AMOUNT_OF_LAYERS;
        }
        ChangeDepthLayer(DepthLayer);
        return DepthLayer;
    }

    /// <summary>
    /// Gives the position within the band, 0 to AMOUNT_OF_LAYERS - 1. For example, DepthLayer 7
    /// with offset 2 gives 1.
    /// </summary>
    public int GetLayer()
    {
        return DepthLayer - (SortOrderOffset * AMOUNT_OF_LAYERS);
    }

    public void LinkObjectsToTheirParents(int parentObjID)
    {
        StartCoroutine(LinkObjToParent(parentObjID));
    }

    /// <summary>
    /// Polls every frame until LevelEditorSaveLoad.CanLinkToParent is set. It then adds this object
    /// to the inside list of the building whose GameObject name parses to parentObjID. Every listed
    /// object's name must parse as an integer, since int.Parse throws otherwise, and the matching
    /// object needs an InteractableBuilding.
    /// </summary>
    private IEnumerator LinkObjToParent(int parentObjID)
    {
        while (!LevelEditorSaveLoad.CanLinkToParent)
        {
            yield return null;
        }
        foreach (UniqueIdentificationComponent uniqueItem in AllUniqueObjects)
        {
            if (uniqueItem && int.Parse(uniqueItem.name) == parentObjID)
            {
                uniqueItem.GetComponent<InteractableBuilding>().AddToInsideList(gameObject);
            }
        }
    }
}
