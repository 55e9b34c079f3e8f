/*
 * Client-side proxy for the game's SignalR hub. Every public method sends one player command
 * signal to the server through garvoVoSignalRHubRunner.Execute and returns a promise of the
 * server's GameCommandReplySignal. Each call names the remote method as a string and attaches a
 * freshly generated Guid, so no two requests share one. The hub name given to the base constructor
 * and the method strings must match the names the server expects.
 */
using System;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.INS.Messages.Signals;
using garvoVo.Logic.INS.Model;
using Promises;

namespace Assets.Scripts.INSHubs
{
	public class garvoVoGameINSHub : GameHubBase<Game, Statistics, INSAdditionalData>
	{
		/// <summary>
		/// The hub is identified by this string, not by the class name, so renaming the class
		/// leaves it unchanged.
		/// </summary>
		public garvoVoGameINSHub() : base("garvoVoGameINSHub")
		{
		}

	    public Promise<GameCommandReplySignal> RequestEndTurn(EndTurnSignal signal)
	    {
	        // The remote method is "EndTurn", while the other commands carry a "Request" prefix.
	        // The string, not the C# method name, selects what is called.
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,EndTurnSignal>(this, "EndTurn", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestExchangeTreasure(RequestExchangeTreasureSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestExchangeTreasureSignal>(this, "RequestExchangeTreasure", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestPlaceAnimal(RequestPlaceAnimalSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestPlaceAnimalSignal>(this, "RequestPlaceAnimal", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestPlacePiece(RequestPlacePieceSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestPlacePieceSignal>(this, "RequestPlacePiece", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestPlaceSquirrel(RequestPlaceSquirrelSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestPlaceSquirrelSignal>(this, "RequestPlaceSquirrel", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestRefillBag(RequestRefillBagSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestRefillBagSignal>(this, "RequestRefillBag", signal, Guid.NewGuid());
	    }

	    public Promise<GameCommandReplySignal> RequestUndo(RequestUndoSignal signal)
	    {
	        return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal,RequestUndoSignal>(this, "RequestUndo", signal, Guid.NewGuid());
	    }
	}
}
