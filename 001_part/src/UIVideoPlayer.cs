/*
 * Shows a VideoPlayer's clip in a UI RawImage through a render texture created to the clip's size.
 * Playback is started and stopped through thin wrappers.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

[RequireComponent(typeof(VideoPlayer))]
[RequireComponent(typeof(RawImage))]
public class UIVideoPlayer : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer _player;
    [SerializeField]
    private RawImage _image;

    private RenderTexture _text;

    private bool _isPrepared = false;

    /// <summary>
    /// Prepares on Awake unless PrepareVideoToShow was already called.
    /// </summary>
    private void Awake()
    {
        if (!_isPrepared)
            PrepareVideoToShow();
    }

    public void PrepareVideoToShow()
    {
        // Needs a clip assigned; the texture is clip width by height with no depth buffer. Each
        // call creates a new texture.
        _text = new RenderTexture((int)_player.clip.width, (int)_player.clip.height, 0);
        _player.targetTexture = _text;
        _image.texture = _text;
        _player.Prepare();
        _isPrepared = true;
    }

    /// <summary>
    /// Show and Hide only play and stop the video; the RawImage stays visible.
    /// </summary>
    public void ShowVideo()
    {
        PlayVideo();
    }

    public void HideVideo()
    {
        StopVideo();
    }

    public void PlayVideo()
    {
        _player.Play();
    }

    public void StopVideo()
    {
        _player.Stop();
    }
}
