/*
 * Moves a character around a closed loop of waypoints during play. Start drops waypoints within
 * 0.5 units of the character and puts its own position first. Update lerps toward the current
 * target at a steady world speed, and NextPoint wraps to the next target and sets the facing
 * through AnimationHandler. Every instance registers in the static Characters list so other code
 * can reset all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterMovebehaviour : MonoBehaviour
{
    public float MoveSpeed { get; set; } = 0.5f;

    public static List<CharacterMovebehaviour> Characters = new List<CharacterMovebehaviour>();
    
    public List<Vector2> MoveLocations = new List<Vector2>();

    private int _currentPositionInMoveLocations;
    private float _fullDistanceToNextPoint;
    private float _currentLerpPosition;
    private Vector3 _initialPosition;

    private void Start()
    {
        Characters.Add(this);
        
        // Walks backward so RemoveAt does not shift entries that are still to be checked.
        for (var i = MoveLocations.Count - 1; i >= 0; i--)
        {
            if (Vector2.Distance(MoveLocations[i], transform.position) < 0.5f)
            {
                MoveLocations.RemoveAt(i);
            }
        }

        MoveLocations.Insert(0, transform.position);

        if (MoveLocations.Count > 1)
        {
            _initialPosition = transform.position;
            _currentLerpPosition = 0;
            // Index 0 is the character's own spot, so this distance starts at zero. The first
            // moving frame's float division then gives an infinite step, Lerp clamps to the point,
            // and NextPoint moves on to index 1.
            _fullDistanceToNextPoint =
                Vector3.Distance(transform.position, MoveLocations[_currentPositionInMoveLocations]);
        }
    }

    private void OnDestroy()
    {
        Characters.Remove(this);
    }

    public void ResetToInitialLocation()
    {
        _currentPositionInMoveLocations = 0;
        // Needs a non-empty list; the character jumps to its start point and the leg restarts from
        // there.
        transform.position = MoveLocations[0];
        _initialPosition = transform.position;
        _currentLerpPosition = 0;
        _fullDistanceToNextPoint =
            Vector3.Distance(transform.position, MoveLocations[_currentPositionInMoveLocations]);
    }

    public void UpdatePosition()
    {
        // An empty list only gets the current position as its start point; no leg is set up.
        if (MoveLocations.Count == 0)
        {
            MoveLocations.Add(gameObject.transform.position);
            return;
        }

        // Rewrites the start point and restarts the current leg from where the character now
        // stands.
        MoveLocations[0] = transform.position;
        _initialPosition = transform.position;
        _currentLerpPosition = 0;

        if (_currentPositionInMoveLocations < MoveLocations.Count)
            _fullDistanceToNextPoint =
                Vector3.Distance(transform.position, MoveLocations[_currentPositionInMoveLocations]);
    }

    private void Update()
    {
        if (!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying)
        {
            return;
        }

        if (MoveLocations.Count <= 1)
        {
            return;
        }

        // Advances by MoveSpeed / distance per second, keeping world speed fixed: a 2-unit leg at
        // speed 0.5 adds 0.25 per second and takes 4 s.
        _currentLerpPosition += MoveSpeed / _fullDistanceToNextPoint * Time.deltaTime;

        // Guards against the public list shrinking below the current index.
        if (MoveLocations.Count <= _currentPositionInMoveLocations)
        {
            return;
        }

        transform.position =
            Vector3.Lerp(_initialPosition, MoveLocations[_currentPositionInMoveLocations], _currentLerpPosition);

        if (_currentLerpPosition > 1)
        {
            NextPoint();
        }
    }

    private void NextPoint()
    {
        _currentPositionInMoveLocations++;

        if (_currentPositionInMoveLocations >= MoveLocations.Count)
        {
            _currentPositionInMoveLocations = 0;
        }

        _initialPosition = transform.position;
        _currentLerpPosition = 0;

        _fullDistanceToNextPoint = Vector3.Distance(transform.position, MoveLocations[_currentPositionInMoveLocations]);

        var scale = 1.0f;
        if (transform.parent != null)
        {
            scale = transform.parent.localScale.x;
        }

        // Moving left (start x above target x) gives +1 and moving right gives -1. That sign is
        // multiplied by the parent's x scale, so a mirrored parent reverses it.
        GetComponent<AnimationHandler>().MoveToDirection(
            scale * (_initialPosition.x > MoveLocations[_currentPositionInMoveLocations].x ? 1f : -1f));
    }
}
