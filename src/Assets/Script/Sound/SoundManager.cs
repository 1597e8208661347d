/*
 * Plays looping background music chosen by game state: menu, play mode or editor. Each track is
 * drawn at random from clips loaded from Resources in Awake. PlayBackgroundMusic picks the
 * category and does nothing if that category is already playing. Otherwise it stops running fades
 * and starts PlayNewTrack, which fades out the current clip unless switching instantly and then
 * fades the new one in. The target volume comes from the saved master and music options, and the
 * static Instance points at the most recently awakened manager.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
///     SoundManager handles the Music and Sound system of the Game.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public const string MenuMusicLocation = "Sound/MenuMusic";
    public const string EditorMusicLocation = "Sound/EditorMusic";
    public const string GameMusicLocation = "Sound/GameMusic";
    /// <summary>
    /// Remembers which category is playing, so repeated requests for the same state don't restart
    /// the music.
    /// </summary>
    private MusicPlaying _currentMusicPlaying;

    private AudioSource _audioSource;
    private AudioClip[] _editorMusicList = new AudioClip[0];
    private AudioClip[] _gameMusicList = new AudioClip[0];
    private AudioClip[] _menuMusicList = new AudioClip[0];

    public List<InteractableObject> SoundPlayingObjects = new List<InteractableObject>();

    public static SoundManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;

        // Reuses an AudioSource on the same object, or adds one.
        if (!_audioSource)
        {
            _audioSource = GetComponent<AudioSource>();
            if (!_audioSource)
            {
                _audioSource = gameObject.AddComponent<AudioSource>();
            }
        }

        _menuMusicList = Resources.LoadAll<AudioClip>(MenuMusicLocation);
        _editorMusicList = Resources.LoadAll<AudioClip>(EditorMusicLocation);
        _gameMusicList = Resources.LoadAll<AudioClip>(GameMusicLocation);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void PlayBackgroundMusic(bool instant = false)
    {
        AudioClip newClip = null;

        if (GameManager.IsInMainMenu)
        {
            // An empty clip list only fades out the music and leaves _currentMusicPlaying
            // unchanged.
            if (_menuMusicList.Length == 0)
            {
                StartCoroutine(FadeOutMusic());
                return;
            }
            if (_currentMusicPlaying == MusicPlaying.Menu)
            {
                return;
            }

            _currentMusicPlaying = MusicPlaying.Menu;
            newClip = _menuMusicList[Random.Range(0, _menuMusicList.Length)];
        }
        else if (GameManager.Instance.IsInPlayMode || GameManager.Instance.IsPlaying)
        {
            if (_gameMusicList.Length == 0)
            {
                StartCoroutine(FadeOutMusic());
                return;
            }
            if (_currentMusicPlaying == MusicPlaying.Game)
            {
                return;
            }

            _currentMusicPlaying = MusicPlaying.Game;
            // In play mode, the level's own story clips take priority over the shared game list.
            if (GameManager.Instance.CurrentLevelData != null && GameManager.Instance.CurrentLevelData.StoryBackgroundAudioClips.Count > 0)
            {
                newClip = GameManager.Instance.CurrentLevelData.StoryBackgroundAudioClips[Random.Range(0, GameManager.Instance.CurrentLevelData.StoryBackgroundAudioClips.Count)];
            }
            else
            {
                newClip = _gameMusicList[Random.Range(0, _gameMusicList.Length)];
            }
        }
        else
        {
            if (_editorMusicList.Length == 0)
            {
                StartCoroutine(FadeOutMusic());
                return;
            }
            if (_currentMusicPlaying == MusicPlaying.Editor)
            {
                return;
            }

            _currentMusicPlaying = MusicPlaying.Editor;
            newClip = _editorMusicList[Random.Range(0, _editorMusicList.Length)];
        }
        // Cancels any fade still running, so an earlier fade does not keep changing the volume
        // alongside the new track.
        StopAllCoroutines();
        StartCoroutine(PlayNewTrack(newClip, instant));
    }

    public void UpdateVolume()
    {
        // Both volumes are multiplied and divided by 10000, so master 80 and music 50 give 0.4.
        // Either switch turned off gives 0.
        _audioSource.volume = !OptionsSaveLoad.Options.MasterSoundEnabled || !OptionsSaveLoad.Options.MusicEnabled ? 0 : (OptionsSaveLoad.Options.MasterSoundVolume * OptionsSaveLoad.Options.MusicVolume) / 10000f;
    }

    public IEnumerator FadeOutMusic()
    {
        while (_audioSource.volume > 0)
        {
            // Drops 0.3 per second, so fading out from full volume 1 takes about 3.3 seconds.
            _audioSource.volume -= 0.3f * Time.deltaTime;
            yield return null;
        }

        _audioSource.Stop();
        _audioSource.clip = null;
    }

    public IEnumerator FadeInMusic(AudioClip newClip)
    {
        _audioSource.clip = newClip;
        _audioSource.loop = true;
        _audioSource.Play();

        float limit = !OptionsSaveLoad.Options.MasterSoundEnabled || !OptionsSaveLoad.Options.MusicEnabled ? 0 : (OptionsSaveLoad.Options.MasterSoundVolume * OptionsSaveLoad.Options.MusicVolume) / 10000f;

        // When the limit is 0 the loop is skipped and the clip plays muted.
        while (_audioSource.volume < limit)
        {
            yield return null;
            _audioSource.volume += 0.3f * Time.deltaTime;
        }

        // Snaps to the exact target, since the last step can overshoot it.
        _audioSource.volume = !OptionsSaveLoad.Options.MasterSoundEnabled || !OptionsSaveLoad.Options.MusicEnabled ? 0 :  (OptionsSaveLoad.Options.MasterSoundVolume * OptionsSaveLoad.Options.MusicVolume) / 10000f;
    }

    /// <summary>
    /// With instant set, the new clip starts at whatever volume the source already has, with no
    /// fade-out.
    /// </summary>
    public IEnumerator PlayNewTrack(AudioClip newClip, bool instant)
    {
        if (!instant)
        {
            yield return FadeOutMusic();
        }
        yield return FadeInMusic(newClip);
    }

    private enum MusicPlaying
    {
        None,
        Menu,
        Editor,
        Game
    }
}
