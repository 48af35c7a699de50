using UnityEngine;

/// <summary>
/// The gameplay interface of a level; the lane controller keeps a reference to it.
/// </summary>
public class UIGameplayController : MonoBehaviour
{
}
