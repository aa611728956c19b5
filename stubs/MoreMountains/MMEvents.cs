// Stand-in for MoreMountains.Tools' event system (MMEventManager, MMGameEvent, MMEventListener, EventRegister).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public struct MMGameEvent
    {
        public string EventName;

        public MMGameEvent(string newName)
        {
            EventName = newName;
        }
    }

    public interface MMEventListener<T>
    {
        void OnMMEvent(T eventType);
    }

    /// <summary>Synchronous dispatch by event type to the listeners registered when the event is triggered.</summary>
    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<object>> listeners = new Dictionary<Type, List<object>>();

        static MMEventManager()
        {
            Player.Resetting += () => listeners.Clear();
        }

        public static void AddListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (!listeners.TryGetValue(typeof(T), out var list))
                listeners[typeof(T)] = list = new List<object>();
            if (!list.Contains(listener)) list.Add(listener);
        }

        public static void RemoveListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (listeners.TryGetValue(typeof(T), out var list)) list.Remove(listener);
        }

        public static void TriggerEvent<T>(T newEvent) where T : struct
        {
            if (!listeners.TryGetValue(typeof(T), out var list)) return;
            foreach (MMEventListener<T> listener in list.ToArray())
                listener.OnMMEvent(newEvent);
        }
    }

    public static class EventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct
        {
            MMEventManager.AddListener(caller);
        }

        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct
        {
            MMEventManager.RemoveListener(caller);
        }
    }
}
