/*
 * Moves a spawned obstacle or coin leftward at its set speed while the game is playing, and raises
 * OnDeactivate once it reaches the controller's end point. LineControllerV2 handles that event by
 * dropping the item from its list and destroying it; Coin overrides the image choice.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;

public class Item : MonoBehaviour
{
    private float speed;
    public Vector3 initialPos;

    [SerializeField] protected float delayTimer;
    public bool hasCollided;

    public event Action OnDeactivate;

    protected SpriteRenderer render;
    [SerializeField] protected List<Sprite> sprites;

    public LineControllerV2 lineController;

    private void Awake()
    {
        render = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        hasCollided = false;
    }

    public void RandomizeImage()
    {
        ChangeImage();
    }

    private void Update()
    {
        if (!GameManager.isGamePlaying)
        {
            return;
        }

        // Speed is in units per second, because it is scaled by Time.deltaTime.
        transform.position -= new Vector3(speed * Time.deltaTime, 0, 0);

        // Requires lineController to be assigned, as SpawnItem does, before the first playing
        // frame.
        if (transform.position.x <= lineController.endPoint.position.x)
        {
            Deactivate();
        }
    }

    public void UpdateSpeed(float newSpeed)
    {
        speed = newSpeed;
    }

    public void Deactivate()
    {
        OnDeactivate?.Invoke();
    }

    public void Collide()
    {
        hasCollided = true;
        // Hides the sprite by clearing its material color; the object keeps moving until it is
        // deactivated.
        render.material.color = Color.clear;
    }

    protected virtual void ChangeImage()
    {
        if (sprites.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, sprites.Count);
            Sprite randomSprite = sprites[index];
            render.sprite = randomSprite;
        }
    }
}
