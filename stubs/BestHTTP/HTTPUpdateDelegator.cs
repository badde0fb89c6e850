// Stands in for BestHTTP's updater: a hidden object whose Update runs finished requests' callbacks on the frame loop.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    internal class HTTPUpdateDelegator : MonoBehaviour
    {
        static HTTPUpdateDelegator instance;

        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

        // A destroyed updater compares equal to null, so a reset world gets a new one; the old one's queue is dropped with it.
        internal static HTTPUpdateDelegator Get()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HTTPUpdateDelegator>();
            }
            return instance;
        }

        internal void Post(Action action)
        {
            actions.Enqueue(action);
        }

        void Update()
        {
            while (actions.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}
