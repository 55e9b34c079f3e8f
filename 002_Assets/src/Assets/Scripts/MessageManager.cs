using System;
using System.Collections.Generic;
using System.Linq;

using Assets._GarvoVoLibs;
using Assets._GarvoVoSharedScripts.Bases;
using Assets._GarvoVoSharedScripts.Helpers;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.INSHubs;

using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Controller;
using Controller = garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts
{
  /// <summary>
  /// MessageManager <see cref="ClientMessageManagerBase{T1,T2,T3,T4}"/> class
  /// </summary>
  public class MessageManager : ClientMessageManagerBase<Game, Player, Statistics, MessageManager>, IINSMessageManager
  {

    /// <summary>
    /// Stores a singleton instance of the ins hub class
    /// </summary>

    #region Vars

    public static garvoVoGameINSHub GameHub;

    public string GamePrefix;

    #endregion Vars

    public override Assets._GarvoVoLibs.Net.SignalRHubs.IGameHubBase GetGameHub()
    {
      return GameHub;
    }

    #region AllClientMessages

    public void RequestEndTurn(Guid playerId)
    {
      // Every outgoing request is first passed through TutorialHelper.OnCommand. Whatever that
      // returns is what TryRequest receives.
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestEndTurnCommand(playerId)));
    }

    public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestExchangeTreasureCommand(playerId, fromTreasure, toTreasure)));
    }

    public void RequestPlaceAnimal(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestPlaceAnimalCommand(playerId, animalId, orientation, flipped, startCoordinate)));
    }

    public void RequestPlacePiece(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestPlacePieceCommand(playerId, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer)));
    }

    public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestPlaceSquirrelCommand(playerId, startCoordinate, useNut)));
    }

    public void RequestRefillBag(Guid playerId)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestRefillBagCommand(playerId)));
    }

    public void RequestUndo(Guid playerId)
    {
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestUndoCommand(playerId)));
    }

    public void RequestRevertToLastStadium()
    {
      // The blocker is shown and animations are switched off before the request is sent. This way
      // the reverted state is not animated step by step while it is being replayed.
      LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
      MainGameScreenManager.Instance.SkipAnimations = true;
      TryRequest(TutorialHelper.Instance.OnCommand(new RequestRevertToLastStadiumCommand()));
    }

    #endregion AllClientMessages

    #region AllDisplays

    /// <summary>
    /// Interaction commands for the player whose turn it is go through TryDisplay like any other
    /// display.
    /// </summary>
    public void InteractionEndTurn(Guid playerId)
    {
      TryDisplay(new InteractionEndTurnCommand(playerId));
    }

    public void InteractionPlayerTurn(Guid playerId)
    {
      TryDisplay(new InteractionPlayerTurnCommand(playerId));
    }

    public void DisplayAITakeover(Guid surrenderId)
    {
      // The game id is read from the current game when the takeover is displayed, not when it was
      // received.
      TryDisplay(new DisplayAiTakeOverCommand(surrenderId, GameHolder.Instance.GetCurrentGameData().Data.Id));
    }

    public void DisplayFloorCompleted(Guid playerId)
    {
      TryDisplay(new DisplayFloorCompletedCommand(playerId));
    }

    public void DisplayForestSectionCompleted(Guid playerId, int sectionIndex, int[] newTreasures)
    {
      TryDisplay(new DisplayForestSectionCompletedCommand(playerId, sectionIndex, newTreasures));
    }

    public void DisplayPlaceAnimalPiece(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures)
    {
      TryDisplay(new DisplayPlaceAnimalPieceCommand(playerId, animalId, orientation, flipped, startCoordinate, newTreasures));
    }

    public void DisplayPlacePiece(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate)
    {
      TryDisplay(new DisplayPlacePieceCommand(playerId, pieceId, bagIndex, orientation, flipped, startCoordinate, fromPlayerId, holeCoordinate));
    }

    public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
    {
      TryDisplay(new DisplayPlaceSquirrelCommand(playerId, startCoordinate, useNut));
    }

    /// <summary>
    /// The list holds the pieces drawn into the bag, in the order passed in.
    /// </summary>
    public void DisplayRefillBag(Guid playerId, List<int> newpieces)
    {
      TryDisplay(new DisplayRefillBagCommand(playerId, newpieces));
    }

    public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, int amount)
    {
      TryDisplay(new DisplayTreasureEarnedCommand(playerId, treasureType, amount));
    }

    public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, int amount)
    {
      TryDisplay(new DisplayTreasureUsedCommand(playerId, treasureType, amount));
    }

    public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType, int toAmount)
    {
      TryDisplay(new DisplayExchangeTreasureCommand(playerId, fromTreasureType, fromAmount, toTreasureType, toAmount));
    }

    public void DisplayFocusPlayer(Guid playerId, bool newTurn)
    {
      // The command gets a new Game built from the current data rather than the holder's live
      // object.
      TryDisplay(new DisplayFocusPlayerCommand(playerId, new Game(GameHolder.Instance.GetCurrentGameData().Data), newTurn));
    }

    /// <summary>
    /// Scores are paired with player ids in the order given. This method does not sort them.
    /// </summary>
    public void DisplayVictory(List<KeyValuePair<Guid, float>> scoreorder)
    {
      TryDisplay(new DisplayVictoryCommand(scoreorder));
    }

    public void DisplayStartTutorial(int index)
    {
      TryDisplay(new DisplayStartTutorialCommand(index));
    }

    #endregion AllDisplays

    #region AllMessageResponses

    public void DisplayRequestEndTurn(Guid playerId, bool priority = false)
    {
      // Priority messages go through TryDisplay. All others go through TryInteraction. The same
      // split is used by every DisplayRequest method below.
      if (priority)
        TryDisplay(new DisplayRequestEndTurnCommand(playerId));
      else
        TryInteraction(new DisplayRequestEndTurnCommand(playerId));
    }

    public void DisplayRequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestExchangeTreasureCommand(playerId, fromTreasure, toTreasure));
      else
        TryInteraction(new DisplayRequestExchangeTreasureCommand(playerId, fromTreasure, toTreasure));
    }

    public void DisplayRequestPlaceAnimal(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestPlaceAnimalCommand(playerId, animalId, orientation, flipped, startCoordinate));
      else
        TryInteraction(new DisplayRequestPlaceAnimalCommand(playerId, animalId, orientation, flipped, startCoordinate));
    }

    public void DisplayRequestPlacePiece(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestPlacePieceCommand(playerId, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer));
      else
        TryInteraction(new DisplayRequestPlacePieceCommand(playerId, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer));
    }

    public void DisplayRequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestPlaceSquirrelCommand(playerId, startCoordinate, useNut));
      else
        TryInteraction(new DisplayRequestPlaceSquirrelCommand(playerId, startCoordinate, useNut));
    }

    public void DisplayRequestRefillBag(Guid playerId, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestRefillBagCommand(playerId));
      else
        TryInteraction(new DisplayRequestRefillBagCommand(playerId));
    }

    public void DisplayRequestUndo(Guid playerId, bool priority = false)
    {
      if (priority)
        TryDisplay(new DisplayRequestUndoCommand(playerId));
      else
        TryInteraction(new DisplayRequestUndoCommand(playerId));
    }

    /// <summary>
    /// Starts the thinking process for an AI player
    /// </summary>
    /// <param name="PlayerId">the player ID to start thinking about</param>
    public void StartThinking(Guid PlayerId)
    {
      // Game data is taken from the current game, so StartThinking assumes the player belongs to
      // the game being viewed.
      var gamedata = GameHolder.Instance.GetCurrentGameData();
      var game = gamedata.Data;
      // Only this client thinks for a player. That player is either an AI seat in a local game, or
      // a locally owned player while AlwaysAI is set. For any other player the call does nothing,
      // and the indicator is not shown.
      if ((gamedata.IsLocal && gamedata.AiPlayers.Contains(PlayerId)) || (AIHolder.Instance.AlwaysAI && gamedata.LocalPlayers.Contains(PlayerId))) // If this is an ai and player owned on this machine
      {
        // The indicator is switched on here on the calling thread, before the work is queued, and
        // StopThinking switches it off.
        MainGameScreenManager.Instance.GetPlayerInfo(PlayerId).AIThinking.SetActive(true);

        // The seat's position in PlayerGuidsSorted selects which configured AI plays it. For
        // example, the third entry uses SelectedAI(2).
        int playernumber = game.PlayerGuidsSorted.IndexOf(PlayerId);

        // The AI search runs on a thread-pool thread so the frame loop keeps running while it
        // thinks. The game instance and seat number are captured before queuing, so the work item
        // uses whatever game was current when StartThinking was called, even if the view changes
        // meanwhile.
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((o) =>
        {
          // Any exception from the AI is caught and logged here so it ends only this work item
          // instead of leaving the pool thread unhandled. The thinking indicator stays on in that
          // case.
          try
          {
            // A player listed in AwaitingEndTurnFromPlayers gets the end-turn routine instead of a
            // normal turn. Keep this check in sync with how the controller fills that list, or the
            // AI will try to move when only an end-turn is accepted.
            if (game.AwaitingEndTurnFromPlayers.Contains(PlayerId))
              AIHolder.Instance.SelectedAI(playernumber).AI.DoEndTurn(game, this, PlayerId);
            else
              AIHolder.Instance.SelectedAI(playernumber).AI.DoPlayerTurn(game, this, PlayerId);
          }
          catch (Exception e)
          {
            Db.LogException(e.Message, e);
          }
        }));
      }
    }

    /// <summary>
    /// Stops the thinking process of an AI player
    /// </summary>
    /// <param name="PlayerId">the player ID to stop thinking about</param>
    public void StopThinking(Guid PlayerId)
    {
      // This only hides the indicator. It does not cancel a search already queued by
      // StartThinking.
      MainGameScreenManager.Instance.GetPlayerInfo(PlayerId).AIThinking.SetActive(false);
    }

    #endregion AllMessageResponses

    #region Setup

    /// <summary>
    /// Sets up the game specific instances of the SignalRGameMaster and any other components
    /// Also needs to sent the prefix for the dd_token property
    /// </summary>
    protected override void SetSpecificGameReferences()
    {
      // The model assembly is passed to the connection so it can resolve message types defined
      // alongside Game.
      var modelAssembly = typeof(Game).Assembly;
      // The prefix "ins" here and the hub name "ins" below are set together. Both must use the
      // same value for this game's connection.
      garvoVoIdentityManager.Instance.SetGamePrefix("ins");
      // GameHub is static, so calling this again replaces the hub for every MessageManager.
      GameHub = new garvoVoGameINSHub();
      SRManager.Instance.SetConnection(modelAssembly, "ins", GameHub);
      // These base holders are assigned here, so base code that uses them must not run before
      // SetSpecificGameReferences.
      BaseManagerHolder.OnlinePlayManager = OnlinePlayManager.Instance;
      BaseManagerHolder.GameHolder = GameHolder.Instance;
    }

    /// <summary>
    /// Add all message listeners here
    /// </summary>
    protected override void RegisterListeners()
    {
      // Each listener follows the same pattern. A message for an unknown game is only logged. A
      // background game is updated in its model, and the current game is sent to the display
      // queue. Add new message types with the same three branches.
      LPManager.Instance.AddListener(typeof(RequestEndTurnMessage), (s, a) =>
      {
        // The cast assumes LPManager delivers only the registered message type to this listener.
        var msg = (RequestEndTurnMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          // A move for a game that is not on screen is applied straight to its model. The
          // INSDummyMessageManager receives the controller's display callbacks, so nothing is
          // animated for a board the user cannot see.
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            // The logic controller validates and applies the move to the stored game data. The
            // message's own fields are passed on unchanged.
            Controller.GameLogicController.RequestEndTurn(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager());

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestEndTurn(msg.PlayerId, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
      LPManager.Instance.AddListener(typeof(RequestExchangeTreasureMessage), (s, a) =>
      {
        var msg = (RequestExchangeTreasureMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestExchangeTreasure(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager(), msg.FromTreasure, msg.ToTreasure);

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestExchangeTreasure(msg.PlayerId, msg.FromTreasure, msg.ToTreasure, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
      LPManager.Instance.AddListener(typeof(RequestPlaceAnimalMessage), (s, a) =>
      {
        var msg = (RequestPlaceAnimalMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestPlaceAnimal(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager(), msg.AnimalId, msg.Orientation, msg.Flipped, msg.StartCoordinate);

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestPlaceAnimal(msg.PlayerId, msg.AnimalId, msg.Orientation, msg.Flipped, msg.StartCoordinate, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
      LPManager.Instance.AddListener(typeof(RequestPlacePieceMessage), (s, a) =>
      {
        var msg = (RequestPlacePieceMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestPlacePiece(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager(), msg.PieceId, msg.Bagindex, msg.Orientation, msg.Flipped, msg.StartCoordinate, msg.FromPlayer);

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestPlacePiece(msg.PlayerId, msg.PieceId, msg.Bagindex, msg.Orientation, msg.Flipped, msg.StartCoordinate, msg.FromPlayer, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
      LPManager.Instance.AddListener(typeof(RequestPlaceSquirrelMessage), (s, a) =>
      {
        var msg = (RequestPlaceSquirrelMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestPlaceSquirrel(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager(), msg.StartCoordinate, msg.UseNut);

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestPlaceSquirrel(msg.PlayerId, msg.StartCoordinate, msg.UseNut, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
      LPManager.Instance.AddListener(typeof(RequestRefillBagMessage), (s, a) =>
      {
        var msg = (RequestRefillBagMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestRefillBag(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager());

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestRefillBag(msg.PlayerId, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });

      LPManager.Instance.AddListener(typeof(RequestUndoMessage), (s, a) =>
      {
        var msg = (RequestUndoMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          if (msg.GameId != GameHolder.Instance.CurrentGameGuid)
          {
            Controller.GameLogicController.RequestUndo(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, new INSDummyMessageManager());

            /// If we are not currently displaying a game update the data model.
            /// This is because the other handlers are queued up on the command executor
            /// and will handle their own data updates.
            if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
              MenuManager.Instance.UpdateGame(msg.GameId);
            else
              GoToNextGameManager.Instance.UpdateData();
          }
          else if (GameHolder.Instance.CurrentGameGuid == msg.GameId)
            DisplayRequestUndo(msg.PlayerId, a.Priority);
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });

      // Unlike the move listeners, this one passes this manager as the message manager. Displays
      // triggered by the takeover therefore reach the screen.
      LPManager.Instance.AddListener(typeof(NotifyAiTakeOverMessage), (s, a) =>
      {
        var msg = (NotifyAiTakeOverMessage)a.Message;
        // Id our game is in the games dictionary add the messages to the queue
        if (GameHolder.Instance.Games.ContainsKey(msg.GameId))
        {
          // An AI takeover is only acted on for the game currently on screen. For a known game in
          // the background it is dropped without a log entry.
          if (msg.GameId == GameHolder.Instance.CurrentGameGuid)
          {
            // The end reason is set before AITakeOver, so anything the takeover triggers already
            // sees "time_up".
            MainGameScreenManager.Instance.End_Reason = "time_up";
            Controller.GameLogicController.AITakeOver(GameHolder.Instance.Games[msg.GameId].Data, msg.PlayerId, this);

            // The phase is ended only when at least two non-AI players remain and the player taken
            // over is local to this client. Players that have already become AI are not counted.
            if (GameHolder.Instance.Games[msg.GameId].Data.Players.Values.Count(player => !player.IsAI) >= 2 && GameHolder.Instance.Games[msg.GameId].LocalPlayers.Contains(msg.PlayerId))
              Controller.GameLogicController.EndPhase(GameHolder.Instance.Games[msg.GameId].Data, this);
          }
        }
        else
          Db.Log("Message Received for game that does not exist on client");
      });
    }


    /// <summary>
    /// AI progress text is only logged. It is not shown to the user.
    /// </summary>
    public void DisplayAIThinking(string message)
    {
      Db.Log(message);
    }

    #endregion Setup

    public override void DisplayEndGameBecauseOfDueTime(int winnerid, Guid gameid, bool priority)
    {
    }
  }
}
