// Stands in for the Messenger event-broadcast helper script; a plain stand-in: listeners by event name, one argument type each.
using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg);

public static class Messenger
{
    static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        listeners.TryGetValue(eventType, out Delegate d);
        if (d != null && !(d is Callback<T>))
            throw new InvalidOperationException("Messenger: event " + eventType + " has listeners of type " + d.GetType().Name);
        listeners[eventType] = Delegate.Combine(d, handler);
    }

    // Removing a listener that is not there does nothing.
    public static void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        if (!listeners.TryGetValue(eventType, out Delegate d)) return;
        Delegate rest = Delegate.Remove(d, handler);
        if (rest == null) listeners.Remove(eventType);
        else listeners[eventType] = rest;
    }

    public static void Broadcast<T>(string eventType, T arg)
    {
        if (!listeners.TryGetValue(eventType, out Delegate d)) return;
        if (!(d is Callback<T> callback))
            throw new InvalidOperationException("Messenger: event " + eventType + " broadcast with " + typeof(T).Name + " but its listeners take another type");
        callback(arg);
    }

    // Forgets every listener (called after each scene load).
    public static void Cleanup()
    {
        listeners.Clear();
    }
}
