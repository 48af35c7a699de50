// Stand-in for Unity's engine: the object model (objects, components, behaviours, assets).
// Not Unity: written from what the game calls, with no rendering and no scene files.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum HideFlags
{
    None = 0,
    DontUnloadUnusedAsset = 32
}

public class Object
{
    private static int lastInstanceID;
    private string objectName = "";
    private readonly int instanceID = ++lastInstanceID;
    internal bool destroyed;
    public HideFlags hideFlags;

    public virtual string name { get => objectName; set => objectName = value; }
    public int GetInstanceID() => instanceID;

    /// <summary>
    /// As in Unity, a destroyed object compares equal to null.
    /// </summary>
    public static bool operator ==(Object a, Object b)
    {
        return a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => other is Object o && this == o;
    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Destruction waits for the end of the frame, as in Unity.
    /// </summary>
    public static void Destroy(Object obj) => Host.Destroy(obj);
    public static GameObject Instantiate(GameObject original) => original.Clone();
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;
    public static T[] FindObjectsOfType<T>() => Host.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal readonly bool asset;
    internal bool persistent;
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    /// <summary>
    /// An asset (a prefab) stays out of the scene: it gets no messages until it is instantiated.
    /// </summary>
    public GameObject(string name, bool asset = false)
    {
        this.name = name;
        this.asset = asset;
        if (!asset)
        {
            Host.objects.Add(this);
        }
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        Host.Awaken(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }

    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string otherTag) => tag == otherTag;

    internal GameObject Clone()
    {
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copy.transform.position = transform.position;
        copy.transform.localScale = transform.localScale;
        foreach (var component in components.Where(c => !(c is Transform)))
        {
            var clone = (Component)component.MemberwiseCopy();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        copy.components.ForEach(Host.Awaken);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    /// <summary>
    /// This stand-in has no object hierarchy, so only this object is searched.
    /// </summary>
    public T GetComponentInChildren<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);

    internal object MemberwiseCopy() => MemberwiseClone();

    /// <summary>
    /// Advances what keeps time (animation, sound, video) by one frame.
    /// </summary>
    internal virtual void Tick(float deltaTime)
    {
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = Vector3.one;
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken;
    internal bool started;

    public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.now + time));

    /// <summary>
    /// Runs the routine up to its first yield now, then one step each frame.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Host.coroutines.Add((this, routine));
        }
    }

    public void StopCoroutine(IEnumerator routine) => Host.coroutines.RemoveAll(c => c.routine == routine);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new()
    {
        var instance = new T();
        Host.Send(instance, "OnEnable");
        return instance;
    }
}
