// Stand-in for the GoKit tween library: what a tween changes, its easing, delay, iterations and
// callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Built by chained calls; each property call adds a property to tween.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal Action<AbstractGoTween> onCompleteHandler;
    internal Action<AbstractGoTween> onUpdateHandler;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool useLocalSpace = false)
    {
        return addTweenProperty(new PositionTweenProperty(endValue, useLocalSpace, true));
    }

    /// <summary>
    /// Moves the target's position along the spline.
    /// </summary>
    public GoTweenConfig positionPath(GoSpline path)
    {
        return addTweenProperty(new PathTweenProperty(path));
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new MemberTweenProperty("localScale", endValue, isRelative));
    }

    public GoTweenConfig rotation(Quaternion endValue)
    {
        return addTweenProperty(new MemberTweenProperty("rotation", endValue, false));
    }

    public GoTweenConfig rotation(Vector3 endEulerAngles)
    {
        return rotation(Quaternion.Euler(endEulerAngles));
    }

    public GoTweenConfig localRotation(Quaternion endValue)
    {
        return addTweenProperty(new MemberTweenProperty("localRotation", endValue, false));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return addTweenProperty(new MemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
    {
        return addTweenProperty(new MemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new MemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return addTweenProperty(new MemberTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig addTweenProperty(AbstractTweenProperty property)
    {
        properties.Add(property);
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    /// <summary>
    /// Runs the tween the given number of times, -1 for endlessly.
    /// </summary>
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
    {
        onUpdateHandler = onUpdate;
        return this;
    }
}

/// <summary>
/// A smooth curve that starts at the first node and ends at the last, drawn toward the others.
/// </summary>
public class GoSpline
{
    private readonly Vector3[] nodes;

    public GoSpline(Vector3[] nodes)
    {
        this.nodes = nodes;
    }

    /// <summary>
    /// The point at t, 0 being the start and 1 the end (a Bezier curve of the nodes).
    /// </summary>
    internal Vector3 getPointOnPath(float t)
    {
        Vector3[] points = (Vector3[])nodes.Clone();
        for (int count = points.Length - 1; count > 0; count--)
        {
            for (int i = 0; i < count; i++)
            {
                points[i] = points[i] + (points[i + 1] - points[i]) * t;
            }
        }
        return points[0];
    }
}
