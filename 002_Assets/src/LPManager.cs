using System;
using System.Collections.Generic;

using garvoVo.Logic.Base.garvoVoMessaging;

using Promises;

/// <summary>
/// The client's message feed: the server's stream messages, and the recorded ones that reloads
/// and replays hand in, go to the listeners registered for their type.
/// </summary>
public class LPManager : zfMonoBehaviourSingleton<LPManager>
{
    /// <summary>A message for the listeners; Priority is set for recorded messages played back.</summary>
    public class FeedMessageArgs : EventArgs
    {
        public garvoVoMessageBase Message { get; set; }

        public bool Priority { get; set; }
    }

    private readonly Dictionary<Type, EventHandler<FeedMessageArgs>> listeners = new Dictionary<Type, EventHandler<FeedMessageArgs>>();

    /// <summary>The game on screen, and whether it is played on this machine only.</summary>
    public Guid CurrentGameID { get; set; }

    public bool CurrentGameIsLocal { get; set; }

    /// <summary>A listener already registered for the type, as a behaviour enabled again registers it, is not added twice.</summary>
    public void AddListener(Type messageType, EventHandler<FeedMessageArgs> listener)
    {
        EventHandler<FeedMessageArgs> existing;
        listeners.TryGetValue(messageType, out existing);
        if (existing == null || Array.IndexOf(existing.GetInvocationList(), listener) < 0)
        {
            listeners[messageType] = existing + listener;
        }
    }

    public void HandleMessage(garvoVoMessageBase message, bool priority)
    {
        EventHandler<FeedMessageArgs> listener;
        if (listeners.TryGetValue(message.GetType(), out listener))
        {
            listener(this, new FeedMessageArgs { Message = message, Priority = priority });
        }
    }

    /// <summary>Logs the player in and connects the feed; resolves with the feed's name.</summary>
    public Promise<string> Login()
    {
        Deferred<string> def = new Deferred<string>();
        garvoVoIdentityManager.Instance.RegisterOrLogin().Done(token =>
        {
            SRManager.Instance.Connect().Done(name => def.Resolve(name)).Fail(error => def.Reject(error));
        }).Fail(error => def.Reject(error));
        return def.Promise();
    }
}
