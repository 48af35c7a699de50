using UnityEngine;

public class Coin : Item
{
    [SerializeField]
    public AudioClip sound;

    /// <summary>
    /// Same random pick as the base class; an empty sprite list leaves the current sprite.
    /// </summary>
    protected override void ChangeImage()
    {
        if (sprites.Count > 0)
        {
            int index = Random.Range(0, sprites.Count);
            Sprite randomSprite = sprites[index];

            render.sprite = randomSprite;
        }
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        // Of two overlapping coins only the one with the higher id is destroyed, so stacked coins
        // thin out to one.
        if(other.CompareTag("Coin") && other.gameObject.GetInstanceID() < gameObject.GetInstanceID())
            Destroy(gameObject);
    }
}
