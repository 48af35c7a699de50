// Stand-in for Unity's engine: plain values, attributes, Random, Debug, Application and JsonUtility.
// Not Unity: written from what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;
    public static Vector2 zero => new Vector2(0, 0);

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;
    public static Vector3 one => new Vector3(1, 1, 1);

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;
    public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    public static Color clear => new Color();
}

public struct Keyframe
{
    public float time;
    public float value;

    public Keyframe(float time, float value)
    {
        this.time = time;
        this.value = value;
    }
}

/// <summary>
/// Straight lines between its keys, held flat before the first and after the last.
/// </summary>
public class AnimationCurve
{
    private readonly Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        this.keys = keys;
    }

    public float Evaluate(float time)
    {
        int next = Array.FindIndex(keys, k => k.time >= time);
        if (next <= 0)
        {
            return next == 0 ? keys[0].value : keys[keys.Length - 1].value;
        }
        var from = keys[next - 1];
        var to = keys[next];
        return from.value + (to.value - from.value) * (time - from.time) / (to.time - from.time);
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class CreateAssetMenuAttribute : Attribute
{
    public string menuName { get; set; }
    public string fileName { get; set; }
    public int order { get; set; }
}

public static class Random
{
    private static System.Random generator = new System.Random();

    public static float value => (float)generator.NextDouble();
    public static void InitState(int seed) => generator = new System.Random(seed);
    /// <summary>
    /// NextDouble stays below one, so maxInclusive is never returned, unlike Unity, whose float
    /// Range includes it.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
}

public static class Debug
{
    /// <summary>
    /// Writes to standard output instead of Unity's log.
    /// </summary>
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
}

public static class Application
{
    /// <summary>
    /// A folder named Program under the user's local application data folder, made when missing.
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            // The folder name is fixed and is created on each read, unlike Unity, which builds the
            // path from the company and product names.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}

/// <summary>
/// As in Unity, only public and [SerializeField] instance fields are written and read.
/// </summary>
public static class JsonUtility
{
    public static string ToJson(object obj)
    {
        // Nested values follow System.Text.Json's defaults, which write public properties and skip
        // fields, unlike Unity, which writes the serializable fields of nested types.
        return JsonSerializer.Serialize(Fields(obj.GetType()).ToDictionary(f => f.Name, f => f.GetValue(obj)));
    }

    public static T FromJson<T>(string json)
    {
        var obj = (T)Activator.CreateInstance(typeof(T), true);
        var values = JsonDocument.Parse(json).RootElement;
        foreach (var field in Fields(typeof(T)))
        {
            if (values.TryGetProperty(field.Name, out var value))
            {
                field.SetValue(obj, value.Deserialize(field.FieldType));
            }
        }
        return obj;
    }

    private static IEnumerable<FieldInfo> Fields(Type type)
    {
        return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
    }
}
