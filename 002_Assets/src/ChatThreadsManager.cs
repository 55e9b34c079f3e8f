using System;
using System.Collections.Generic;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.Profile;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The messages screen: the player's notifications for this game, one row each. A row is handed
/// to CustomGameClicked, with its buttons shown for a game invitation.
/// </summary>
public class ChatThreadsManager : zfMonoBehaviourSingleton<ChatThreadsManager>
{
    public Transform Content;
    public GameObject MessagePrefab;

    public Action<GameObject, ChatThreadMessage, bool> CustomGameClicked;

    /// <summary>
    /// Marks new messages in the top panel when the player has chat threads.
    /// </summary>
    public void Init(List<ChatThread> threads)
    {
        TopPanelManager.Instance.UpdateMessageImage(threads.Exists(thread => thread.ChatMessages.Count > 0));
    }

    public void Clear()
    {
        for (int i = Content.childCount - 1; i >= 0; i--)
        {
            Destroy(Content.GetChild(i).gameObject);
        }
    }

    public Promise LoadMyMessages()
    {
        Deferred def = new Deferred();
        Net.Social.RequestNotificationsThreadForUser(new StringSignal(garvoVoIdentityManager.Instance.GamePrefix)).Done(signal =>
        {
            Clear();
            foreach (ChatThreadMessage message in signal.ChatThread.ChatMessages)
            {
                GameObject row = Instantiate(MessagePrefab, Content);
                Text text = row.GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = message.Message;
                }
                CustomGameClicked(row, message, message.Notification is NotifyCustomTwoPlayerGameCreated);
            }
            LoadingBlockerManager.Instance.HideBlock();
            def.Resolve();
        }).Fail(signal =>
        {
            LoadingBlockerManager.Instance.HideBlock();
            def.Reject();
        });
        return def.Promise();
    }
}
