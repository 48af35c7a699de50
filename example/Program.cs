using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: starts a scene, runs the frame loop and turns typed commands into key presses,
/// swipes, button clicks and waiting. Usage: Example [SCENE] [Story|Single] [SEED].
/// </summary>
public static class Program
{
    /// <summary>
    /// Keys are matched against the command with runs of spaces collapsed, so "hover   on" still
    /// clicks. Every entry needs a loaded level.
    /// </summary>
    private static readonly Dictionary<string, Action<Scenes.Level>> buttons = new Dictionary<string, Action<Scenes.Level>>
    {
        ["pause"] = level => level.gameManager.Pause(true),
        ["resume"] = level => level.gameManager.Pause(false),
        ["retry"] = level => level.gameManager.ResetScene(),
        ["menu"] = level => level.gameManager.GoToMenu(),
        ["next"] = level => level.gameManager.NextLevel(),
        ["hover on"] = level => level.pauseButton.OnPointerEnter(new PointerEventData()),
        ["hover off"] = level => level.pauseButton.OnPointerExit(new PointerEventData()),
    };

    public static void Main(string[] args)
    {
        // A seed or mode that does not parse throws here. Enum.Parse is case-sensitive, so "story"
        // fails.
        int? seed = args.Length > 2 ? int.Parse(args[2]) : null;
        Start(args.Length > 0 ? args[0] : "Level1_Victimas", args.Length > 1 ? Enum.Parse<GameMode>(args[1]) : GameMode.Story, seed);
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Do(line));
        }
    }

    public static void Start(string scene, GameMode mode, int? seed)
    {
        if (seed.HasValue)
        {
            // Seeding before anything loads makes every later UnityEngine.Random draw repeat for
            // the same seed.
            UnityEngine.Random.InitState(seed.Value);
        }
        // Install must come before Begin, since it sets the build list and the layout that the
        // load uses.
        Scenes.Install();
        Host.Begin(scene);
        // Comes after Begin because the GameData it writes to is made by the scene layout.
        GameManager.SetStoryMode(mode);
    }

    /// <summary>
    /// Carries out one typed command and answers with the status line; a key, a swipe or a click
    /// takes the frames it needs.
    /// </summary>
    public static string Do(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var text = string.Join(" ", words);
        var number = NumberStyles.Float;
        var culture = CultureInfo.InvariantCulture;
        // Enum.TryParse also takes numbers, so "key 9" or "difficulty 7" goes through even with no
        // named value.
        if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key))
        {
            Input.PressKey(key);
            Host.Frame();
        }
        else if (words.Length == 3 && words[0] == "swipe" && float.TryParse(words[1], number, culture, out float from) && float.TryParse(words[2], number, culture, out float to))
        {
            // Press and release take a frame each, so the game sees the swipe's start and end
            // apart.
            Input.PressMouse(true, from);
            Host.Frame();
            Input.PressMouse(false, to);
            Host.Frame();
        }
        else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], number, culture, out float seconds))
        {
            Host.Step(seconds);
        }
        else if (words.Length == 2 && words[0] == "difficulty" && Enum.TryParse(words[1], out Difficulty difficulty))
        {
            PlayerState.Instance.Difficulty = difficulty;
        }
        else if (text == "save")
        {
            PlayerState.Instance.SavePlayerState();
        }
        else if (buttons.TryGetValue(text, out var click) && Scenes.Current != null)
        {
            // Buttons act only in a level; in MainMenu or Credits the command falls through to the
            // unknown answer.
            click(Scenes.Current);
            Host.Frame();
        }
        else
        {
            // The unknown answer carries no status line.
            return "unknown command here: " + command;
        }
        return Status();
    }

    public static string Status()
    {
        var status = $"scene={SceneManager.GetActiveScene().name} mode={GameData.Instance.gameMode} difficulty={PlayerState.Instance.Difficulty}";
        var music = SoundManager.Instance.GetComponent<AudioSource>();
        // A clip halted partway reads as paused, and one at time zero reads as stopped.
        var state = music.isPlaying ? "playing" : music.time > 0 ? "paused" : "stopped";
        status += $" music={music.clip?.name ?? "none"}:{state} volume={music.volume:0.00} fading={SoundManager.Instance.isFadingOut}";
        var level = Scenes.Current;
        if (level == null)
        {
            return status;
        }
        var items = UnityEngine.Object.FindObjectsOfType<Item>();
        // lane is -1 while the player sits between lanes, since LaneOf compares heights exactly.
        return status + $" playing={GameManager.isGamePlaying} lane={level.LaneOf(level.player.transform)} hint={level.hint.activeSelf} score={GameManager.score}"
            + $" notes={items.Count(i => i is Coin)} obstacles={items.Count(i => !(i is Coin))}"
            + $" video={level.videoPlayer.clip?.name ?? "none"}:{(level.videoPlayer.isPlaying ? "playing" : "stopped")} screen={level.screen.activeSelf}"
            + $" fade={level.fadePanel.activeSelf}:{level.fadeAnimator.state}"
            + $" canvases=[{string.Join(",", level.canvases.Where(c => c.activeSelf).Select(c => c.name))}]"
            + $" bird={level.player.GetComponent<Animator>().state == "Bird"} pauseScale={level.pauseButton.transform.localScale.x:0.00}";
    }
}
