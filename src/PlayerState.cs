/*
 * Holds the player settings as a lazily created singleton: the first access to Instance reads
 * playerState.json from persistentDataPath if the file exists, and otherwise starts at Facil.
 * Difficulty raises OnDifficultyChanged only on a real change, which GameManager and
 * LineControllerV2 use to rescale speeds and spawn chances. SavePlayerState writes the instance
 * back with JsonUtility; of its instance fields only _difficulty is serialized, so IntroPlayed and
 * GoToCredits last only for the running session.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PlayerState
{
    private static PlayerState _instance;
    public static PlayerState Instance
    {
        get
        {
            if (_instance == null)
            {
                string path = Application.persistentDataPath + "/playerState.json";
                if (File.Exists(path))
                {
                    _instance = JsonUtility.FromJson<PlayerState>(File.ReadAllText(path));
                    // IntroPlayed is reset after every load, so the intro can play once in each
                    // session.
                    _instance.IntroPlayed = false;
                }
                else
                {
                    _instance = new PlayerState { Difficulty = Difficulty.Facil, IntroPlayed = false };
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// The constructor is private, so outside code reaches the state only through Instance.
    /// </summary>
    private PlayerState()
    {
    }

    // Difficulty
    public delegate void DifficultyChangedHandler(Difficulty newDifficulty);
    public event DifficultyChangedHandler OnDifficultyChanged;
    [SerializeField] private Difficulty _difficulty;
    public Difficulty Difficulty
    {
        get => _difficulty;
        set
        {
            if (_difficulty != value)
            {
                _difficulty = value;
                // Setting the same value again raises no event.
                OnDifficultyChanged?.Invoke(_difficulty);
            }
        }
    }
    
    // Intro Played
    private bool introPlayed;
    public bool IntroPlayed
    {
        get => introPlayed;
        set
        {
            if (introPlayed != value)
            {
                introPlayed = value;
            }
        }
    }
    
    // Go To Credit Scene
    private bool goToCredits;
    public bool GoToCredits
    {
        get => goToCredits;
        set
        {
            if (goToCredits != value)
            {
                goToCredits = value;
            }
        }
    }
    
    public void SavePlayerState()
    {
        string json = JsonUtility.ToJson(Instance);
        File.WriteAllText(Application.persistentDataPath + "/playerState.json", json);
    }
}
