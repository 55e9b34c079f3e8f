using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Screen transitions by name ("ToLoadingScreen", "MenuToPlay", "PlayStart", ...), played one
/// after another: each starts its elements' tweener transitions, and when all have ended its
/// callback runs and the next queued transition starts. A name with no steps ends at once.
/// </summary>
public class zfTransitionQueueManager : zfMonoBehaviourSingleton<zfTransitionQueueManager>
{
    /// <summary>One element's part in a named transition.</summary>
    [Serializable]
    public class TransitionStep
    {
        public string Transition;
        public zfUGUITweener Tweener;
        public string TweenerTransition;
    }

    public List<TransitionStep> Steps = new List<TransitionStep>();

    private readonly Queue<KeyValuePair<string, Action>> queue = new Queue<KeyValuePair<string, Action>>();
    private bool playing;

    public void Play(string name, Action onDone = null)
    {
        queue.Enqueue(new KeyValuePair<string, Action>(name, onDone));
        if (!playing)
        {
            PlayNext();
        }
    }

    private void PlayNext()
    {
        if (queue.Count == 0)
        {
            playing = false;
            return;
        }
        playing = true;
        KeyValuePair<string, Action> next = queue.Dequeue();
        List<TransitionStep> steps = Steps.FindAll(s => s.Transition == next.Key);
        int running = steps.Count;
        Action ended = () =>
        {
            if (next.Value != null)
            {
                next.Value();
            }
            PlayNext();
        };
        if (running == 0)
        {
            ended();
        }
        foreach (TransitionStep step in steps)
        {
            step.Tweener.StartTransition(step.TweenerTransition, () =>
            {
                if (--running == 0)
                {
                    ended();
                }
            });
        }
    }
}
