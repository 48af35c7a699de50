/*
 * Loads the MainMenu scene four seconds after this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToMenu : MonoBehaviour
{
    private void Start()
    {
        Invoke(nameof(LoadMenu), 4f);
    }

    void LoadMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
