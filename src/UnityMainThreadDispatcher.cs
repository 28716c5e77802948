/*
 * Runs actions queued from any thread on Unity's main thread: Enqueue adds under a lock, and
 * Update drains the whole queue each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly Queue<Action> executionQueue = new Queue<Action>();

    private static UnityMainThreadDispatcher _instance;

    public void Update()
    {
        lock (executionQueue)
        {
            while (executionQueue.Count > 0)
            {
                Debug.Log("Executing enqueued action");
                // The lock is held while actions run, so an action enqueued by another action runs
                // in the same drain.
                executionQueue.Dequeue().Invoke();
            }
        }
    }

    public static UnityMainThreadDispatcher Instance()
    {
        // Uses Unity's overloaded bool check, so a destroyed dispatcher is recreated.
        if (!_instance)
        {
            var dispatcherObj = new GameObject("UnityMainThreadDispatcher");
            _instance = dispatcherObj.AddComponent<UnityMainThreadDispatcher>();
            DontDestroyOnLoad(dispatcherObj);
        }

        return _instance;
    }

    public void Enqueue(Action action)
    {
        lock (executionQueue)
        {
            executionQueue.Enqueue(action);
        }
    }
}
