/*
 * Base component for objects the player clicks in play mode. OnObjectClicked runs the optional
 * sound, animation and particle effect, each behind its own flag, and reports the object to
 * ObjectiveManager when it is an objective. Start prepares the AudioSource and AnimationHandler
 * those steps use, and ResetToStart and OnDestroy stop the sound and remove any spawned effect.
 * Subclasses override Start, OnObjectClicked and ResetToStart and call the base versions.
 */
using UnityEngine;

public class InteractableObject : MonoBehaviour
{
    public string TooltipToFindObject = "";
    public bool IsObjectiveToFind; //If this is the object to find
    public bool PlaysAnimationOnClick;
    public string AnimationToTrigger;

    public bool PlaysSoundOnClick;
    public AudioClip[] SoundsToPlay;
    public bool IsTranslationKey;

    public bool PlayEffectOnClick;
    public bool PlayFreshEffectEveryClick;
    

    public float ActiveTime;
    public GameObject EffectToPlay;

    public float FxScale;
    public Vector3 SpawnOffset;

    protected AudioSource _audioSource;
    protected AnimationHandler _animationHandler;
    protected GameObject _currentlyActiveEffect;

    protected GameObject _currentChild;
    /// <summary>
    /// Stage index used by InteractableDestructible, which also resets it.
    /// </summary>
    protected int _currentDestructedID;
    
    public bool AddedThroughCode { get; set; }
    public bool ObjectiveWasFound { get; private set; }

    protected virtual void Start()
    {
        if (PlaysSoundOnClick)
        {
            if (SoundManager.Instance)
            {
                // Registers with SoundManager only when one exists; OnDestroy unregisters again.
                SoundManager.Instance.SoundPlayingObjects.Add(this);
            }

            _audioSource = GetComponent<AudioSource>();

            if (_audioSource == null)
            {
                // A missing source is added as fully 3D, with linear falloff reaching silence at
                // 50 units and no Doppler shift.
                _audioSource = gameObject.AddComponent<AudioSource>();
                _audioSource.loop = false;
                _audioSource.playOnAwake = false;
                _audioSource.spatialBlend = 1f;
                _audioSource.rolloffMode = AudioRolloffMode.Linear;
                _audioSource.minDistance = 0f;
                _audioSource.maxDistance = 50f;
                _audioSource.dopplerLevel = 0f;
            }
        }

        if (PlaysAnimationOnClick)
        {
            _animationHandler = GetComponent<AnimationHandler>();

            // PlayAnimation needs this handler; without it the object logs an error and destroys
            // itself.
            if (_animationHandler == null)
            {
                Debug.LogError("We need to add an Animator component to object:" + name);
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        if (SoundManager.Instance)
        {
            SoundManager.Instance.SoundPlayingObjects.Remove(this);
        }

        if (_currentlyActiveEffect)
        {
            Destroy(_currentlyActiveEffect);
        }
    }

    public virtual void ResetToStart()
    {
        ObjectiveWasFound = false;

        if (_audioSource)
        {
            _audioSource.Stop();
        }

        if (_currentlyActiveEffect)
        {
            Destroy(_currentlyActiveEffect);
        }
    }

    public void PlaySound()
    {
        // Skips while a clip is still playing, so rapid clicks do not restart it. _audioSource
        // exists only when PlaysSoundOnClick was set at Start.
        if (PlaysSoundOnClick && OptionsSaveLoad.Options.AmbientSoundEnabled && 
            OptionsSaveLoad.Options.MasterSoundEnabled && !_audioSource.isPlaying)
        {
            _audioSource.clip = SoundsToPlay[Random.Range(0, SoundsToPlay.Length)];
            // The two volumes are multiplied and divided by 10000, so master 80 and ambient 50
            // give 4000 / 10000 = 0.4.
            _audioSource.volume = OptionsSaveLoad.Options.MasterSoundEnabled == false ||
                                  OptionsSaveLoad.Options.AmbientSoundEnabled == false
                ? 0
                : OptionsSaveLoad.Options.MasterSoundVolume *
                  OptionsSaveLoad.Options.AmbientSoundVolume / 10000f;
            _audioSource.Play();
        }
    }

    public void PlayAnimation()
    {
        if (PlaysAnimationOnClick)
        {
            _animationHandler.PlayAnimation(AnimationToTrigger);
        }
    }

    public void PlayEffect()
    {
        if (PlayEffectOnClick)
        {
            // Fresh mode spawns only when no effect is alive and lets it expire after ActiveTime
            // seconds. The other mode toggles, spawning on one click and destroying on the next.
            if (PlayFreshEffectEveryClick)
            {
                if (!_currentlyActiveEffect)
                {
                    _currentlyActiveEffect = Instantiate(EffectToPlay);
                    _currentlyActiveEffect.transform.position = transform.position;
                    var offset = SpawnOffset;
                    // Scaling the x offset by the object's x scale mirrors it for objects flipped
                    // with a negative scale.
                    offset.x *= transform.localScale.x;
                    _currentlyActiveEffect.transform.position += offset;

                    _currentlyActiveEffect.transform.localScale = new Vector3(FxScale, FxScale, FxScale);

                    Destroy(_currentlyActiveEffect, ActiveTime);
                }
            }
            else
            {
                if (!_currentlyActiveEffect)
                {
                    _currentlyActiveEffect = Instantiate(EffectToPlay);
                    _currentlyActiveEffect.transform.position = transform.position;
                    var offset = SpawnOffset;
                    offset.x *= transform.localScale.x;
                    _currentlyActiveEffect.transform.position += offset;

                    _currentlyActiveEffect.transform.localScale = new Vector3(FxScale, FxScale, FxScale);
                }
                else
                {
                    Destroy(_currentlyActiveEffect);
                }
            }
        }
    }

    public virtual void OnObjectClicked()
    {
        //Because Unity's events, we cannot prevent it from firing, so...
        if (!GameManager.Instance.IsInPlayMode && !GameManager.Instance.IsPlaying)
        {
            return;
        }

        PlaySound();
        PlayAnimation();
        PlayEffect();

        // Every click on an objective raises the event, which needs the subscriber added in
        // ObjectiveManager.Initialize; entries already completed are ignored there.
        if (IsObjectiveToFind)
        {
            ObjectiveWasFound = true;
            ObjectiveManager.Instance.ObjectiveCompletedEvent.Invoke(this);
        }
    }

    public void SetAmbientVolume()
    {
        // Same formula as PlaySound for an existing source; needs PlaysSoundOnClick at Start so
        // that _audioSource exists.
        _audioSource.volume = OptionsSaveLoad.Options.MasterSoundEnabled == false ||
                              OptionsSaveLoad.Options.AmbientSoundEnabled == false
            ? 0
            : OptionsSaveLoad.Options.MasterSoundVolume *
              OptionsSaveLoad.Options.AmbientSoundVolume / 10000f;
    }
}
