/*
 * Fills in the steps of the V2 reload base. Replayed messages go to a reload message manager that
 * is created on first use. A fresh game is built from the network additional data and started with
 * a dummy manager, and AIs are set up per seat. Once the game is reloaded, a separate Game is
 * stored as the last stage. The screen then shows either the end of the game or the turn of the
 * first awaiting player.
 */
using Assets.Scripts;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseController.Backend;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Newtonsoft.Json;
using Promises;
using UnityEngine;

public class DisplayReloadGameV2Command : DisplayReloadGameV2CommandBase<Game, Player, Statistics>
{
    public DisplayReloadGameV2Command(object game, bool isLocal) : base((Game)game, isLocal)
    {

    }

    protected override void HandleReloadMessageManagerMessage(garvoVoMessageBase action)
    {
        // Created on the first message and reused after that, so all messages of this reload share
        // one manager bound to this game.
        if (this.ReloadMessageManager == null)
        {
            this.ReloadMessageManager = new ReloadMessageManager(true) { Game = this.game };
        }

        this.ReloadMessageManager.HandleMessage(action);
    }

    protected override Game CreateGameFromAddtionalData(Game game)
    {
        // The cast requires the network infos to hold INSAdditionalData; any other type throws
        // InvalidCastException.
        var additionalData = (INSAdditionalData)game.NetworkGameInfos.AdditionalGameData;
        var instance = GameLogicController.CreateNewGame(additionalData.GameType, additionalData.GameId, additionalData.TurnTimeInMinutes, additionalData.SortedPlayerNamePairs
  , additionalData.CustomGameTimeoutMode, additionalData.RandomSeed);

        return instance;
    }

    protected override void StartGame(Game game)
    {
        new GameLogicController().StartGame(game, new INSDummyMessageManager());
    }

    protected override void AdditonalSetup()
    {
        ((MenuManager)MenuManager.Instance).AdditionalBackgrounds.SetActive(false);
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        Deferred def = new Deferred();
        MainGameScreenManager.Instance.UpdateHUDInfos(false, null, true);
        def.Resolve();
        return def;
    }

    protected override void InitAI(int index)
    {
        AIHolder.Instance.InitAI(index, this.game, true);
    }

    protected override void DisplayReloadedGame()
    {
        // Messages queued for the server are dropped, so the reloaded game starts with an empty
        // outgoing queue.
        MessageManager.Instance.QueuedServerMessages.Clear();

        if (AIHolder.Instance.AlwaysAI)
        {
            AIHolder.Instance.InitAIs(game, true);
        }

        // A separate Game built from the reloaded one, marked as not a copy and given the same Id,
        // becomes the stage the screen reverts to.
        MainGameScreenManager.Instance.LastStadium = new Game(game);
        MainGameScreenManager.Instance.LastStadium.Copy = false;
        MainGameScreenManager.Instance.LastStadium.Id = game.Id;

        if (game.MetaGameInfos.GameEnded)
        {
            MainGameScreenManager.Instance.DisplayEndGame();
            MainGameScreenManager.Instance.ExitMenu();
        }
        else
        {
            // Only the first awaiting player gets focus and input; an empty list throws here.
            MessageManager.Instance.DisplayFocusPlayer(game.AwaitingInputFromPlayers[0], true);
            MessageManager.Instance.InteractionPlayerTurn(game.AwaitingInputFromPlayers[0]);
        }
    }

    protected override void DisplayEndGame()
    {
        // Scores are initialised from this game before the end screen is shown.
        ScoresManager.Instance.Init(this.game, true);
        MainGameScreenManager.Instance.DisplayEndGame();
        MainGameScreenManager.Instance.ExitMenu();
    }
}
