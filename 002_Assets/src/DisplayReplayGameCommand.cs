/*
 * Builds a local game with no AI or local players for replaying a recorded match. Player ids,
 * names and pictures come from the replay data in its recorded order. The game is created with the
 * recorded id and random seed, stamped with the recorded version, and started with a dummy message
 * manager.
 */
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;
using System;
using System.Collections.Generic;

public class DisplayReplayGameCommand : DisplayReplayGameCommandBase<Game, Player, Statistics>
{
    public DisplayReplayGameCommand(GameReplayData data) : base(data)
    {
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        return MainGameScreenManager.Instance.UpdateHUDInfos(false, null, true);
    }

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        // The list order follows PlayerOrder; an id missing from PlayerDict throws
        // KeyNotFoundException.
        List<PlayerIdNamePic> idNames = new List<PlayerIdNamePic>();
        foreach (var playerid in data.PlayerOrder)
        {
            idNames.Add(new PlayerIdNamePic() { Id = playerid, ImageUrl = this.data.PlayerDict[playerid].ProfilePic, Name = this.data.PlayerDict[playerid].Name });
        }
        var addildata = (INSAdditionalData)this.data.AdditionalGameData;
        // Replays use a fixed turn time of 30 with the timeout off, and their AI and local player
        // lists are empty.
        var instance = new GameData<Game, Player, Statistics>()
        {
            Data = GameLogicController.CreateNewGame(GameType.INS, this.data.GameId, 30, idNames, CustomGameTimeoutMode.Off, addildata.RandomSeed),
            IsLocal = true,
            AiPlayers = new List<Guid>(),
            LocalPlayers = new List<Guid>(),
        };
        // Replaces the network infos wholesale, so they keep only the recorded version.
        instance.Data.NetworkGameInfos = new NetworkGameInfos() { Version = this.data.Version };
        new GameLogicController().StartGame(instance.Data, new INSDummyMessageManager());
        return instance;
    }
}
