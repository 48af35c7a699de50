/*
 * Declares an empty component; attaching it to a GameObject adds no behavior of its own.
 */
using UnityEngine;

public class DestroyOnWeb : MonoBehaviour
{
}
