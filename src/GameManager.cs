/*
 * Runs one level from start to exit. Start resets the UI and speeds, then either plays the story
 * intro video or fades out and starts at once; FixedUpdate counts whole song seconds and ends the
 * level when the song length is reached, while death and the end-game cheat arrive through channel
 * assets. Level end and game over are chained through fade-end and video-end events, and each
 * handler removes itself before the next step. The static isGamePlaying flag is read by input,
 * items and spawning, so setting it false freezes the whole level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static float score;
    public static bool isGamePlaying;
    
    [Header("UI Menu")]
    [SerializeField] private GameObject endMenuCanvas;
    [SerializeField] private GameObject pausa;
    [SerializeField] private GameObject nextLevelCanvas;
    [SerializeField] private GameObject gameOverCanvas;
    [SerializeField] private GameObject confirmChangeDifficultyCanvas;
    
    [Header("References")]
    [SerializeField] private Player player;
    [SerializeField] private LineControllerV2 lineController;
    [SerializeField] private VideoManager videoManager;
    [SerializeField] private FadeManager fadeManager;
    [SerializeField] private FadeEventHandler fadeAnimationHandler;
    [SerializeField] private AudioClip songClip;
    [SerializeField] private VoidChannelSO PlayBirdAnimation;
    [SerializeField] private VoidChannelSO EndGameCheat;
    [SerializeField] private VoidChannelSO OnPlayerDeath;
    private float songLength;
    /// <summary>
    /// Read from the LineControllerV2 in Start, before any difficulty scaling, so repeated
    /// difficulty changes scale from the same base.
    /// </summary>
    private float startCoinSpeed;
    private float startObstacleSpeed;
    /// <summary>
    /// True only while StartGame is subscribed to the intro video's end, so StartGame unsubscribes
    /// only once.
    /// </summary>
    private bool introVideoEventSubscribed;
    
    //Timer
    private float songTimer;
    private float timerSeconds;
    
    //DifficultyLevel
    private int selectedDifficulty;

    private void Awake()
    {
        OnPlayerDeath.Subscribe(GameOver);
        EndGameCheat.Subscribe(EndSongSequence);
    }

    private void OnDisable()
    {
        OnPlayerDeath.Unsubscribe(GameOver);
        EndGameCheat.Unsubscribe(EndSongSequence);
    }

    void Start()
    {
        SoundManager.Instance.Stop();

        startCoinSpeed = lineController.coinSpeed;
        startObstacleSpeed = lineController.obstacleSpeed;
        
        SetCanvasState(endMenuCanvas, false);
        SetCanvasState(pausa, false);
        SetCanvasState(confirmChangeDifficultyCanvas, false);
        SetCanvasState(gameOverCanvas, false);
        
        PlayerState.Instance.OnDifficultyChanged += OnDifficultyChanged;
        // Applies the current difficulty right away, because the event fires only on later
        // changes.
        OnDifficultyChanged(PlayerState.Instance.Difficulty);
        
        if (GameData.Instance.gameMode == GameMode.Story)
        {
            // The intro plays only on the first story level and once per session, because
            // PlayerState resets IntroPlayed to false whenever it is loaded.
            if (SceneManager.GetActiveScene().name == "Level1_Victimas" && PlayerState.Instance.IntroPlayed == false)
            {
                PlayerState.Instance.IntroPlayed = true;
                videoManager.PlayVideo("intro", true);
                introVideoEventSubscribed = true;
                videoManager.OnVideoEnded += StartGame;
                // Returns here so the level starts from the video-end event instead.
                return;
            }
        }
        fadeManager.FadeOutAnimation();
        StartGame();
    }
    
    void StartGame()
    {
        if (introVideoEventSubscribed)
        {
            videoManager.OnVideoEnded -= StartGame;
            introVideoEventSubscribed = false;
        }
        
        StartGameSequence();
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so timerSeconds advances
        // by that step on each call.
        if (isGamePlaying)
        {
            //Timers
            timerSeconds += Time.deltaTime;
            
            // Counts whole seconds; time past each second carries over, so songTimer keeps pace
            // with real time.
            if (timerSeconds >= 1f)
            {
                timerSeconds -= 1f;
                songTimer++;
                
                // With songLength 145 and a fade duration of, say, 5, the music fade starts at
                // second 140 and the level ends at second 145.
                if (songTimer >= songLength)
                {
                    EndSongSequence();
                }
                else if (songTimer >= songLength - SoundManager.Instance.GetFadeDuration())
                {
                    SoundManager.Instance.isFadingOut = true;
                }

                Debug.Log($"songTimer: {songTimer}");
            }
        }
        
    }
    
    void StartGameSequence()
    {
        player.EnterLevel();
        songLength = CalculateSongLength();
        SoundManager.Instance.PlayMusic(songClip, songLength);
        isGamePlaying = true;
    }
    
    public static void SetStoryMode(GameMode gameMode)
    {
        GameData.Instance.gameMode = gameMode;
    }
    
    public void EndSongSequence()
    {
        // The guard makes the sequence run only once, even if both the timer and the cheat fire.
        if (isGamePlaying)
        {
            isGamePlaying = false;
            SoundManager.Instance.Stop(); 
            PlayBirdAnimation.RaiseEvent();
            // NextLevel runs 0.8 s after the bird animation is raised.
            Invoke(nameof(NextLevel), 0.8f);
        }
    }

    void GameOver()
    {
        isGamePlaying = false;
        SoundManager.Instance.Stop();
        fadeManager.FadeInAnimation();
        // Shows the lose video once the fade ends; the handler removes itself there.
        fadeAnimationHandler.OnAnimationEnd += ShowLoseVideo;
    }

    void ShowLoseVideo()
    {
        fadeAnimationHandler.OnAnimationEnd -= ShowLoseVideo;
        videoManager.PlayVideo("lose", false);
        // ShowGameOver unsubscribes itself, so a later video end does not reopen the canvas.
        videoManager.OnVideoEnded += ShowGameOver;
    }

    void ShowGameOver()
    {
        videoManager.OnVideoEnded -= ShowGameOver;
        SetCanvasState(gameOverCanvas, true);
    }

    public void NextLevel()
    {
        // The fade-in starts first; in story mode on Level6_Yendo its end triggers the outro, and
        // otherwise a scene loads after 0.8 s.
        fadeManager.FadeInAnimation();
        isGamePlaying = false;
        SetCanvasState(endMenuCanvas, false);
        SetCanvasState(pausa, false);
        SetCanvasState(confirmChangeDifficultyCanvas, false);
        SetCanvasState(gameOverCanvas, false);

        switch (GameData.Instance.gameMode)
        {
            case GameMode.Story:
                if (SceneManager.GetActiveScene().name == "Level6_Yendo")
                {
                    //play outro then credits
                    Debug.Log("Fade in before outro video");
                    fadeAnimationHandler.OnAnimationEnd += ShowOutroVideo;
                }
                else
                {
                    Invoke(nameof(GoToNextLevel), 0.8f);   
                }

                break;
            
            case GameMode.Single:
                Invoke(nameof(GoToEndGameScene), 0.8f);
                break;
        }
    }

    void ShowOutroVideo()
    {
        fadeAnimationHandler.OnAnimationEnd -= ShowOutroVideo;
        Debug.Log("outro video start");
        videoManager.PlayVideo("outro", false);
        videoManager.OnVideoEnded += ShowCredits;
    }

    void ShowCredits()
    {
        fadeManager.FadeOutAnimation();
        
        videoManager.OnVideoEnded -= ShowCredits;
        Debug.Log("outro video end");
        // Invoke schedules the scene load instead of running it inside the video-end callback.
        Invoke(nameof(GoToNextLevel), 0f);   
    }

    float CalculateSongLength()
    {
        float songLength = 0;
        switch (GameData.Instance.gameMode)
        {
            case GameMode.Story:
                // Seconds per story level, indexed by build index minus one: build index 1 maps to
                // 145 and build index 7 maps to 190.
                float[] levelDuration = new float[] { 145, 150, 135, 140, 140, 152, 190 };
                
                int levelIndex = SceneManager.GetActiveScene().buildIndex - 1; 
                if (levelIndex >= 0 && levelIndex < levelDuration.Length)
                {
                    songLength = levelDuration[levelIndex];
                }
                else
                {
                    Debug.LogWarning("Duración de nivel no definida. Usando duración predeterminada.");
                    // When the index falls outside the table, the clip's own length is used.
                    songLength = songClip.length;
                }
                break;
            case GameMode.Single:
                songLength = songClip.length;
                break;
            default:
                songLength = songClip.length;
                break;
        }
        return songLength;
    }
    
    public void ResetScene()
    {
        player.TurnOnTutorial();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    
    public void GoToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void GoToNextLevel()
    {
        // The final story scene sets GoToCredits and returns to the menu instead of loading the
        // next index.
        if (SceneManager.GetActiveScene().name == "Level7_ElMejorLugar")
        {
            PlayerState.Instance.GoToCredits = true;
            SceneManager.LoadScene("MainMenu");
            return;
        }
        // Loading past the last scene in the build settings wraps around to scene 0.
        if (SceneManager.GetActiveScene().buildIndex + 1 >= SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

    private void GoToEndGameScene()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Pause(bool pause)
    {
        if (pause)
        {
            SoundManager.Instance.Pause();
        }
        else
        {
            SoundManager.Instance.Play();
        }
        // Pausing clears isGamePlaying, which stops the timer, input, item movement and spawning.
        isGamePlaying = !pause;
        SetCanvasState(pausa, pause);
    }

    private void OnDifficultyChanged(Difficulty newDifficulty)
    {
        // Facil keeps the base speed, and any other difficulty scales it by 1.25, so a base of 5
        // becomes 6.25.
        lineController.coinSpeed = newDifficulty == Difficulty.Facil ? startCoinSpeed : startCoinSpeed * 1.25f;
        lineController.obstacleSpeed = newDifficulty == Difficulty.Facil ? startObstacleSpeed : startObstacleSpeed * 1.25f;
    }

    private void SetCanvasState(GameObject ui, bool state)
    {
        ui.SetActive(state);
        // Without a CanvasGroup only the active state changes; with one, visibility, interactivity
        // and raycast blocking follow the state as well.
        if (ui.TryGetComponent(out CanvasGroup canvasGroup))
        {
            canvasGroup.interactable = state;
            canvasGroup.blocksRaycasts = state;
            canvasGroup.alpha = state ? 1 : 0;
        }
    }

    private void OnDestroy()
    {
        PlayerState.Instance.OnDifficultyChanged -= OnDifficultyChanged;
    }
}
