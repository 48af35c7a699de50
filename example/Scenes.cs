using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The host's assets: the build list and every scene, laid out as code and wired as the scene would
/// wire it. The example and the tests both start the game through Install.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The order gives each scene its build index, which moving to the next level and the
    /// song-length lookup go by.
    /// </summary>
    public static readonly string[] BuildList = { "MainMenu", "Level1_Victimas", "Level2", "Level3", "Level4", "Level5", "Level6_Yendo", "Level7_ElMejorLugar", "Credits" };
    /// <summary>
    /// This order matches the wiring in Layout: 0 end menu, 1 pause, 2 next level, 3 game over, 4
    /// difficulty confirmation.
    /// </summary>
    public static readonly string[] CanvasNames = { "endMenu", "pausa", "nextLevel", "gameOver", "confirmChangeDifficulty" };

    // Assets shared by every scene, made once a run.
    public static VoidChannelSO PlayBirdAnimation;
    public static VoidChannelSO EndGameCheat;
    public static VoidChannelSO OnPlayerDeath;
    public static AudioClip Song;
    public static AudioClip[] LaneSounds;
    public static List<Sprite> NoteSprites;
    public static List<VideoClip> Videos;

    /// <summary>
    /// What the current level holds; null in MainMenu and Credits.
    /// </summary>
    public static Level Current;

    public class Level
    {
        public GameManager gameManager;
        public LineControllerV2 lanes;
        public Player player;
        public GameObject hint;
        public GameObject[] canvases;
        public GameObject fadePanel;
        public Animator fadeAnimator;
        public VideoPlayer videoPlayer;
        public GameObject screen;
        public HoverAnimation pauseButton;

        /// <summary>
        /// The index of the lane at the object's height, or -1.
        /// </summary>
        public int LaneOf(Transform transform) => System.Array.FindIndex(lanes.lines, line => line.position.y == transform.position.y);
    }

    public static void Install()
    {
        PlayBirdAnimation = Channel("PlayBirdAnimation");
        EndGameCheat = Channel("EndGameCheat");
        OnPlayerDeath = Channel("OnPlayerDeath");
        // 200 s is the length a level's song takes when the level has no table entry of its own.
        Song = new AudioClip("Song", 200f);
        // One sound per lane, looked up by lane index, so the count must match the five lanes.
        LaneSounds = Enumerable.Range(0, 5).Select(i => new AudioClip("Lane" + i, 0.5f)).ToArray();
        NoteSprites = Enumerable.Range(0, 3).Select(i => new Sprite { name = "Note" + i }).ToList();
        Videos = new List<VideoClip> { new VideoClip("intro", 5f), new VideoClip("lose", 3f), new VideoClip("outro", 5f) };
        // Both must be set before any scene loads. Layout then builds each scene as it loads.
        SceneManager.scenesInBuild = BuildList;
        SceneManager.layout = Layout;
    }

    private static VoidChannelSO Channel(string name)
    {
        var channel = ScriptableObject.CreateInstance<VoidChannelSO>();
        channel.name = name;
        return channel;
    }

    private static void Layout(string scene)
    {
        // Cleared first so that MainMenu and Credits leave no level behind.
        Current = null;
        // Every scene gets a GameData and a SoundManager, the menu and credits included.
        new GameObject("GameData").AddComponent<GameData>();
        var music = new GameObject("SoundManager");
        // musicSource is the object's own AudioSource, the one Program.Status reads back.
        Add<SoundManager>(music, ("musicSource", music.AddComponent<AudioSource>()));
        if (scene == "Credits")
        {
            new GameObject("GoToMenu").AddComponent<GoToMenu>();
        }
        if (scene == "MainMenu" || scene == "Credits")
        {
            return;
        }

        // The GameManager comes first, so it hears a difficulty change before the lanes do.
        var level = new Level();
        var manager = new GameObject("GameManager");
        // Canvases start hidden. The GameManager shows them.
        level.canvases = CanvasNames.Select(name => new GameObject(name)).ToArray();
        foreach (var canvas in level.canvases)
        {
            canvas.AddComponent<CanvasGroup>();
            canvas.SetActive(false);
        }

        level.fadePanel = new GameObject("FadePanel");
        level.fadePanel.SetActive(false);
        var fade = new GameObject("Fade");
        level.fadeAnimator = fade.AddComponent<Animator>();
        // Each fade lasts 1 s and fires TriggerAnimationEnd as it finishes.
        level.fadeAnimator.AddClip("FadeIn", 1f, "TriggerAnimationEnd");
        level.fadeAnimator.AddClip("FadeOut", 1f, "TriggerAnimationEnd");
        var fadeManager = Add<FadeManager>(fade, ("fadePanel", level.fadePanel), ("animator", level.fadeAnimator));
        var fadeHandler = Add<FadeEventHandler>(fade, ("animator", level.fadeAnimator), ("fadePanel", level.fadePanel));

        level.screen = new GameObject("VideoScreen");
        // The screen starts hidden until a video plays.
        level.screen.SetActive(false);
        var video = new GameObject("VideoManager");
        level.videoPlayer = video.AddComponent<VideoPlayer>();
        var videoManager = Add<VideoManager>(video, ("videoPlayer", level.videoPlayer), ("screen", level.screen.AddComponent<RawImage>()), ("videoClips", Videos));

        level.lanes = new GameObject("LineController").AddComponent<LineControllerV2>();
        // Lanes sit at y = -2..2, so index 2 is y = 0, where the player starts. LaneOf compares
        // heights exactly, so these whole numbers matter.
        level.lanes.lines = Enumerable.Range(0, 5).Select(i => Point("Line" + i, 0, i - 2)).ToArray();
        // Items enter at x = 10 and leave at x = -10. At the Facil speed of 5, a note reaches the
        // player at x = -6 after 16 / 5 = 3.2 s and reaches the end point after 4 s.
        level.lanes.startPoint = Point("StartPoint", 10, 0);
        level.lanes.endPoint = Point("EndPoint", -10, 0);
        level.lanes.obstaclePrefab = ItemPrefab("Obstacle");
        level.lanes.coinPrefab = ItemPrefab("Note");
        level.lanes.coinSoundsPerLine = LaneSounds.ToList();
        level.lanes.UI = new GameObject("UIGameplay").AddComponent<UIGameplayController>();

        var playerObject = new GameObject("Player");
        playerObject.transform.position = new Vector3(-6, 0, 0);
        playerObject.AddComponent<Collider2D>().size = new Vector2(0.8f, 0.8f);
        level.hint = new GameObject("TutorialHint");
        level.hint.SetActive(false);
        level.player = Add<Player>(playerObject, ("lineController", level.lanes), ("tutorial", level.hint), ("onPlayerDeath", OnPlayerDeath),
            ("playBirdAnimation", PlayBirdAnimation), ("animator", playerObject.AddComponent<Animator>()), ("audioSource", playerObject.AddComponent<AudioSource>()));
        // The lanes and the player point at each other, so this link is set once the player
        // exists.
        level.lanes.player = level.player;
        Add<InputSystem>(new GameObject("InputSystem"), ("endGameCheat", EndGameCheat), ("player", level.player));

        level.pauseButton = Add<HoverAnimation>(new GameObject("PauseButton"),
            ("enterCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1))),
            ("exitCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0))));

        // Fields are wired by name, and the canvases follow the order of CanvasNames.
        level.gameManager = Add<GameManager>(manager,
            ("endMenuCanvas", level.canvases[0]), ("pausa", level.canvases[1]), ("nextLevelCanvas", level.canvases[2]),
            ("gameOverCanvas", level.canvases[3]), ("confirmChangeDifficultyCanvas", level.canvases[4]),
            ("player", level.player), ("lineController", level.lanes), ("videoManager", videoManager), ("fadeManager", fadeManager),
            ("fadeAnimationHandler", fadeHandler), ("songClip", Song),
            ("PlayBirdAnimation", PlayBirdAnimation), ("EndGameCheat", EndGameCheat), ("OnPlayerDeath", OnPlayerDeath));
        // Set last, so Current stays null if the layout throws partway.
        Current = level;
    }

    private static Transform Point(string name, float x, float y)
    {
        var point = new GameObject(name).transform;
        point.position = new Vector3(x, y, 0);
        return point;
    }

    /// <summary>
    /// A prefab: a sprite with a trigger collider; a note is a Coin tagged "Coin" with blank sprites.
    /// </summary>
    private static GameObject ItemPrefab(string name)
    {
        var prefab = new GameObject(name, true);
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<Collider2D>().size = new Vector2(0.8f, 0.8f);
        // Only notes are tagged "Coin" and given the note sprites. Obstacles get an empty list.
        if (name == "Note")
        {
            prefab.tag = "Coin";
            Add<Coin>(prefab, ("sprites", NoteSprites));
        }
        else
        {
            Add<Item>(prefab, ("sprites", new List<Sprite>()));
        }
        return prefab;
    }

    /// <summary>
    /// Adds a component and sets its serialized fields, as loading a scene does.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component, new()
    {
        // A name that T does not declare makes GetField return null and SetValue throw. Private
        // fields of a base class are not found.
        var component = gameObject.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
