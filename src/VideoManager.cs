using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoManager : MonoBehaviour
{
    /// <summary>
    /// Raised when the playing video reaches its end.
    /// </summary>
    public event Action OnVideoEnded;

    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private RawImage screen;
    [SerializeField] private List<VideoClip> videoClips;
    private bool hideOnEnd;

    private void Awake()
    {
        videoPlayer.loopPointReached += OnLoopPointReached;
    }

    /// <summary>
    /// Shows the screen and plays the clip of that name.
    /// </summary>
    public void PlayVideo(string videoName, bool hideOnEnd)
    {
        this.hideOnEnd = hideOnEnd;
        videoPlayer.clip = videoClips.Find(clip => clip.name == videoName);
        screen.gameObject.SetActive(true);
        videoPlayer.Play();
    }

    private void OnLoopPointReached(VideoPlayer source)
    {
        // Only a video that hides on end (the intro) clears the screen; the others stay until the
        // scene changes.
        if (hideOnEnd)
        {
            screen.gameObject.SetActive(false);
        }
        OnVideoEnded?.Invoke();
    }
}
