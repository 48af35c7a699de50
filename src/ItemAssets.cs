/*
 * Defines a project asset, created from the "Create ItemAssets" menu, that holds one song clip and
 * five background entries, two single sprites and three sprite lists, edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Create ItemAssets", fileName = "ItemAssets", order = 0)]
public class ItemAssets : ScriptableObject
{
    [Header("Song")]
    [SerializeField] private AudioClip song;

    [Header("Backgrounds")]
    [SerializeField] private Sprite background1;
    [SerializeField] private Sprite background2;
    [SerializeField] private List<Sprite> background3;
    [SerializeField] private List<Sprite> background4;
    [SerializeField] private List<Sprite> background5;
}
