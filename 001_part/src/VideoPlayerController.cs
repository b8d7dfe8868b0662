/*
 * Plays a demo video chosen from the saved game state. On enable, the clip is picked, prepared and
 * hidden, and loop-end handling is hooked up. PlayVideo shows and starts it. While it plays,
 * Update pauses it when time is slowed and resumes it at normal speed, and once the clip reaches
 * its end Update stops managing it. Audio runs separately: callers play or stop the sound index
 * tied to whichever clip was picked.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoPlayerController : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer _videoPlayer;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private PlaySoundComponent _videoPlaySound;

    [SerializeField]
    private VideoClip _rbVideoClip;
    [SerializeField]
    private VideoClip _rgVideoClip;
    [SerializeField]
    private VideoClip _2PVideoClip;
    /// <summary>
    /// Sound indexes on the PlaySoundComponent for each clip's audio.
    /// </summary>
    [SerializeField]
    private int _rbVideoClipAudioIndex = 1;
    [SerializeField]
    private int _rgVideoClipAudioIndex = 2;
    [SerializeField]
    private int _2pVideoClipAudioIndex = 3;

    private enum SelectedVideoEnum
    {
        RB,
        RG,
        TWO_PLAYERS
    }

    /// <summary>
    /// Records which clip was loaded so the audio methods use the matching index.
    /// </summary>
    private SelectedVideoEnum _selectedVideoClip;

    [SerializeField]
    private BoolReactiveScriptable _player1WithRb;
    [SerializeField]
    private ReactiveSavedGame _save;
    public VoidGameEvent OnPlayVideo;
    public VoidGameEvent OnLoopVideo;

    /// <summary>
    /// _started is set by PlayVideo and _finished at loop end; Update manages playback only between
    /// the two.
    /// </summary>
    private bool _finished;
    private bool _started;

    /// <summary>
    /// The clip is picked before Prepare so the chosen clip is the one prepared. The sprite stays
    /// transparent until PlayVideo, and both flags are reset each time the object is enabled.
    /// </summary>
    private void OnEnable()
    {
        LoadDemoVideoClip();

        _videoPlayer.Prepare();
        
        _spriteRenderer.color = _spriteRenderer.color.WithAlpha(0);
        // Subscribed here and removed in OnDisable, so repeated enable cycles never stack
        // handlers.
        _videoPlayer.loopPointReached += OnLoop;

        _finished = false;
        _started = false;
    }

    private void LoadDemoVideoClip()
    {
        // A current story save with two players takes priority; otherwise the player-one flag
        // picks the RB clip when true and the RG clip when false.
        if (_save.Value.TryGetCurrentStorySave(out var storySave) && storySave.HaveTwoPlayer)
        {
            _videoPlayer.clip = _2PVideoClip;
            _selectedVideoClip = SelectedVideoEnum.TWO_PLAYERS;
            return;
        }
        
        if (_player1WithRb.Value)
        {
            _videoPlayer.clip = _rbVideoClip;
            _selectedVideoClip = SelectedVideoEnum.RB;
        }
        else 
        {
            _videoPlayer.clip = _rgVideoClip;
            _selectedVideoClip = SelectedVideoEnum.RG;
        }
    }

    private void OnDisable()
    {
        _videoPlayer.loopPointReached -= OnLoop;
    }

    public void PlayVideo()
    {
        _spriteRenderer.color = _spriteRenderer.color.WithAlpha(1);
        _videoPlayer.Play();
        OnPlayVideo.Trigger();

        _started = true;
    }

    /// <summary>
    /// Plays only the audio of the clip picked on enable; the video itself is not touched.
    /// </summary>
    public void PlaySelectedVideoAudio() 
    {
        switch (_selectedVideoClip)
        {
            case SelectedVideoEnum.RB:
                _videoPlaySound.PlaySoundByIndex(_rbVideoClipAudioIndex);
                break;
            case SelectedVideoEnum.RG:
                _videoPlaySound.PlaySoundByIndex(_rgVideoClipAudioIndex);
                break;
            case SelectedVideoEnum.TWO_PLAYERS:
                _videoPlaySound.PlaySoundByIndex(_2pVideoClipAudioIndex);
                break;
        }
    }

    public void StopSelectedVideoAudio() 
    {
        switch (_selectedVideoClip)
        {
            case SelectedVideoEnum.RB:
                _videoPlaySound.StopByIndex(_rbVideoClipAudioIndex);
                break;
            case SelectedVideoEnum.RG:
                _videoPlaySound.StopByIndex(_rgVideoClipAudioIndex);
                break;
            case SelectedVideoEnum.TWO_PLAYERS:
                _videoPlaySound.StopByIndex(_2pVideoClipAudioIndex);
                break;
        }
    }

    /// <summary>
    /// loopPointReached fires when the clip reaches its end; from then on Update stops pausing or
    /// resuming.
    /// </summary>
    private void OnLoop(VideoPlayer source)
    {
        _finished = true;
        OnLoopVideo.Trigger();
    }

    private void Update()
    {
        if (!_started || _finished) 
            return;

        // Any timeScale below 1 pauses and 1 or more resumes. Example: a pause menu sets timeScale
        // to 0, so the video pauses; back at 1, it plays on.
        if (Time.timeScale >= 1 && !_videoPlayer.isPlaying)
            _videoPlayer.Play();

        if(Time.timeScale < 1 && _videoPlayer.isPlaying)
            _videoPlayer.Pause();
    }
}
