// Stand-in for Unity's engine: video. Not Unity: it keeps time; no picture is made.

namespace UnityEngine.Video;

public class VideoClip : Object
{
    public float length { get; }

    public VideoClip(string name, float length)
    {
        this.name = name;
        this.length = length;
    }
}

public class VideoPlayer : Behaviour
{
    public delegate void EventHandler(VideoPlayer source);
    /// <summary>
    /// Raised when the clip has played to its end.
    /// </summary>
    public event EventHandler loopPointReached;
    public VideoClip clip;
    public float time { get; private set; }
    public bool isPlaying { get; private set; }

    public void Play()
    {
        time = 0;
        isPlaying = clip != null;
    }

    internal override void Tick(float deltaTime)
    {
        if (isPlaying && (time += deltaTime) >= clip.length)
        {
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
