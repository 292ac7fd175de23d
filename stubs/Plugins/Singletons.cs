// Stand-in for the mobile plug-ins' singletons and event dispatcher: each singleton is a
// component on an object of its own, made when first asked for, as the plug-ins do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    public class CEvent
    {
        public object data;
    }

    public class EventDispatcher : MonoBehaviour
    {
        private readonly Dictionary<string, Action<CEvent>> listeners = new Dictionary<string, Action<CEvent>>();

        public void addEventListener(string eventName, Action<CEvent> listener)
        {
            listeners.TryGetValue(eventName, out Action<CEvent> existing);
            listeners[eventName] = existing + listener;
        }

        public void addEventListener(string eventName, Action listener)
        {
            addEventListener(eventName, e => listener());
        }

        public void dispatch(string eventName, object data)
        {
            if (listeners.TryGetValue(eventName, out Action<CEvent> listener)) listener(new CEvent { data = data });
        }
    }
}

public class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : Component
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }
}

public class ISN_Singleton<T> : SA_Singleton<T> where T : Component { }
