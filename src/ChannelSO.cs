/*
 * Lets ScriptableObject assets act as event channels: one object subscribes a handler, any other
 * holder of the same asset raises the event, and every subscribed handler runs with the passed
 * values. Five abstract generic bases cover one to five arguments, and concrete channels derive
 * from them with fixed types. Handlers live in a multicast delegate, so subscribing the same
 * handler twice makes it run twice, and one Unsubscribe removes one copy.
 */
using System;
using UnityEngine;

public abstract class ChannelSO<T> : ScriptableObject
{
    /// <summary>
    /// Null until the first Subscribe; until then the one-argument RaiseEvent invokes nothing and
    /// logs nothing.
    /// </summary>
    private Action<T> dataEvent;

    public void Subscribe(in Action<T> handler) { dataEvent += handler; }
    void OnEnable() {
        // Keeps the asset, and the handlers stored in it, loaded when Unity unloads unused assets.
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }
    
    public void Unsubscribe (in Action<T> handler) { dataEvent -= handler; }

    public void RaiseEvent(T data) { dataEvent?.Invoke(data); }
}
public abstract class ChannelSO<T1, T2> : ScriptableObject
{
    private Action<T1, T2> dataEvent;

    public void Subscribe(in Action<T1, T2> handler) { dataEvent += handler;}
    public void Unsubscribe(in Action<T1, T2> handler) { dataEvent -= handler; }

    public void RaiseEvent(T1 data1, T2 data2)
    {
        // With no subscribers, the two- to five-argument channels log a warning naming the asset
        // and return without invoking anything.
        if (dataEvent == null)
        {
            Debug.LogWarning(this.name + ":No subscribers to this event.");
            return;
        }

        dataEvent?.Invoke(data1, data2);
    }
}

public abstract class ChannelSO<T1, T2, T3> : ScriptableObject
{
    private Action<T1, T2, T3> dataEvent;

    public void Subscribe(in Action<T1, T2, T3> handler) { dataEvent += handler; }
    public void Unsubscribe(in Action<T1, T2, T3> handler) { dataEvent -= handler; }
    
    public void RaiseEvent(T1 data1, T2 data2, T3 data3)
    {
        if (dataEvent == null)
        {
            Debug.LogWarning(this.name + ":No subscribers to this event.");
            return;
        }

        dataEvent?.Invoke(data1, data2, data3);
    }
}
    
public abstract class ChannelSO<T1,T2,T3,T4> : ScriptableObject
{
    private Action<T1,T2,T3,T4> dataEvent;

    public void Subscribe(in Action<T1,T2,T3,T4> handler) { dataEvent += handler; }
    public void Unsubscribe(in Action<T1,T2,T3,T4> handler) { dataEvent -= handler; }
    
    public void RaiseEvent(T1 data1,T2 data2,T3 data3,T4 data4)
    {
        if (dataEvent == null)
        {
            Debug.LogWarning(this.name + ":No subscribers to this event.");
            return;
        }

        dataEvent?.Invoke(data1,data2,data3,data4);
    }
}

public abstract class ChannelSO<T1,T2,T3,T4,T5> : ScriptableObject
{
    private Action<T1,T2,T3,T4,T5> dataEvent;

    public void Subscribe(in Action<T1,T2,T3,T4,T5> handler) { dataEvent += handler; }
    public void Unsubscribe(in Action<T1,T2,T3,T4,T5> handler) { dataEvent -= handler; }

    public void RaiseEvent(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5)
    {
        if (dataEvent == null)
        {
            Debug.LogWarning(this.name + ":No subscribers to this event.");
            return;
        }

        dataEvent?.Invoke(data1, data2, data3, data4, data5);
    }
}
