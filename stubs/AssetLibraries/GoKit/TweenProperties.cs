// Stand-in for the GoKit tween library: the properties a tween moves, and the easing curves.
using System;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear,
    SineOut,
    SineInOut,
    QuadInOut,
    ExpoIn,
    ExpoOut,
    ExpoInOut,
    BackIn,
    BackOut,
    BounceOut,
    ElasticOut,
    Punch
}

/// <summary>
/// One value of the tween's target that moves from a start to an end value.
/// </summary>
public abstract class AbstractTweenProperty
{
    protected GoTween _ownerTween;
    protected bool _isRelative;

    /// <summary>
    /// (time, start, change, duration) to the eased value.
    /// </summary>
    protected Func<float, float, float, float, float> _easeFunction;

    protected AbstractTweenProperty(bool isRelative)
    {
        _isRelative = isRelative;
    }

    /// <summary>
    /// Gives this property its own easing instead of the tween's.
    /// </summary>
    public void setEaseType(GoEaseType easeType)
    {
        _easeFunction = GoTweenUtils.easeFunctionForType(easeType);
    }

    public virtual void init(GoTween owner)
    {
        _ownerTween = owner;
        if (_easeFunction == null)
        {
            _easeFunction = GoTweenUtils.easeFunctionForType(owner.easeType);
        }
    }

    /// <summary>
    /// Reads the start value when the tween begins to move.
    /// </summary>
    public abstract void prepareForUse();

    /// <summary>
    /// Sets the value for the time into the current iteration.
    /// </summary>
    public abstract void tick(float totalElapsedTime);

    protected float easedTime(float time)
    {
        return _easeFunction(time, 0f, 1f, _ownerTween.duration);
    }
}

/// <summary>
/// A Vector3 of a Transform target.
/// </summary>
public abstract class AbstractVector3TweenProperty : AbstractTweenProperty
{
    protected Transform _target;
    protected Vector3 _originalEndValue;
    protected Vector3 _startValue;
    protected Vector3 _endValue;
    protected Vector3 _diffValue;

    protected AbstractVector3TweenProperty(Vector3 endValue, bool isRelative = false)
        : base(isRelative)
    {
        _originalEndValue = endValue;
    }

    public override void init(GoTween owner)
    {
        base.init(owner);
        _target = owner.target as Transform;
    }

    /// <summary>
    /// Sets the change from start to end: the end value itself when relative.
    /// </summary>
    public override void prepareForUse()
    {
        _diffValue = _isRelative && !_ownerTween.isFrom ? _endValue : _endValue - _startValue;
    }
}

/// <summary>
/// The position, or local position, of a Transform.
/// </summary>
public class PositionTweenProperty : AbstractVector3TweenProperty
{
    /// <summary>
    /// The end value.
    /// </summary>
    protected Vector3 ang;

    private readonly bool useLocalPosition;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false)
        : base(endValue, isRelative)
    {
        ang = endValue;
        this.useLocalPosition = useLocalPosition;
    }

    public override void prepareForUse()
    {
        _startValue = useLocalPosition ? _target.localPosition : _target.position;
        _endValue = ang;
        base.prepareForUse();
    }

    public override void tick(float totalElapsedTime)
    {
        Vector3 value = GoTweenUtils.unclampedVector3Lerp(_startValue, _diffValue, easedTime(totalElapsedTime));
        if (useLocalPosition)
        {
            _target.localPosition = value;
        }
        else
        {
            _target.position = value;
        }
    }

    /// <summary>
    /// Heads for a new end value from where the target is now.
    /// </summary>
    public void resetWithNewEndValue(Vector3 endValue)
    {
        ang = endValue;
        prepareForUse();
    }
}

/// <summary>
/// A Transform's position along a spline.
/// </summary>
internal class PathTweenProperty : AbstractTweenProperty
{
    private readonly GoSpline path;

    internal PathTweenProperty(GoSpline path)
        : base(false)
    {
        this.path = path;
    }

    public override void prepareForUse()
    {
    }

    public override void tick(float totalElapsedTime)
    {
        ((Transform)_ownerTween.target).position = path.getPointOnPath(easedTime(totalElapsedTime));
    }
}

/// <summary>
/// A field or property of the target, found by name: a float, int, Vector2, Vector3, Color or
/// Quaternion.
/// </summary>
internal class MemberTweenProperty : AbstractTweenProperty
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private readonly string name;
    private readonly object endValue;
    private PropertyInfo property;
    private FieldInfo field;
    private object start;
    private object end;

    internal MemberTweenProperty(string name, object endValue, bool isRelative)
        : base(isRelative)
    {
        this.name = name;
        this.endValue = endValue;
    }

    public override void init(GoTween owner)
    {
        base.init(owner);
        Type type = owner.target.GetType();
        property = type.GetProperty(name, Members);
        field = property == null ? type.GetField(name, Members) : null;
        if (property == null && field == null)
        {
            throw new MissingMemberException(type.Name, name);
        }
    }

    public override void prepareForUse()
    {
        start = property != null ? property.GetValue(_ownerTween.target) : field.GetValue(_ownerTween.target);
        end = _isRelative ? Add(start, endValue) : endValue;
    }

    public override void tick(float totalElapsedTime)
    {
        object value = Lerp(start, end, easedTime(totalElapsedTime));
        if (property != null)
        {
            property.SetValue(_ownerTween.target, value);
        }
        else
        {
            field.SetValue(_ownerTween.target, value);
        }
    }

    private static object Add(object a, object b)
    {
        switch (a)
        {
            case float f: return f + (float)b;
            case int i: return i + (int)b;
            case Vector2 v: return v + (Vector2)b;
            case Vector3 v: return v + (Vector3)b;
            case Color c: Color d = (Color)b; return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
            default: return (Quaternion)a * (Quaternion)b;
        }
    }

    /// <summary>
    /// From a toward b by t, which may pass 0 or 1; rotations take the shorter way.
    /// </summary>
    private static object Lerp(object a, object b, float t)
    {
        switch (a)
        {
            case float f: return f + ((float)b - f) * t;
            case int i: return (int)Math.Round(i + ((int)b - i) * t);
            case Vector2 v: return v + ((Vector2)b - v) * t;
            case Vector3 v: return v + ((Vector3)b - v) * t;
            case Color c: Color d = (Color)b; return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
        }
        Quaternion p = (Quaternion)a, q = (Quaternion)b;
        float s = p.x * q.x + p.y * q.y + p.z * q.z + p.w * q.w < 0f ? -1f : 1f;
        float x = p.x + (s * q.x - p.x) * t, y = p.y + (s * q.y - p.y) * t, z = p.z + (s * q.z - p.z) * t, w = p.w + (s * q.w - p.w) * t;
        float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
        return new Quaternion(x / n, y / n, z / n, w / n);
    }
}

public static class GoTweenUtils
{
    public static Vector3 unclampedVector3Lerp(Vector3 start, Vector3 diff, float t)
    {
        return start + diff * t;
    }

    /// <summary>
    /// The curve as (time, start, change, duration); a zero duration is at its end at once.
    /// </summary>
    internal static Func<float, float, float, float, float> easeFunctionForType(GoEaseType easeType)
    {
        Func<float, float> curve = ease(easeType);
        return (t, b, c, d) => b + c * curve(d > 0f ? t / d : 1f);
    }

    /// <summary>
    /// The curve from 0 at p = 0 to 1 at p = 1 (Punch swings about 0 and comes back to it).
    /// </summary>
    private static Func<float, float> ease(GoEaseType easeType)
    {
        const float back = 1.70158f;
        switch (easeType)
        {
            case GoEaseType.SineOut: return p => (float)Math.Sin(p * Math.PI / 2);
            case GoEaseType.SineInOut: return p => (float)(1 - Math.Cos(p * Math.PI)) / 2;
            case GoEaseType.QuadInOut: return p => p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
            case GoEaseType.ExpoIn: return p => p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1));
            case GoEaseType.ExpoOut: return p => p >= 1f ? 1f : 1 - (float)Math.Pow(2, -10 * p);
            case GoEaseType.ExpoInOut: return p => p <= 0f || p >= 1f ? p : p < 0.5f ? (float)Math.Pow(2, 20 * p - 10) / 2 : 1 - (float)Math.Pow(2, 10 - 20 * p) / 2;
            case GoEaseType.BackIn: return p => p * p * ((back + 1) * p - back);
            case GoEaseType.BackOut: return p => 1 + (p - 1) * (p - 1) * ((back + 1) * (p - 1) + back);
            case GoEaseType.BounceOut: return bounceOut;
            case GoEaseType.ElasticOut: return p => p <= 0f || p >= 1f ? p : (float)(Math.Pow(2, -10 * p) * Math.Sin((p - 0.075) * 2 * Math.PI / 0.3)) + 1;
            case GoEaseType.Punch: return p => p <= 0f || p >= 1f ? 0f : (float)(Math.Pow(2, -10 * p) * Math.Sin(p * 2 * Math.PI / 0.3));
            default: return p => p;
        }
    }

    private static float bounceOut(float p)
    {
        const float n = 7.5625f, d = 2.75f;
        if (p < 1 / d)
        {
            return n * p * p;
        }
        if (p < 2 / d)
        {
            p -= 1.5f / d;
            return n * p * p + 0.75f;
        }
        if (p < 2.5 / d)
        {
            p -= 2.25f / d;
            return n * p * p + 0.9375f;
        }
        p -= 2.625f / d;
        return n * p * p + 0.984375f;
    }
}
