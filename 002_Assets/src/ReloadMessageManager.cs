/*
 * Replays a recorded stream of game messages against the local Game model with no on-screen
 * presentation. HandleMessage passes each incoming message to a table keyed by message type, which
 * is built in the constructor. Each table entry unpacks the message fields and calls the matching
 * Request method. Those methods forward to GameLogicController together with the shared Game and
 * this manager. The controller receives this manager as its IINSMessageManager, and every Display
 * and Interaction method here is empty, so a replay changes game state and shows nothing. The
 * table has to be built before the first message arrives.
 */
using System;
using System.Collections.Generic;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Messages.Messages;
using garvoVo.Logic.INS.Model;

/// <summary>
/// Matches up surrounding events to logic methods.
/// </summary>
public class ReloadMessageManager : ReloadMessageManagerBase<Game>, IINSMessageManager
{
	private readonly TypeSwitch ts;
	private bool consoleentries;
	public ReloadMessageManager(bool console)
	{
        // There is one case per replayable message type, and each case copies the message fields
        // in the order its Request method expects. The Notify messages for AI takeover, end of
        // turn and surrender are routed to RequestAITakeOver, RequestEndTurn and RequestSurrender.
        // Notifications therefore replay as the same state changes as live requests.
        ts = new TypeSwitch()
                .Case<RequestPlaceAnimalMessage>(step => RequestPlaceAnimal(step.PlayerId, step.AnimalId, step.Orientation, step.Flipped, step.StartCoordinate))
                .Case<RequestExchangeTreasureMessage>(step => RequestExchangeTreasure(step.PlayerId, step.FromTreasure, step.ToTreasure))
                .Case<RequestPlacePieceMessage>(step => RequestPlacePiece(step.PlayerId, step.PieceId, step.Bagindex, step.Orientation, step.Flipped, step.StartCoordinate, step.FromPlayer))
                .Case<RequestPlaceSquirrelMessage>(step => RequestPlaceSquirrel(step.PlayerId, step.StartCoordinate, step.UseNut))
                .Case<RequestRefillBagMessage>(step => RequestRefillBag(step.PlayerId))
                .Case<RequestUndoMessage>(step => RequestUndo(step.PlayerId))
                .Case<NotifyAiTakeOverMessage>(step => RequestAITakeOver(step.PlayerId))
                .Case<NotifyEndTurnMessage>(step => RequestEndTurn(step.PlayerId))
                .Case<NotifySurrenderActionStreamMessage>(step => RequestSurrender(step.SurrenderId))
				;
	}

	/// <summary>
	/// Passes the surrender id carried by the message to GameLogicController.Surrender, together
	/// with the current Game.
	/// </summary>
	private void RequestSurrender(Guid stepSurrenderId)
	{
		GameLogicController.Surrender(Game, stepSurrenderId, this);
	}

	private void RequestAITakeOver(Guid playerId)
	{
		GameLogicController.AITakeOver(Game, playerId, this);
	}

	/// <summary>
	/// Entry point for each stream message; the object is matched by its runtime type against the
	/// cases registered in the constructor.
	/// </summary>
	public override void HandleMessage(object concreteStreamMessage)
	{
		ts.Switch(concreteStreamMessage);
	}

	/// <summary>
	/// These Display and Interaction callbacks, down to InteractionPlayerTurn, are empty, so
	/// replayed actions produce no visible output.
	/// </summary>
	public void DisplayAITakeover(Guid surrenderid)
	{
		
	}

	public void DisplayPlayerTurnEnded(Guid playerId)
	{
		
	}

	public void DisplayVictory(List<KeyValuePair<Guid, float>> scoreorder)
	{
		
	}

	public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, int amount)
	{
		
	}

	public void DisplayPlacePiece(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate,
		Guid fromPlayerId, Coordinate holeCoordinate)
	{
		
	}

	public void DisplayFloorCompleted(Guid playerId)
	{
		
	}

	public void DisplayForestSectionCompleted(Guid playerId, int sectionIndex, int[] newTreasures)
	{
		
	}

	public void DisplayRefillBag(Guid playerId, List<int> newpieces)
	{
		
	}

	public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
	{
		
	}

	public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, int amount)
	{
		
	}

	public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType,
		int toAmount)
	{
		
	}

	public void DisplayPlaceAnimalPiece(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures)
	{
		
	}

	public void DisplayFocusPlayer(Guid playerId, bool newTurn)
	{
		
	}

	public void DisplayStartTutorial(int tutorialIndex)
	{

	}

	public void InteractionEndTurn(Guid playerId)
	{
	}

	public void InteractionPlayerTurn(Guid playerId)
	{
	}

	/// <summary>
	/// Each Request method forwards to GameLogicController with the current Game and this manager
	/// cast to IINSMessageManager.
	/// </summary>
	public void RequestPlacePiece(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer)
	{
		GameLogicController.RequestPlacePiece(Game, playerId, (IINSMessageManager) this, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer);
	}

    public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
    {
        GameLogicController.RequestPlaceSquirrel(Game, playerId, (IINSMessageManager) this, startCoordinate, useNut);
    }

	public void RequestPlaceAnimal(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
	{
		GameLogicController.RequestPlaceAnimal(Game, playerId, (IINSMessageManager) this, animalId, orientation, flipped, startCoordinate);
	}

	public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
	{
		GameLogicController.RequestExchangeTreasure(Game, playerId, (IINSMessageManager)this, fromTreasure, toTreasure);
	}

	public void RequestRefillBag(Guid playerId)
	{
		GameLogicController.RequestRefillBag(Game, playerId, this);
	}

    public void RequestEndTurn(Guid playerId)
    {
        GameLogicController.RequestEndTurn(Game, playerId, (IINSMessageManager) this);
    }

    public void RequestUndo(Guid playerId)
    {
        GameLogicController.RequestUndo(Game, playerId, (IINSMessageManager) this);
    }

	public void DisplayAIThinking(string message)
	{
	}
}
