using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Moves a UI element between named states ("Enter", "Exit", "Hide", ...): its local position,
/// scale and, with a CanvasGroup, alpha. A transition tweens to the state; GoToTransition jumps.
/// </summary>
public class zfUGUITweener : MonoBehaviour
{
    [Serializable]
    public class TweenState
    {
        public string Name;
        public Vector3 Position;
        public Vector3 Scale = Vector3.one;
        public float Alpha = 1f;

        /// <summary>Seconds; 0 takes ParameterHolder.GUIMovementDuration.</summary>
        public float Duration;
    }

    public List<TweenState> States = new List<TweenState>();

    /// <summary>Tweens to the named state, then calls onDone; an unknown name calls it at once.</summary>
    public void StartTransition(string name, Action onDone = null)
    {
        CancelTransition();
        TweenState state = States.Find(s => s.Name == name);
        if (state == null)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
        float duration = state.Duration > 0 ? state.Duration : ParameterHolder.Instance.GUIMovementDuration;
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group)
        {
            Go.to(group, duration, new GoTweenConfig().floatProp("alpha", state.Alpha));
        }
        Go.to(transform, duration, new GoTweenConfig().localPosition(state.Position).scale(state.Scale).onComplete(tween =>
        {
            if (onDone != null)
            {
                onDone();
            }
        }));
    }

    /// <summary>Stops a running transition where it is.</summary>
    public void CancelTransition()
    {
        Go.killAllTweensWithTarget(transform);
        if (GetComponent<CanvasGroup>())
        {
            Go.killAllTweensWithTarget(GetComponent<CanvasGroup>());
        }
    }

    /// <summary>Puts the element in the named state at once.</summary>
    public void GoToTransition(string name)
    {
        CancelTransition();
        TweenState state = States.Find(s => s.Name == name);
        if (state == null)
        {
            return;
        }
        transform.localPosition = state.Position;
        transform.localScale = state.Scale;
        if (GetComponent<CanvasGroup>())
        {
            GetComponent<CanvasGroup>().alpha = state.Alpha;
        }
    }
}
