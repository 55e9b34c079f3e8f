/*
 * Fetches account profiles and friend lists from the server, handing each reply back through its
 * own promise. A friend list fetched for the signed-in account replaces the kept list, which
 * AddFriend and RemoveFriend change locally without calling the server. If fetching the player's
 * own list fails, the promise rejects with a copy of the kept list; for any other account it
 * rejects with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.Profile;
using Promises;

/// <summary>
/// Profiles and friend lists from the server. The player's own friend list is kept, so a friend
/// added or removed shows before the server has answered.
/// </summary>
public class ProfileRepo : zfMonoBehaviourSingleton<ProfileRepo>
{
    /// <summary>
    /// Keyed by account id, and only ever filled with the signed-in account's friends.
    /// </summary>
    private readonly Dictionary<Guid, FriendInfo> myFriends = new Dictionary<Guid, FriendInfo>();

    private static Guid MyId
    {
        get { return garvoVoIdentityManager.Instance.garvoVoId; }
    }

    public Promise<Dictionary<Guid, FriendInfo>> MyFriends
    {
        get { return Friends(MyId); }
    }

    public Promise<garvoVoAccountInfo> MyProfile
    {
        get { return Profile(MyId); }
    }

    /// <summary>
    /// The account's friends by id.
    /// </summary>
    public Promise<Dictionary<Guid, FriendInfo>> Friends(Guid account)
    {
        Deferred<Dictionary<Guid, FriendInfo>> def = new Deferred<Dictionary<Guid, FriendInfo>>();
        Net.Social.Friends(new GuidSignal(account)).Done(signal =>
        {
            // ToDictionary throws if the server lists two friends with the same account id.
            Dictionary<Guid, FriendInfo> friends = signal.Friends.ToDictionary(friend => friend.garvoVoAccountID);
            if (account == MyId)
            {
                // Cleared first, so a friend the server no longer lists drops out of the kept
                // list.
                myFriends.Clear();
                foreach (KeyValuePair<Guid, FriendInfo> friend in friends)
                {
                    myFriends[friend.Key] = friend.Value;
                }
            }
            def.Resolve(friends);
        }).Fail(signal => def.Reject(account == MyId ? new Dictionary<Guid, FriendInfo>(myFriends) : null));
        return def.Promise();
    }

    public Promise<garvoVoAccountInfo> Profile(Guid account)
    {
        Deferred<garvoVoAccountInfo> def = new Deferred<garvoVoAccountInfo>();
        // Resolves with the first user in the reply, or null if the reply lists none; any failure
        // rejects with null.
        garvoVoSignalRHubRunner.Execute<UsersSignal, GuidSignal>(MessageManager.GameHub, "Profile", new GuidSignal(account), Guid.NewGuid())
            .Done(signal => def.Resolve(signal.Users.FirstOrDefault()))
            .Fail(signal => def.Reject(null));
        return def.Promise();
    }

    public void AddFriend(FriendInfo friend)
    {
        // Adding an id that is already kept overwrites its entry.
        myFriends[friend.garvoVoAccountID] = friend;
    }

    public void RemoveFriend(Guid account)
    {
        myFriends.Remove(account);
    }
}
