/*
 * Ends a fade: TriggerAnimationEnd resets the animator to its "Empty" state, hides the panel and
 * notifies OnAnimationEnd subscribers.
 */
using System;
using UnityEngine;

public class FadeEventHandler : MonoBehaviour
{
    /// <summary>
    /// The empty starting delegate keeps Invoke valid after every subscriber has removed itself.
    /// </summary>
    public event Action OnAnimationEnd = delegate { };
    
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject fadePanel;
    
    public void TriggerAnimationEnd()
    {
        animator.Play("Empty");
        fadePanel.SetActive(false);
        OnAnimationEnd.Invoke();
    }
    
    
}
