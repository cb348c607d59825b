/*
 * A music player that steps through the owned tracks of the item catalogue, drives an AudioSource,
 * and shows the track name and a state icon. LoadNext picks the next or previous owned track,
 * wrapping around at either end. In Play state, Update advances two seconds after a track ends; in
 * PlayRepeat it replays the track. Play and Pause move between the three states and keep the icons
 * and text in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Radio : MonoBehaviour
{
    public enum RadioState
    {
        Paused = 0,
        Play,
        PlayRepeat
    }

    [SerializeField]
    private AudioSource _AudioSource;
    [SerializeField]
    private AudioSource _ButtonSFX;
    [SerializeField]
    private GameObject _PauseIcon;
    [SerializeField]
    private GameObject _PlayIcon;
    [SerializeField]
    private GameObject _PlayRepeatIcon;
    [SerializeField]
    private AudioClip[] _Songs;
    [SerializeField]
    private Text _Text;

    private string _DefaultText = string.Empty;
    private AudioClip _MusicClip;
    private List<Music> _MusicTracks;
    private string _CurrentSong = "Music00";
    /// <summary>
    /// A value of -1 means nothing is loaded yet, so the first LoadNext(true) from Start lands on
    /// index 0.
    /// </summary>
    private int _CurrentSongNum = -1;
    private float time = 2f;
    private RadioState _CurrentState = RadioState.Play;
    private float timer;

    public bool IsPlaying
    {
        get { return _AudioSource.isPlaying; }
    }

    public RadioState ReturnState()
    {
        return _CurrentState;
    }

    public void Play()
    {
        // Paused goes to PlayRepeat and resumes the audio. PlayRepeat goes to Play and leaves the
        // audio untouched. Play stays Play, and only the sound and text update.
        if (_CurrentState == RadioState.Paused)
        {
            _CurrentState = RadioState.PlayRepeat;
            _PauseIcon.SetActive(false);
            _PlayRepeatIcon.SetActive(true);
            _AudioSource.Play();
        }
        else if(_CurrentState == RadioState.PlayRepeat)
        {
            _CurrentState = RadioState.Play;
            _PlayRepeatIcon.SetActive(false);
            _PlayIcon.SetActive(true);
        }
        _ButtonSFX.Play();
        _Text.text = _DefaultText;        
    }

    public void Pause()
    {
        _CurrentState = RadioState.Paused;
        _ButtonSFX.Play();
        _AudioSource.Pause();
        _Text.text = string.Empty;
        _PauseIcon.SetActive(true);
        _PlayIcon.SetActive(false);
        _PlayRepeatIcon.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!_AudioSource.isPlaying && _CurrentState != RadioState.Paused)
        {
            // In Play, the timer builds while the source is silent; once it passes 2 s the next
            // track loads and the timer resets. In PlayRepeat the same clip restarts at once.
            if (_CurrentState != RadioState.PlayRepeat)
            {
                timer += Time.deltaTime;
                if (timer > time)
                {
                    LoadNext(true);
                    timer = 0.0f;
                }
            }
            else
            {
                _AudioSource.Play();
            }
        }
    }

    private void Start()
    {
        _DefaultText = _Text.text;
        _PauseIcon.SetActive(false);
        _PlayRepeatIcon.SetActive(false);
        _PlayIcon.SetActive(true);
        LoadNext(true);
    }

    public void LoadNext(bool next)
    {
        _MusicTracks = ItemData.Instance.Music;

        int dir = 1;

        if(!next)
        {
            dir = -1;
        }

        int index = _CurrentSongNum + dir;
        // The index wraps around: with 3 tracks, stepping back from index 0 gives 2, and stepping
        // forward from 2 gives 0.
        if (index < 0)
        {
            index = _MusicTracks.Count - 1;
        }
        else if (index >= _MusicTracks.Count)
        {
            index = 0;
        }

        // Keeps stepping in the same direction, wrapping around, until it finds a track counted as
        // owned.
        while (PersistentData.Instance.ReturnItemAvailability(_MusicTracks[index].ItemID, _MusicTracks[index].ItemID) < (int)ItemIndicator.OWNED)
        {
            index += dir;
            if (index < 0)
            {
                index = _MusicTracks.Count - 1;
            }
            else if (index >= _MusicTracks.Count)
            {
                index = 0;
            }
        }
        // This is checked before the index changes, so the achievement counts when leaving track
        // 0.
        if(_CurrentSongNum == 0)
        {
            SessionAchievementManager.Instance.UpdateAchievementValue("Special", "Music", 1);
        }
        _CurrentSongNum = index;
        BaseItem currSong = _MusicTracks[_CurrentSongNum];
        _CurrentSong = currSong.ItemID;
        // _Songs is indexed with the catalogue index, so its order must match
        // ItemData.Instance.Music.
        _AudioSource.clip = _Songs[_CurrentSongNum];
        // The pause icon stands for the Paused state here: while paused, a new clip is loaded but
        // not started.
        if (!_PauseIcon.activeSelf)
        {
            _AudioSource.Play();
        }
        _DefaultText = "• " + LocalizationManager.Instance.Get(currSong.ItemID) + " ";
        _Text.text = _DefaultText;
    }
}
