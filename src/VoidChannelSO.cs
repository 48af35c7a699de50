using System;
using UnityEngine;

/// <summary>
/// Event channel without data, for signals such as a death or a song end; handlers run in
/// subscription order.
/// </summary>
[CreateAssetMenu(menuName = "Create VoidChannelSO", fileName = "VoidChannelSO", order = 0)]
public class VoidChannelSO : ScriptableObject
{
    private Action dataEvent;

    public void Subscribe(in Action handler) { dataEvent += handler; }
    public void Unsubscribe(in Action handler) { dataEvent -= handler; }

    /// <summary>
    /// With no subscribers this logs a warning and returns without invoking.
    /// </summary>
    public void RaiseEvent()
    {
        if (dataEvent == null)
        {
            Debug.LogWarning(this.name + ":No subscribers to this event.");
            return;
        }

        dataEvent?.Invoke();
    }
}
