using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Static, so the tutorial flag outlives a scene load; on when the program starts.
    /// </summary>
    private static bool showTutorial = true;

    [SerializeField] private LineControllerV2 lineController;
    [SerializeField] private GameObject tutorial;
    [SerializeField] private VoidChannelSO onPlayerDeath;
    [SerializeField] private VoidChannelSO playBirdAnimation;
    [SerializeField] private Animator animator;
    [SerializeField] private AudioSource audioSource;
    private int currentLine;

    private void Awake()
    {
        playBirdAnimation.Subscribe(PlayBird);
    }

    private void OnDisable()
    {
        playBirdAnimation.Unsubscribe(PlayBird);
    }

    /// <summary>
    /// Starts on the middle lane, keeping its x, with the tutorial hint while the flag is on.
    /// </summary>
    public void EnterLevel()
    {
        currentLine = lineController.lines.Length / 2;
        MoveToLine();
        tutorial.SetActive(showTutorial);
    }

    /// <summary>
    /// Moves one lane up or down, staying put at the outer lanes; the first move ends the tutorial.
    /// </summary>
    public void ChangePositionWithLine(bool up)
    {
        int nextLine = up ? currentLine + 1 : currentLine - 1;
        if (nextLine >= 0 && nextLine < lineController.lines.Length)
        {
            currentLine = nextLine;
            MoveToLine();
        }
        tutorial.SetActive(false);
        showTutorial = false;
    }

    public void TurnOnTutorial()
    {
        showTutorial = true;
    }

    private void MoveToLine()
    {
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x, lineController.lines[currentLine].position.y, position.z);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Item item = other.GetComponent<Item>();
        // A caught note stays on screen until it leaves, so it counts only once.
        if (item == null || item.hasCollided)
        {
            return;
        }

        item.Collide();
        if (item is Coin coin)
        {
            GameManager.score++;
            audioSource.PlayOneShot(coin.sound);
        }
        else
        {
            onPlayerDeath.RaiseEvent();
        }
    }

    private void PlayBird()
    {
        animator.Play("Bird");
    }
}
