using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DisplayStartGameCommand : DisplayStartGameCommandBase<Game, Player, Statistics>
{
    public DisplayStartGameCommand(bool local, GameType gameType, Guid[] aiplayers, List<PlayerIdNamePic> playerIdNamePics, Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData) : base(local, gameType, aiplayers, playerIdNamePics, localplayers, gameid, turntimeminutes, additionalGameData)
    {
    }

    /// <summary>
    /// The AI and local player lists start empty here. The game keeps its AI seats as its pure AI
    /// players, and the AI chosen for each seat, so a saved local game is seated again when it is
    /// resumed.
    /// </summary>
    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        var additionalData = (INSAdditionalData)this.additionalGameData;
        var instance = GameLogicController.CreateNewGame(this.gameType, this.gameId, this.turntimeminutes, this.PlayerIdNamePics, additionalData.CustomGameTimeoutMode, additionalData.RandomSeed);
        instance.NetworkGameInfos = new NetworkGameInfos { PureAIPlayers = new List<Guid>(this.aiplayers), SelectedAIIndex = (int[])AIHolder.Instance.SelectedAIIndex.Clone() };
        return new GameData<Game, Player, Statistics>()
        {
            Data = instance,
            IsLocal = this.local,
            AiPlayers = new List<Guid>(),
            LocalPlayers = new List<Guid>(),
        };
    }

    /// <summary>
    /// Each AI is given its seat index, its position in the sorted player guids.
    /// </summary>
    protected override void InitAIs(Guid gameID)
    {
        var game = GameHolder.Instance.Games[gameID];
        foreach (var aiid in game.AiPlayers)
        {
            // IndexOf returns -1 for an id missing from the sorted list, and that value is passed
            // on as is.
            AIHolder.Instance.InitAI(game.Data.PlayerGuidsSorted.IndexOf(aiid), game.Data, true);
        }
    }
}
