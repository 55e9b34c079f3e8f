// Stand-in for the Run coroutine helper asset: runs an action after a delay, or again and again,
// on the engine's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A delayed or repeated action, running until it is done or aborted.
/// </summary>
public class Run
{
    private static RunHost host;

    private static readonly List<Run> waiting = new List<Run>();

    private bool aborted;

    private RunHost by;

    /// <summary>
    /// Runs the action once, the given seconds from now.
    /// </summary>
    public static Run After(float delay, Action action)
    {
        Run run = new Run { by = Host };
        waiting.Add(run);
        Host.StartCoroutine(run.Repeat(delay, -1f, action));
        return run;
    }

    /// <summary>
    /// True while an action that After set has yet to run (and is neither aborted nor gone with
    /// the scene): a host lets the frames run on until it has.
    /// </summary>
    public static bool Waiting
    {
        get
        {
            waiting.RemoveAll(run => run.aborted || run.by == null);
            return waiting.Count > 0;
        }
    }

    /// <summary>
    /// Runs the action the initial delay from now, then every delay seconds.
    /// </summary>
    public static Run Every(float initialDelay, float delay, Action action)
    {
        Run run = new Run();
        Host.StartCoroutine(run.Repeat(initialDelay, delay, action));
        return run;
    }

    /// <summary>
    /// Stops the action from running again.
    /// </summary>
    public void Abort()
    {
        aborted = true;
    }

    private static RunHost Host
    {
        get
        {
            if (host == null)
            {
                host = new GameObject { name = "Run" }.AddComponent<RunHost>();
            }
            return host;
        }
    }

    private IEnumerator Repeat(float delay, float interval, Action action)
    {
        yield return new WaitForSeconds(delay);
        waiting.Remove(this);
        while (!aborted)
        {
            action();
            if (interval < 0f)
            {
                yield break;
            }
            yield return new WaitForSeconds(interval);
        }
    }
}

/// <summary>
/// The object whose coroutines carry the runs.
/// </summary>
internal class RunHost : MonoBehaviour
{
}
