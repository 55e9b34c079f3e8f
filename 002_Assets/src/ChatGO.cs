/*
 * Fills a fixed row of profile widgets with the current game's players, in PlayerInfos order, and
 * hides the widgets that are left over. In non-synced games outside the tutorial, each widget is
 * filled later from the signed-in account's friend list, which decides whether a friend request
 * can be sent or is still pending. Otherwise each widget is filled at once as an own profile, with
 * an AI flag taken from the game data.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class ChatGO : MonoBehaviour
{
    public SmallProfileIndependent[] profiles;

    public void Init()
    {
        foreach(var prof in profiles)
        {
            prof.gameObject.SetActive(false);
        }
    }

    public void UpdateProfiles()
    {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData();
        Game game = gameData.Data;

        int i = 0;
        for(int j = 0; j < game.Players.Count; j++)
        {
            // Players beyond the number of widgets are not shown.
            if (i >= profiles.Length)
                return;

            Player player = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[j].GetPlayer(game);
            profiles[i].gameObject.SetActive(true);
            bool isown = gameData.LocalPlayers.Contains(player.Id);
            if (gameData.Data.MetaGameInfos.GameType != GameType.Synced && !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InTutorial)
            {
                // The index is copied so that the callback fills this widget and not whatever
                // value i has when the friend list arrives.
                int j2 = i;
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.Friends(zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id).Done(delegate(Dictionary<Guid, FriendInfo> infos)
                {
                    FriendInfo friendInfo;
                    infos.TryGetValue(player.Id, out friendInfo);
                    // A player can be added when they are neither a friend nor the local user. A
                    // known friend who has not accepted shows as pending.
                    bool isAddable = friendInfo == null && player.Id != zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.myID;
                    bool isPendingAccept = !isAddable && friendInfo != null && !friendInfo.AcceptedSelf;

                    profiles[j2].Init(false, false, player.Id, player.Name, player.ImageUrl, isown, isAddable, isPendingAccept);
                });
            }
            else
            {
                profiles[i].Init(gameData.AiPlayers.Contains(player.Id), true, player.Id, player.Name, player.ImageUrl, true, false, false);
            }

            i++;
        }

        // Widgets not used by any player are hidden, so a game with fewer players leaves no stale
        // profiles.
        while (i < profiles.Length)
        {
            profiles[i].gameObject.SetActive(false);
            i++;
        }
    }
}
