/*
 * Hands work from background threads to Unity's main thread. Enqueue drops null actions and adds
 * the rest to a static queue under a lock. Each Update drains it and runs every action, logging
 * failures so later actions still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly Queue<Action> _queue = new Queue<Action>();

    public static void Enqueue(Action action)
    {
        if (action == null)
        {
            return;
        }

        lock (_queue)
        {
            _queue.Enqueue(action);
        }
    }

    private void Update()
    {
        lock (_queue)
        {
            while (_queue.Count > 0)
            {
                try
                {
                    _queue.Dequeue()?.Invoke();
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error: " + ex.ToString());
                }
            }
        }
    }
}
