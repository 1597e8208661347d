/*
 * Drives the looping Spine animation of one scene object. Update plays a "Selected" clip when a
 * ClickAndDrag drag starts and reselects a clip when the drag ends. While no drag is active, it
 * reselects each time the stored switch time passes. SelectAnimation picks "Walk" for a character
 * with a patrol route during play and "Idle" at a random speed otherwise, and PlayAnimation picks
 * one matching clip at random and sets the next switch time.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnimationHandler : MonoBehaviour
{
    /// <summary>
    /// Absolute game time (compared with Time.time) at which Update next calls SelectAnimation, not
    /// a countdown.
    /// </summary>
    private float _timeUntilNextAnimation;
    /// <summary>
    /// Drag state from the last frame, so the drag branches in Update fire only on the start and
    /// stop transitions.
    /// </summary>
    private bool _wasMoving;

    private ClickAndDrag _clickAndDrag;
    private CharacterMovebehaviour _charMove;

    public SkeletonAnimation SkeletonAnimation { get; private set; }
    public AnimationTypes CurrentAnimationType { get; set; }
    public int CurrentSkinIndex { get; set; }
    public bool IsLoadedIntoScene { get; set; }

    public void SetRandomAnimStartTime()
    {
        // Spreads the first switch over 0 to 1 s after the call, so instances started together do
        // not switch in step.
        _timeUntilNextAnimation = Time.time + Random.Range(0f, 1f);
    }

    private void Awake()
    {
        SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

        _clickAndDrag = GetComponent<ClickAndDrag>();
        _charMove = GetComponent<CharacterMovebehaviour>();
    }

    private void Start()
    {
        SetRandomAnimStartTime();
    }

    private void Update()
    {
        if (_clickAndDrag.IsMoving() && _wasMoving == false)
        {
            _wasMoving = true;
            PlayAnimation("Selected");
        }

        if (_clickAndDrag.IsMoving() == false && _wasMoving)
        {
            _wasMoving = false;
            StopDragAnimation();
        }

        if (_wasMoving == false && _timeUntilNextAnimation < Time.time)
        {
            SelectAnimation(CurrentAnimationType);
        }
    }

    public void ResetAnimation()
    {
        // Clearing the tracks and zeroing the switch time lets the next non-drag Update pick a
        // fresh clip.
        SkeletonAnimation.AnimationState.ClearTracks();
        SkeletonAnimation.Skeleton.SetToSetupPose();
        _timeUntilNextAnimation = 0f;
    }

    public void SelectAnimation(AnimationTypes type)
    {
        // The type is only stored here; the clip chosen below depends on the patrol route and the
        // play state.
        CurrentAnimationType = type;
        SkeletonAnimation.timeScale = 1f;
        
        if (_charMove != null && _charMove.MoveLocations.Count > 1)
        {
            if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
            {
                SkeletonAnimation.timeScale = 1f;    
                PlayAnimation("Walk");
                return;
            }
        }
        
        // PlayAnimation divides by this random speed, so slower idles also wait longer before
        // switching.
        SkeletonAnimation.timeScale = Random.Range(0.6f, 1.4f);
        PlayAnimation("Idle");
    }

    public void MoveToDirection(float direction)
    {
        transform.localScale = new Vector3(direction, 1, 1);
    }

    public void PlayAnimation(string name)
    {
        List<Spine.Animation> animations = new List<Spine.Animation>();
        // Names are compared lowercased and by substring, so every clip whose name contains the
        // requested text is a candidate.
        foreach (var a in SkeletonAnimation.skeleton.Data.Animations.ToArray())
        {
            if (a.Name.ToLower().Contains(name.ToLower()))
            {
                animations.Add(a);
            }
        }

        if (animations.Count == 0)
        {
            Debug.Log("test: " + name);
            return;
        }

        var random = Random.Range(0, animations.Count);
        SkeletonAnimation.AnimationState.SetAnimation(0, animations[random], true);
        SkeletonAnimation.Skeleton.SetToSetupPose();

        // Next switch comes after three loops at the current speed, so a 2 s clip at timeScale 0.8
        // gives 2 / 0.8 * 3 = 7.5 s.
        _timeUntilNextAnimation = Time.time + animations[random].Duration / SkeletonAnimation.timeScale * 3f;
    }

    public void StopDragAnimation()
    {
        SelectAnimation(CurrentAnimationType);
    }
}
