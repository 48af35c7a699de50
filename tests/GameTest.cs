using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game keeps static state (the play flag, PlayerState, the engine), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the example does and types the example's commands.
/// </summary>
public abstract class GameTest
{
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static GameTest()
    {
        // Application.persistentDataPath lies under this folder, so saves stay in a temporary one.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
    }

    protected static Scenes.Level Level => Scenes.Current;
    protected static int Lane => Level.LaneOf(Level.player.transform);
    protected static AudioSource Music => SoundManager.Instance.GetComponent<AudioSource>();
    protected static string SceneName => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A new run of the program with no save file, up to its first frame; without waves, items come
    /// only from Spawn.
    /// </summary>
    protected static void Start(string scene = "Level2", GameMode mode = GameMode.Single, Difficulty difficulty = Difficulty.Facil, bool waves = true)
    {
        File.Delete(Application.persistentDataPath + "/playerState.json");
        NewSession();
        PlayerState.Instance.Difficulty = difficulty;
        GameData.Instance = null;
        SoundManager.Instance = null;
        GameManager.score = 0;
        GameManager.isGamePlaying = false;
        Set(typeof(Player), null, "showTutorial", true);
        Program.Start(scene, mode, 1);
        if (!waves)
        {
            Level.lanes.minTimeBetweenItems = Level.lanes.maxTimeBetweenItems = 1000f;
        }
        Do("wait 0.02");
    }

    protected static void NewSession() => Set(typeof(PlayerState), null, "_instance", null);

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.DoesNotContain("unknown", Program.Do(command));
        }
    }

    protected static Item Spawn(bool note, int lane)
    {
        var lanes = Level.lanes;
        return (Item)Call(lanes, "SpawnItem", note ? lanes.coinPrefab : lanes.obstaclePrefab, 5f, note, lanes.lines[lane]);
    }

    protected static int Count<T>() => UnityEngine.Object.FindObjectsOfType<T>().Length;
    protected static object Get(Type type, object target, string field) => type.GetField(field, Any).GetValue(target);
    protected static void Set(Type type, object target, string field, object value) => type.GetField(field, Any).SetValue(target, value);
    protected static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Any).Invoke(target, args);

    protected static string Output(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(console);
        return output.ToString();
    }
}
