/*
 * Tracks which objectives of the current level have been found and ends the level once all of them
 * are. Spawn creates the single instance from a Resources prefab, and Initialize builds
 * ObjectiveObjects from the scene and saved progress. Clicks reach OnObjectiveCompletedEvent
 * through ObjectiveCompletedEvent, and each new find is saved, announced with a floating UI item
 * and reported to achievements. Once all are found, the score-screen coroutine offers the next
 * step, and StartEditMode resets characters, interactables and animations before returning to the
 * editor.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ObjectiveManager : MonoBehaviour
{
    public const int MAX_OBJECTIVE_COUNT = 20;
    public const string PrefabLocation = "SceneUtilities/ObjectiveManager";
    public static ObjectiveManager Instance { get; private set; }

    public delegate void OnObjectiveCompleted(InteractableObject obj);

    public OnObjectiveCompleted ObjectiveCompletedEvent;
    public bool HasShownAlert { get; set; }
    public static List<string> LevelDataList = new List<string>();
    /// <summary>
    /// Set false by Initialize when a saved-progress lookup misses; CanContinueToNextLevel sets it
    /// back to true once every entry is completed.
    /// </summary>
    public bool CompletedAllObjectives = true;
    public List<ObjectivesToComplete> ObjectiveObjects = new List<ObjectivesToComplete>();

    public class ObjectivesToComplete
    {
        public bool IsCompleted;
        public InteractableObject ObjectiveToFind;
    }

    public static void Spawn()
    {
        if (!Instance)
        {
            // Creates the instance only when none exists; later calls keep the existing one.
            Instance = Instantiate(Resources.Load<ObjectiveManager>(PrefabLocation));
        }
    }

    public IEnumerator Initialize()
    {
        // Saved progress is keyed by object name, so the checks below compare uniqueObj.name.
        var completedObjectives = ObjectivesSaveLoad.CollectCompletedObjectives(GameManager.Instance.CurrentLevelName);
        
        // Adds a subscription on every call; the handler's IsCompleted check keeps a repeated find
        // from being counted twice.
        ObjectiveCompletedEvent += OnObjectiveCompletedEvent;
            
        ObjectiveObjects.Clear();
        HasShownAlert = false;

        // Check for objects that are part of this level and check if it's objective AND if it's not deleted
        // or placed in a deleted building...
        foreach (var uniqueObj in UniqueIdentificationComponent.AllUniqueObjects)
        {
            InteractableObject obj = uniqueObj.GetComponent<InteractableObject>();

            if (uniqueObj.GetComponent<UniqueIdentificationComponent>().IsDeleted)
            {
                continue;
            }

            // Objects inside a deleted building are skipped even when they themselves are not
            // marked deleted.
            if (uniqueObj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn != null &&
                uniqueObj.GetComponent<UniqueIdentificationComponent>().BuildingPlacedIn
                    .GetComponent<UniqueIdentificationComponent>().IsDeleted)
            {
                continue;
            }

            
            if (obj && obj.IsObjectiveToFind)
            {
                if (!completedObjectives.Contains(uniqueObj.name))
                {
                    CompletedAllObjectives = false;
                }
                
                ObjectiveObjects.Add(new ObjectivesToComplete()
                {
                    IsCompleted = completedObjectives.Contains(uniqueObj.name),
                    ObjectiveToFind = obj
                });
            }
        }

        // All the work happens before the first yield, so the coroutine finishes on the frame it
        // starts.
        yield break;
    }

    private void OnDestroy()
    {
        if (ObjectiveUI.ActiveUIWindow)
        {
            ObjectiveUI.ActiveUIWindow.Close();
        }
    }

    private void OnObjectiveCompletedEvent(InteractableObject obj)
    {
        foreach (var objectiveToComplete in ObjectiveObjects)
        {
            // Only the first matching unfinished entry is handled, because break ends the loop
            // after it.
            if (objectiveToComplete.ObjectiveToFind == obj && objectiveToComplete.IsCompleted == false)
            {
                Debug.Log("OnObjectiveCompletedEvent");
                objectiveToComplete.IsCompleted = true;
                ObjectivesSaveLoad.SaveCompletedObjective(obj.name, GameManager.Instance.CurrentLevelName);
                GameManager.AmountOfCompletedObjects++;


                // The "Found" marker is parented under Canvas/Dynamic, follows the object and is
                // destroyed after 2.5 s; both the resource and that path must exist.
                var objFoundText = Instantiate(Resources.Load<GameObject>("UI/UI_Found"),
                    GameObject.Find("Canvas/Dynamic").transform);
                objFoundText.GetComponent<PlaceUIItemAtObjectLocation>().ObjectToFollow = obj.gameObject;


                var audioSource = objFoundText.GetComponent<AudioSource>();
                audioSource.volume = OptionsSaveLoad.Options.MasterSoundEnabled == false ||
                                      OptionsSaveLoad.Options.AmbientSoundEnabled == false
                    ? 0
                    : OptionsSaveLoad.Options.MasterSoundVolume *
                      OptionsSaveLoad.Options.AmbientSoundVolume / 10000f;
                audioSource.Play();
                Destroy(objFoundText, 2.5f);

                // Requires an open ObjectiveUI window, unlike OnDestroy, which checks for one
                // first.
                ObjectiveUI.ActiveUIWindow.CompleteObjective(obj.name);

                AllObjectivesCompletedCheck();

                AchievementManager.Instance.ObjectiveFound(GameManager.Instance.CurrentLevelName,
                    objectiveToComplete.ObjectiveToFind.name);
                break;
            }
        }
    }

    void AllObjectivesCompletedCheck()
    {
        if (CanContinueToNextLevel())
        {
            if (this != null && GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().volume = OptionsSaveLoad.Options.MasterSoundEnabled == false ||
                                                     OptionsSaveLoad.Options.AmbientSoundEnabled == false
                    ? 0
                    : OptionsSaveLoad.Options.MasterSoundVolume *
                      OptionsSaveLoad.Options.AmbientSoundVolume / 10000f;
                GetComponent<AudioSource>().Play();
            }

            if (!GameManager.Instance.IsSavingRemote)
            {
                // Started on GameManager, so the coroutine runs on that object; it is skipped
                // while a remote save is in progress.
                GameManager.Instance.StartCoroutine(SpawnScoreScreenWindow());
            }
        }
    }

    public bool CanContinueToNextLevel()
    {
        int objectivesStatus = 0;
        // An empty list counts 0 of 0 and so allows continuing. Once the flag is true, this method
        // never clears it.
        foreach (var objectiveToComplete in ObjectiveObjects)
        {
            if (objectiveToComplete.IsCompleted)
            {
                objectivesStatus += 1;
            }
        }

        if (objectivesStatus == ObjectiveObjects.Count)
        {
            CompletedAllObjectives = true;
        }


        return CompletedAllObjectives;
    }

    public bool HasAllObjectivesCompleted()
    {
        // Unlike CanContinueToNextLevel, this only reads the entries and leaves
        // CompletedAllObjectives unchanged; an empty list returns true.
        foreach (var objectiveToComplete in ObjectiveObjects)
        {
            if (objectiveToComplete.IsCompleted == false)
            {
                return false;
            }
        }

        return true;
    }

    IEnumerator SpawnScoreScreenWindow()
    {
        // Online maps stop here without the one-second wait; the only dialog is the offline error.
        if (DBManager.CurrentMapInfo != null && CompletedAllObjectives)
        {
            if (GameManager.Instance.CurrentOnlineState == OnlineState.Offline)
            {
                // Create warning about not being able to vote if offline window here
                GameManager.CreateErrorWindow(() => { GameManager.Instance.ToggleMainMenu(true); },
                    "OFFLINE_NO_VOTE_ERROR_TEXT", "UNABLE_TO_CONNECT_TITLE");
            }
            else
            {
                // DB/Server Uploads
                AchievementManager.Instance.OnlineMapCompleted(GameManager.Instance.CurrentLevelName);
                GameManager.Instance.StartCoroutine(OnlineMapDataSaveLoad.MarkMapIdAsCompleted(DBManager.CurrentMapInfo.MapId));
                GameManager.Instance.StartCoroutine(DBManager.HasCompletedMap());
            }

            yield break;
        }

        yield return new WaitForSeconds(1f);

        if (ObjectiveUI.ActiveUIWindow)
        {
            ObjectiveUI.ActiveUIWindow.Close();
        }
        

        // With PlayEditSwapUI open, the dialog offers Edit (StartEditMode) or Stay, and no
        // map-completed achievement is reported.
        if (PlayEditSwapUI.ActiveUIWindow)
        {
            GameManager.CreateConfirmationWindow(StartEditMode, () => { ObjectiveUI.CreateUI(); }, "LEVEL_FINISHED_NORMAL_TEXT", "",
                true, "EDIT", "STAY");
        }
        else
        {
            AchievementManager.Instance.MapCompleted(GameManager.Instance.CurrentLevelData, GameManager.Instance.CurrentLevelName);

            // The last map gets Main Menu or Stay; any other map gets Stay, Next Level or Main
            // Menu.
            if (IsLastMap())
            {
                GameManager.CreateConfirmationWindow(() =>
                {
                    GameManager.Instance.ToggleMainMenu(true);
                }, () =>
                {
                    ObjectiveUI.CreateUI();
                }, "ALL_OBJECTIVES_FOUND_TEXT", "", true, "MAIN_MENU", "STAY");
            }
            else
            {
                GameManager.CreateConfirmationWindow(() => { ObjectiveUI.CreateUI(); }, GameManager.Instance.StartNextMap,
                    () => { GameManager.Instance.ToggleMainMenu(true); }, "ALL_OBJECTIVES_FOUND_TEXT", "",
                    true, "STAY", "NEXT_LEVEL", "MAIN_MENU");
            }
        }
    }

    private bool IsLastMap()
    {
        if (GameManager.Instance.CurrentLevelData == null)
        {
            return false;
        }

        // Finds the current level by DisplayName and returns true only when it is the final entry;
        // missing level data or no matching name gives false.
        for (int i = 0; i < GameManager.Instance.CurrentLevelData.LevelCollection.Count; i++)
        {
            if (GameManager.Instance.CurrentLevelData.LevelCollection[i].DisplayName ==
                GameManager.Instance.CurrentLevelName)
            {
                if (i == GameManager.Instance.CurrentLevelData.LevelCollection.Count - 1)
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    public void StartEditMode()
    {
        // Puts every registered character back on waypoint 0 and resets each unique object's
        // interactable state and animation before switching to the editor.
        foreach (var characters in CharacterMovebehaviour.Characters)
        {
            characters.ResetToInitialLocation();
        }

        foreach (var item in UniqueIdentificationComponent.AllUniqueObjects)
        {
            if (item.GetComponent<InteractableObject>())
            {
                item.GetComponent<InteractableObject>().ResetToStart();
            }

            if (item.GetComponent<AnimationHandler>())
            {
                item.GetComponent<AnimationHandler>().ResetAnimation();
            }
        }

        GameManager.Instance.OpenEditorMode();
        GameManager.Instance.IsPlaying = false;
    }
}
