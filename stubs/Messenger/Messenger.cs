// Stand-in for the Unity wiki's Messenger script: named events with listeners, broadcast by name.
using System;
using System.Collections.Generic;

public delegate void Callback();

public static class Messenger
{
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        Delegate current;
        eventTable.TryGetValue(eventType, out current);
        eventTable[eventType] = (Callback)current + handler;
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        Delegate current;
        if (!eventTable.TryGetValue(eventType, out current))
            return;
        Delegate rest = (Callback)current - handler;
        if (rest == null)
            eventTable.Remove(eventType);
        else
            eventTable[eventType] = rest;
    }

    public static void Broadcast(string eventType)
    {
        Delegate current;
        if (eventTable.TryGetValue(eventType, out current))
            ((Callback)current)();
    }
}
