/*
 * Turns mouse swipes and arrow keys into lane changes on the player while the game is playing, and
 * raises the end-game channel when E is pressed.
 */
using UnityEngine;


public class InputSystem : MonoBehaviour
{
    [SerializeField] private VoidChannelSO endGameCheat;
    
    private Vector2 startPosition;
    private Vector2 endPosition;
    
    [SerializeField] private Player player;

    void Update()
    {
        // While the game is not playing, no clicks or keys are read at all.
        if (!GameManager.isGamePlaying)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            startPosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            endPosition = Input.mousePosition;
            // Only vertical movement between press and release counts; if both heights are equal,
            // nothing changes.
            if (endPosition.y > startPosition.y)
            {
                //Swipe Up
                player.ChangePositionWithLine(true);
            }
            else if (endPosition.y < startPosition.y)
            {
                //Swipe Down
                player.ChangePositionWithLine(false);
            }

            // Reset touch positions
            startPosition = Vector2.zero;
            endPosition = Vector2.zero;
        }
        
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            //Swipe Up
            player.ChangePositionWithLine(true);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            //Swipe Down
            player.ChangePositionWithLine(false);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            //End game cheat
            endGameCheat.RaiseEvent();
        }
    }
}
