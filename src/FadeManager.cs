/*
 * Starts a screen fade: each method shows the fade panel and then plays the FadeOut or FadeIn
 * animator state by hash.
 */
using UnityEngine;

public class FadeManager : MonoBehaviour
{
    [SerializeField] private GameObject fadePanel;
    [SerializeField] private Animator animator;

    /// <summary>
    /// The state hashes are computed once and shared by every instance.
    /// </summary>
    private static readonly int FadeOut = Animator.StringToHash("FadeOut");
    private static readonly int FadeIn = Animator.StringToHash("FadeIn");

    public void FadeOutAnimation()
    {
        fadePanel.SetActive(true);
        animator.Play(FadeOut);
    }

    public void FadeInAnimation()
    {
        fadePanel.SetActive(true);
        animator.Play(FadeIn);
    }
}
