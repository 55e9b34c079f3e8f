// Stand-in for the UnityMainThreadDispatcher asset: other threads queue actions that run on the
// engine's player loop.
using System;
using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Runs queued actions in the next frame's Update, in the order they came.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher instance;

    private static readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

    /// <summary>
    /// The dispatcher; made on first use, and again if a scene change destroyed it, which must be
    /// on the player loop's thread.
    /// </summary>
    public static UnityMainThreadDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject { name = "UnityMainThreadDispatcher" }.AddComponent<UnityMainThreadDispatcher>();
            }
            return instance;
        }
    }

    public void Enqueue(Action action)
    {
        actions.Enqueue(action);
    }

    private void Update()
    {
        for (int count = actions.Count; count > 0 && actions.TryDequeue(out Action action); count--)
        {
            action();
        }
    }
}
