// Stand-in for the GoKit tween library: tweens move their target's properties over the frames of
// the engine's player loop, then call onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts, finds and stops tweens, and moves every running tween once a frame.
/// </summary>
public class Go : MonoBehaviour
{
    private static Go instance;
    private static readonly List<GoTween> tweens = new List<GoTween>();

    /// <summary>
    /// Starts a tween of the target's properties that the config names.
    /// </summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        if (instance == null)
        {
            instance = new GameObject { name = "GoKit" }.AddComponent<Go>();
        }
        tween.state = GoTweenState.Running;
        tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// The running tweens of the target (there are no tween chains here to look into).
    /// </summary>
    public static List<GoTween> tweensWithTarget(object target, bool traverseCollections = false)
    {
        return tweens.FindAll(tween => ReferenceEquals(tween.target, target));
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (GoTween tween in tweensWithTarget(target))
        {
            tween.destroy();
        }
    }

    internal static void remove(GoTween tween)
    {
        tweens.Remove(tween);
    }

    private void Update()
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            if (tween.state != GoTweenState.Running)
            {
                continue;
            }
            // A tween whose target was destroyed ends without completing.
            if (tween.target is UnityEngine.Object o && !o)
            {
                tween.destroy();
                continue;
            }
            try
            {
                tween.update(Time.deltaTime);
            }
            catch (Exception e)
            {
                tween.destroy();
                Debug.LogError(e);
            }
        }
    }
}

public enum GoTweenState
{
    Paused,
    Running,
    Complete,
    Destroyed
}

public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}

/// <summary>
/// What the callbacks are handed.
/// </summary>
public abstract class AbstractGoTween
{
}

/// <summary>
/// A tween of one target: after the delay it moves each property from its value then to its end
/// value, once or over several iterations.
/// </summary>
public class GoTween : AbstractGoTween
{
    private readonly GoTweenConfig config;
    private float elapsed;
    private bool prepared;

    /// <summary>
    /// Makes a tween that does not run until it is handed to Go.
    /// </summary>
    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        foreach (AbstractTweenProperty property in config.properties)
        {
            property.init(this);
        }
    }

    public object target { get; private set; }

    /// <summary>
    /// Seconds of one iteration.
    /// </summary>
    public float duration { get; private set; }

    public bool isFrom
    {
        get { return false; }
    }

    public GoTweenState state { get; internal set; }

    internal GoEaseType easeType
    {
        get { return config.easeType; }
    }

    /// <summary>
    /// Seconds of all iterations, without the delay; endless for endless iterations.
    /// </summary>
    public float totalDuration
    {
        get { return config.iterations < 0 ? float.PositiveInfinity : duration * config.iterations; }
    }

    /// <summary>
    /// Seconds run since the delay ended.
    /// </summary>
    public float totalElapsedTime { get; private set; }

    /// <summary>
    /// Moves the tween on by a frame's time; past its end it completes.
    /// </summary>
    internal void update(float deltaTime)
    {
        elapsed += deltaTime;
        if (elapsed < config.delay)
        {
            return;
        }
        totalElapsedTime = Math.Min(elapsed - config.delay, totalDuration);
        if (totalElapsedTime >= totalDuration)
        {
            complete();
            return;
        }
        int iteration = duration > 0f ? (int)(totalElapsedTime / duration) : 0;
        float time = totalElapsedTime - iteration * duration;
        tick(config.loopType == GoLoopType.PingPong && iteration % 2 == 1 ? duration - time : time);
        config.onUpdateHandler?.Invoke(this);
    }

    /// <summary>
    /// Jumps to the end (a ping-pong of an even or endless count ends where it began) and calls
    /// onComplete.
    /// </summary>
    public void complete()
    {
        if (state != GoTweenState.Running)
        {
            return;
        }
        bool backAtStart = config.loopType == GoLoopType.PingPong && config.iterations % 2 != 1;
        tick(backAtStart ? 0f : duration);
        state = GoTweenState.Complete;
        Go.remove(this);
        config.onUpdateHandler?.Invoke(this);
        config.onCompleteHandler?.Invoke(this);
    }

    /// <summary>
    /// Stops the tween where it is, without onComplete.
    /// </summary>
    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.remove(this);
    }

    private void tick(float time)
    {
        if (!prepared)
        {
            prepared = true;
            foreach (AbstractTweenProperty property in config.properties)
            {
                property.prepareForUse();
            }
        }
        foreach (AbstractTweenProperty property in config.properties)
        {
            property.tick(time);
        }
    }
}
