/*
 * Spawns obstacles and coins onto a set of horizontal lanes while the game is playing. Update
 * waits a random 1.01 to 1.6 s between waves; each wave shuffles the lanes and rolls one value per
 * lane to pick an obstacle, a coin or nothing, subject to per-wave, per-lane and timing limits.
 * SpawnItem places each item at startPoint on its lane, tracks it in itemsOnScreen and destroys it
 * when the item reports that it has passed endPoint. Difficulty changes from PlayerState reset the
 * spawn chances and push the current speeds onto every tracked item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineControllerV2 : MonoBehaviour
{
    [Header("Player and UI")] 
    public Player player;
    public UIGameplayController UI;
        
    [Header("Lines")]
    public Transform[] lines;
    public Transform startPoint;
    public Transform endPoint;

    [Header("Item Prefabs")]
    public GameObject obstaclePrefab;
    public GameObject coinPrefab;
    public List<AudioClip> coinSoundsPerLine;

    [Header("Item Speeds")]
    public float obstacleSpeed = 5f;
    public float coinSpeed = 5f;

    public float minTimeBetweenItems = 1.01f;
    public float maxTimeBetweenItems = 1.6f;

    [Header("Time Between Item Spawns")]
    [Range(0f, 1f)] public float noItemsChance = 0f;

    private float nextItemSpawnTime;
    /// <summary>
    /// Starts at negative infinity so the first hard-mode coin passes the HardCoinDelay check.
    /// </summary>
    private float lastCoinSpawnTime = float.NegativeInfinity;

    [Header("Hard Difficulty Coin Settings")]
    public float HardCoinDelay = 0.01f;
    /// <summary>
    /// Starts at 0, so in hard mode the first wave can force an extra coin at once.
    /// </summary>
    private float nextHardCoinGenerationTime;
    public int MaxRepeatedObstaclesCount = 2;

    /// <summary>
    /// Caps obstacles per wave, and coins per wave in Facil, at one.
    /// </summary>
    private int maxConsecutiveItems = 1;
    
    private List<Item> itemsOnScreen = new List<Item>();
    private float obstacleSpawnChance = 0.43f;
    private float noteSpawnChance      = 0.31f;
    /// <summary>
    /// Records 'O' and 'C' for the items spawned in the current wave, and is cleared when the wave
    /// ends.
    /// </summary>
    private List<char> ItemsGeneratedNow = new List<char>();
    /// <summary>
    /// Counts the obstacles spawned in a row on repeatedObstaclesLine across waves.
    /// </summary>
    private int repeatedObstaclesInLine = 0;
    private Transform repeatedObstaclesLine = null;
    private Transform lastNoteLine = null;
    
    void Start()
    {
        nextItemSpawnTime = Time.time + Random.Range(minTimeBetweenItems, maxTimeBetweenItems);
        PlayerState.Instance.OnDifficultyChanged += OnDifficultyChanged;
        OnDifficultyChanged(PlayerState.Instance.Difficulty);
    }
    
    private void OnDestroy()
    {
        PlayerState.Instance.OnDifficultyChanged -= OnDifficultyChanged;
    }

    private void OnDifficultyChanged(Difficulty newDifficulty)
    {
        var newObtacleSpeed = (newDifficulty == Difficulty.Facil) ? obstacleSpeed : obstacleSpeed ;
        var newCoinSpeed = (newDifficulty == Difficulty.Facil) ?  coinSpeed : coinSpeed ;
        
        foreach (var item in itemsOnScreen)
        {
            if (item is Coin)
            {
                item.UpdateSpeed(newCoinSpeed);
            }
            else
            {
                item.UpdateSpeed(newObtacleSpeed);
            }
        }
        
        // In Facil an obstacle rolls below 0.43 and a coin up to 0.70; in hard mode an obstacle
        // rolls below 0.7 and a coin up to 1.05, so every roll lands on an obstacle or a coin.
        obstacleSpawnChance = (newDifficulty == Difficulty.Facil) ?  0.43f: 0.7f;
        noteSpawnChance      = (newDifficulty == Difficulty.Facil) ?  0.27f : 0.35f;
        if (newDifficulty == Difficulty.Dificil)
        {
            // Hard mode never skips a wave, and a later switch to Facil leaves this value at 0.
            noItemsChance = 0f;
        }
    }

    void Update()
    {
        if (!GameManager.isGamePlaying)
        {
            return;
        }
        
        if (Time.time >= nextItemSpawnTime)
        {
            nextItemSpawnTime = Time.time + Random.Range(minTimeBetweenItems, maxTimeBetweenItems);
            GenerateItems();
        }
    }

    void GenerateItems()
    {
        float randomValue = Random.Range(0f, 1f);

        if (randomValue <= noItemsChance)
        {
            return;
        }

        // Random sort keys give the lanes a new order in each wave.
        Transform[] shuffledLines = lines.OrderBy(x => Random.value).ToArray();

        int i = 0;
        Transform itemLine;
        foreach (Transform line in shuffledLines)
        {
            i++;
            // On the last lane of a wave that has produced nothing yet, the roll is narrowed to
            // below the obstacle plus coin chance and the lane is picked at random, so the wave
            // usually yields an item; if that lane fails the limits below, the wave can still end
            // empty.
            var conditionToForceItem = ((ItemsGeneratedNow.Count() == 0 && lines.Count() == i));
            randomValue = conditionToForceItem ? Random.Range(0f, obstacleSpawnChance + noteSpawnChance) : Random.Range(0f, 1f);

            if (conditionToForceItem)
            {
                itemLine = lines[Random.Range(0, lines.Count())];
            }
            else
            {
                itemLine = line;
            }
            
            if (randomValue < obstacleSpawnChance)
            {
                // Si el ItemGeneratedNow no tiene una obstáculo hasta el indice de consecutivo
                if (ItemsGeneratedNow.Count(c => c == 'O') < maxConsecutiveItems) {

                    // With MaxRepeatedObstaclesCount 2, two obstacles on lane A set the count to
                    // 2, so a third one on A is refused; an obstacle on another lane resets the
                    // count to 1 for that lane.
                    if ((repeatedObstaclesLine == itemLine && repeatedObstaclesInLine < MaxRepeatedObstaclesCount) || 
                        (itemLine != repeatedObstaclesLine))
                    {
                        if (repeatedObstaclesLine != itemLine)
                        {
                            repeatedObstaclesLine = itemLine;
                            repeatedObstaclesInLine = 0;
                        }
                        repeatedObstaclesInLine++;
                        
                        SpawnItem(obstaclePrefab, obstacleSpeed, false, itemLine);
                        ItemsGeneratedNow.Add('O');
                        continue;
                    }
                }
            }

            if (randomValue >= obstacleSpawnChance && randomValue <= (obstacleSpawnChance + noteSpawnChance))
            {
                // A coin never spawns on the same lane as the previous coin.
                if (lastNoteLine == null || lastNoteLine != itemLine)
                {
                    float timeSinceLastCoin = Time.time - lastCoinSpawnTime;
                    // && binds tighter than ||, so Facil needs no earlier coin in this wave, while
                    // Dificil needs only HardCoinDelay seconds to have passed since the last coin.
                    if (PlayerState.Instance.Difficulty == Difficulty.Facil && ItemsGeneratedNow.Count(c => c == 'C') < maxConsecutiveItems
                        //Modo difícil - ninguna limitación de monedas
                        || PlayerState.Instance.Difficulty == Difficulty.Dificil && timeSinceLastCoin >= HardCoinDelay)
                    {
                        lastCoinSpawnTime = Time.time;
                        SpawnItem(coinPrefab, coinSpeed, true, itemLine);
                        lastNoteLine = itemLine;
                        ItemsGeneratedNow.Add('C');
                        continue;
                    }
                }
            }
            
            // Hard mode also forces an extra coin at most every 1.75 s, on a lane the roll left empty.
            if (PlayerState.Instance.Difficulty == Difficulty.Dificil && Time.time >= nextHardCoinGenerationTime)
            {
                nextHardCoinGenerationTime = Time.time + 1.75f;
                SpawnItem(coinPrefab, coinSpeed, true, itemLine);
                lastNoteLine = itemLine;
                ItemsGeneratedNow.Add('C');
            }
        }

        ItemsGeneratedNow = new List<char>();
    }

    private Item SpawnItem(GameObject itemPrefab, float itemSpeed, bool isCoin, Transform line)
    {
        // The prefab must carry an Item component, and a coin prefab must carry Coin because of
        // the cast below.
        Item item = Instantiate(itemPrefab).GetComponent<Item>();

        item.UpdateSpeed(itemSpeed);
        itemsOnScreen.Add(item);

        item.lineController = this;
        // The x position comes from startPoint, and y and z come from the lane.
        Vector3 itemPosition = new Vector3(startPoint.position.x, line.position.y, line.position.z);
        item.transform.position = itemPosition;
            
        if (isCoin)
        {
            item.RandomizeImage();
            // The per-lane sound is chosen by the lane's index in lines, so coinSoundsPerLine
            // needs an entry for each lane.
            int lineIndex = System.Array.IndexOf(lines, line);
            ((Coin)item).sound = coinSoundsPerLine[lineIndex];
        }
        
        // The particles sort at 110, so they draw above the item's sprite at 100.
        item.GetComponent<SpriteRenderer>().sortingOrder = 100;
        var particlesRenderer = item.GetComponentInChildren<ParticleSystemRenderer>();
        if (particlesRenderer != null)
        {
            particlesRenderer.sortingOrder = 110;
        }

        // The handler removes the item from tracking before destroying it, so later difficulty
        // changes skip it.
        item.OnDeactivate += () =>
        {
            itemsOnScreen.Remove(item);
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        };
        
        return item;
    }
}
