/*
 * Keeps one GameData alive across scene loads to carry the chosen game mode; any later copy whose
 * Awake finds another Instance destroys its own GameObject.
 */
using UnityEngine;

public class GameData : MonoBehaviour
{
    public static GameData Instance;
    public GameMode gameMode;
    
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}
