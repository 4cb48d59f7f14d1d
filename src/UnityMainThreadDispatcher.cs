using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work queued from other threads on the main thread, in Update. Instance() makes the
/// object on first use when the scene has none.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly Queue<Action> queue = new Queue<Action>();
    private static UnityMainThreadDispatcher instance;
    private static readonly object instanceLock = new object();

    public static UnityMainThreadDispatcher Instance()
    {
        lock (instanceLock)
        {
            if (!instance)
            {
                instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (!instance) instance = this;
    }

    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    private void Update()
    {
        while (true)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0) return;
                action = queue.Dequeue();
            }
            action();
        }
    }
}
