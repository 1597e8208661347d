/*
 * Turns a clickable object into a staged one. ObjectsToSpawnOnOrder holds the stages, with one
 * active at a time, and each play-mode click advances to the next. The click after the last stage
 * is hidden destroys the object.
 */
using UnityEngine;

public class InteractableDestructible : InteractableObject
{
    public bool DestructableOnClick;
    public GameObject[] ObjectsToSpawnOnOrder;

    protected override void Start()
    {
        base.Start();
        if (DestructableOnClick)
        {
            // Requires at least one stage; stage 0 is shown and the rest hidden, and ResetToStart
            // repeats this with the index back at 0.
            ObjectsToSpawnOnOrder[0].SetActive(true);
            for (var i = 1; i < ObjectsToSpawnOnOrder.Length; i++)
            {
                ObjectsToSpawnOnOrder[i].SetActive(false);
            }
        }
    }

    public override void ResetToStart()
    {
        base.ResetToStart();
        
        if (DestructableOnClick)
        {
            _currentDestructedID = 0;
            ObjectsToSpawnOnOrder[0].SetActive(true);
            for (var i = 1; i < ObjectsToSpawnOnOrder.Length; i++)
            {
                ObjectsToSpawnOnOrder[i].SetActive(false);
            }
        }
    }
    
    public void HandleDestructable()
    {
        if (DestructableOnClick)
        {

            // With 3 stages, clicks 1 and 2 show stages 1 and 2, and click 3 hides stage 2,
            // leaving the index at 3. Click 4 then destroys the object.
            if (_currentDestructedID == ObjectsToSpawnOnOrder.Length)
            {
                Destroy(gameObject);
                return;
            }

            if (_currentDestructedID < ObjectsToSpawnOnOrder.Length)
            {
                ObjectsToSpawnOnOrder[_currentDestructedID].SetActive(false);
                _currentDestructedID++;

                if (_currentDestructedID < ObjectsToSpawnOnOrder.Length)
                {
                    ObjectsToSpawnOnOrder[_currentDestructedID].SetActive(true);
                }
            }
        }
    }

    public override void OnObjectClicked()
    {
        if (!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying)
        {
            return;
        }

        base.OnObjectClicked();
        HandleDestructable();
    }
}
