/*
 * Scales a UI element up while the pointer is over it and back down when the pointer leaves. Each
 * pointer event stops the opposite coroutine and starts OnHover with its own curve and duration,
 * so only the latest transition drives the scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float enterTime = .5f;
    [SerializeField] private AnimationCurve enterCurve;
    
    [SerializeField] private float exitTime = .1f;
    [SerializeField] private AnimationCurve exitCurve;

    [SerializeField] private float minScale = 1f;
    [SerializeField] private float maxScale = 1.2f;

    IEnumerator onHoverEnter;
    IEnumerator onHoverExit;
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onHoverExit != null)
        {
            StopCoroutine(onHoverExit);
        }
        
        onHoverEnter = OnHover(enterCurve, enterTime);
        StartCoroutine(onHoverEnter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onHoverEnter != null)
        {
            StopCoroutine(onHoverEnter);
        }

        onHoverExit = OnHover(exitCurve, exitTime);
        StartCoroutine(onHoverExit);
    }

    IEnumerator OnHover(AnimationCurve animationCurve, float maxTimer)
    {
        float timer = 0;
        // The scale is minScale plus (maxScale - 1) times the curve value: with 1 and 1.2, a curve
        // value of 1 gives 1.2 and a value of 0 gives 1.
        Vector3 targetScale = Vector3.one * maxScale - Vector3.one;
        while (timer < maxTimer)
        {
            timer += Time.deltaTime;
            // On the last frame the timer can pass maxTimer, so the ratio can exceed 1.
            float percentajeTimer = timer / maxTimer;
                
            transform.localScale = targetScale * animationCurve.Evaluate(percentajeTimer) + new Vector3(minScale, minScale, minScale);
            yield return null;
        }
    }
}
