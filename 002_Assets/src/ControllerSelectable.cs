/*
 * Steers controller focus between UI elements by stick direction. OnMove turns the EventSystem's
 * move vector into a clockwise angle from up, and GetSelectable returns the first entry in
 * selections whose ranges contain that angle. InputTypeHelper is then asked to select that
 * element's GameObject. AngularRange stores angles normalized to [0, 360) and treats a start not
 * below its end as a span wrapping through 0. Select and deselect events drive the Focus object,
 * while submit and cancel invoke the OnA and OnB events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ControllerSelectable : MonoBehaviour, IMoveHandler, ISubmitHandler, ICancelHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField] public AFocus Focus;

    public UnityEvent OnA;
    public UnityEvent OnB;

    /// <summary>
    /// GetSelectable checks these in list order, so when ranges overlap the earlier entry wins and
    /// null comes back when none matches.
    /// </summary>
    public List<AngularSelection> selections = new List<AngularSelection>();

    public struct AngularSelection
    {
        public ControllerSelectable Selectable;
        public AngularRange[] Ranges;

        public AngularSelection(ControllerSelectable selectable, params AngularRange[] ranges)
        {
            this.Ranges = ranges;
            this.Selectable = selectable;
        }

        public bool ContainsAngle(float angle)
        {
            foreach (var range in Ranges)
            {
                if (range.ContainsAngle(angle))
                    return true;
            }
            return false;
        }
    }

    public struct AngularRange
    {
        private float _startAngle;
        private float _endAngle;
        public bool IncludeStart;
        public bool IncludeEnd;

        // Constructor
        public AngularRange(float startAngle, float endAngle)
        {
            // A struct constructor must assign every field before its property setters may be
            // called, hence the zeroing. The defaults make the range half-open, with the start
            // included and the end excluded, so neighbouring presets that share a boundary never
            // both claim it.
            _startAngle = 0;
            _endAngle = 0;
            IncludeStart = true;
            IncludeEnd = false;

            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        // Propriétés avec validation d'angle
        public float StartAngle
        {
            get => _startAngle;
            set => _startAngle = NormalizeAngle(value);
        }

        public float EndAngle
        {
            get => _endAngle;
            set => _endAngle = NormalizeAngle(value);
        }

        public void SetInclude(bool start, bool end)
        {
            IncludeStart = start;
            IncludeEnd = end;
        }

        public bool ContainsAngle(float angle)
        {
            angle = NormalizeAngle(angle);

            // When start is below end the range is a plain interval; otherwise it wraps past 0,
            // and the angle only needs to be after the start or before the end. Example: Top90
            // (315, 45) holds 10 because 10 < 45, but not 180; Full360 (0, 0) holds everything
            // because every normalized angle is >= 0.
            if (_startAngle < _endAngle)
                return (IncludeStart ? angle >= _startAngle : angle > _startAngle) && (IncludeEnd ? angle <= _endAngle : angle < _endAngle);

            return (IncludeStart ? angle >= _startAngle : angle > _startAngle) || (IncludeEnd ? angle <= _endAngle : angle < _endAngle);
        }

        /// <summary>
        /// Shifts both ends and lets the constructor normalize them; for example, Top90.Rotate()
        /// gives (495, 225), which normalizes to (135, 225), the same as Bottom90. The result gets
        /// the default inclusion flags, not this range's.
        /// </summary>
        public AngularRange Rotate(float angle = 180f)
        {
            return new AngularRange(
                _startAngle + angle,
                _endAngle + angle
            );
        }

        // Statics
        public static AngularRange Full360 = new AngularRange(0f, 0f);
        /// <summary>
        /// The presets use the same clockwise-from-up angles that OnMove produces: 0 is up, 90
        /// right, 180 down and 270 left.
        /// </summary>
        public static AngularRange Top180 = new AngularRange(270f, 90f);
        public static AngularRange Bottom180 = new AngularRange(90f, 270f);
        public static AngularRange Left180 = new AngularRange(180f, 0f);
        public static AngularRange Right180 = new AngularRange(0f, 180f);
        public static AngularRange TopLeft180 = new AngularRange(225f, 45f);
        public static AngularRange TopRight180 = new AngularRange(315f, 135f);
        public static AngularRange BottomLeft180 = new AngularRange(135f, 315f);
        public static AngularRange BottomRight180 = new AngularRange(45f, 225f);

        public static AngularRange Top90 = new AngularRange(315f, 45f);
        public static AngularRange Bottom90 = new AngularRange(135f, 225f);
        public static AngularRange Left90 = new AngularRange(225f, 315f);
        public static AngularRange Right90 = new AngularRange(45f, 135f);
        public static AngularRange TopLeft90 = new AngularRange(270f, 0f);
        public static AngularRange TopRight90 = new AngularRange(0f, 90f);
        public static AngularRange BottomLeft90 = new AngularRange(180f, 270f);
        public static AngularRange BottomRight90 = new AngularRange(90f, 180f);

        public static AngularRange Top60 = new AngularRange(330f, 30f);
        public static AngularRange Bottom60 = new AngularRange(150f, 210f);
        public static AngularRange TopLeft60 = new AngularRange(270f, 330f);
        public static AngularRange TopRight60 = new AngularRange(30f, 90f);
        public static AngularRange BottomLeft60 = new AngularRange(210f, 270f);
        public static AngularRange BottomRight60 = new AngularRange(90f, 150f);
        public static AngularRange Left60 = new AngularRange(240f, 300f);
        public static AngularRange Right60 = new AngularRange(60f, 120f);
        public static AngularRange LeftTop60 = new AngularRange(300f, 0f);
        public static AngularRange LeftBottom60 = new AngularRange(180f, 240f);
        public static AngularRange RightTop60 = new AngularRange(0f, 60f);
        public static AngularRange RightBottom60 = new AngularRange(120f, 180f);

        public static AngularRange Top45 = new AngularRange(337.5f, 22.5f);
        public static AngularRange Bottom45 = new AngularRange(157.5f, 202.5f);
        public static AngularRange Left45 = new AngularRange(247.5f, 292.5f);
        public static AngularRange Right45 = new AngularRange(67.5f, 112.5f);
        public static AngularRange TopLeft45 = new AngularRange(292.5f, 337.5f);
        public static AngularRange TopRight45 = new AngularRange(22.5f, 67.5f);
        public static AngularRange BottomLeft45 = new AngularRange(202.5f, 247.5f);
        public static AngularRange BottomRight45 = new AngularRange(112.5f, 157.5f);

        public static float NormalizeAngle(float angle)
        {
            // The C# % operator keeps the sign of the dividend, so -30 stays -30 here and becomes
            // 330 below, while 360 and 720 both become 0.
            angle %= 360f;
            if (angle < 0)
            {
                angle += 360f;
            }

            return angle;
        }
    }

    void Update()
    {
    }

    public ControllerSelectable GetSelectable(float angle)
    {
        foreach (var selection in selections)
        {
            if (selection.ContainsAngle(angle))
                return selection.Selectable;
        }
        return null;
    }

    public void OnSelect(BaseEventData eventData)
    {
        Focus.GainFocus();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Focus.LooseFocus();
    }

    public void OnMove(AxisEventData eventData)
    {
        // Mirroring x makes SignedAngle, which counts counterclockwise, measure clockwise from up.
        // A move right, (1, 0), becomes (-1, 0) and gives 90; a move left gives -90, which the
        // next step lifts to 270.
        float angle = Vector2.SignedAngle(Vector2.up, new Vector2(-eventData.moveVector.x, eventData.moveVector.y));
        if (angle < 0)
        {
            angle += 360;
        }

        var selectable = GetSelectable(angle);

        // Unity's object truth test also treats a destroyed component as false. When no range
        // matches, this handler changes nothing.
        if (selectable)
        {
            zfMonoBehaviourSingleton<InputTypeHelper>.Instance.SetNextSelectedGameObject(selectable.gameObject);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        // Submit and cancel forward to the OnA and OnB events, whose listeners are set up outside
        // this class.
        OnA.Invoke();
    }

    public void OnCancel(BaseEventData eventData)
    {
        OnB.Invoke();
    }
}
