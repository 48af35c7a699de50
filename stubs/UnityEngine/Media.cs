// Stand-in for Unity's engine: animation, sound, renderers, colliders and the canvas group.
// Not Unity: they keep state and time; no picture or sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class AudioClip : Object
{
    public float length { get; }

    public AudioClip(string name, float length)
    {
        this.name = name;
        this.length = length;
    }
}

public class Sprite : Object
{
}

public class Material
{
    public Color color = Color.white;
}

public class Renderer : Component
{
    private Material instance;
    public int sortingOrder;
    /// <summary>
    /// Each renderer gets its own material on first use, as Unity's material property does.
    /// </summary>
    public Material material => instance ??= new Material();
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
}

public class ParticleSystemRenderer : Renderer
{
}

public class CanvasGroup : Component
{
    public bool interactable = true;
    public bool blocksRaycasts = true;
    public float alpha = 1f;
}

/// <summary>
/// A box centred on the object, counted as a trigger.
/// </summary>
public class Collider2D : Behaviour
{
    public Vector2 size = new Vector2(1f, 1f);

    internal bool Touches(Collider2D other)
    {
        return Math.Abs(transform.position.x - other.transform.position.x) < (size.x + other.size.x) / 2
            && Math.Abs(transform.position.y - other.transform.position.y) < (size.y + other.size.y) / 2;
    }
}

/// <summary>
/// Plays states by name; the host gives a state a clip length and an event sent at its end.
/// </summary>
public class Animator : Behaviour
{
    private static readonly Dictionary<int, string> stateNames = new();
    private readonly Dictionary<string, (float length, string endEvent)> clips = new();
    private float stateTime;
    public string state { get; private set; } = "";

    public static int StringToHash(string name)
    {
        stateNames[name.GetHashCode()] = name;
        return name.GetHashCode();
    }

    public void Play(string stateName)
    {
        state = stateName;
        stateTime = 0;
    }

    public void Play(int stateNameHash) => Play(stateNames[stateNameHash]);

    public void AddClip(string stateName, float length, string endEvent) => clips[stateName] = (length, endEvent);

    internal override void Tick(float deltaTime)
    {
        if (!clips.TryGetValue(state, out var clip) || stateTime >= clip.length)
        {
            return;
        }
        stateTime += deltaTime;
        if (stateTime >= clip.length)
        {
            Host.SendAll(gameObject, clip.endEvent);
        }
    }
}

public class AudioSource : Behaviour
{
    private float level = 1f;
    private bool paused;
    public AudioClip clip;
    public float time { get; private set; }
    public bool isPlaying { get; private set; }
    public AudioClip lastOneShot { get; private set; }
    public float volume { get => level; set => level = Math.Clamp(value, 0f, 1f); }

    public void Play()
    {
        time = 0;
        paused = false;
        isPlaying = clip != null;
    }

    public void Pause()
    {
        paused = isPlaying;
        isPlaying = false;
    }

    public void UnPause()
    {
        isPlaying |= paused;
        paused = false;
    }

    public void Stop()
    {
        time = 0;
        paused = isPlaying = false;
    }

    public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;

    internal override void Tick(float deltaTime)
    {
        if (isPlaying && (time += deltaTime) >= clip.length)
        {
            Stop();
        }
    }
}
