using System.Collections.Generic;

/// <summary>
/// Named events between the game's parts (C# and Lua): Fire calls every handler subscribed to
/// the name, in the order they subscribed.
/// </summary>
public static class EventManager
{
    public delegate void EventCallback(string eventName, object[] args);

    private static readonly Dictionary<string, List<EventCallback>> sHandlers = new Dictionary<string, List<EventCallback>>();

    /// <summary>With unique, a handler already subscribed to the name is not added again.</summary>
    public static void Subscribe(string eventName, EventCallback handler, bool unique)
    {
        List<EventCallback> handlers;
        if (!sHandlers.TryGetValue(eventName, out handlers))
        {
            handlers = new List<EventCallback>();
            sHandlers[eventName] = handlers;
        }
        if (unique && handlers.Contains(handler))
        {
            return;
        }
        handlers.Add(handler);
    }

    public static void Fire(string eventName, params object[] args)
    {
        List<EventCallback> handlers;
        if (!sHandlers.TryGetValue(eventName, out handlers))
        {
            return;
        }
        foreach (EventCallback handler in handlers.ToArray())
        {
            handler(eventName, args);
        }
    }
}
