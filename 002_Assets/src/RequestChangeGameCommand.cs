/*
 * Registers a fresh GameData entry for the switched-to game in GameHolder, replacing any earlier
 * entry with the same id, and stores the game cast to Game.
 */
using System;
using Assets.Scripts.Commands.Requests;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;

	public class RequestChangeGameCommand : RequestChangeGameCommandBase
	{
		public RequestChangeGameCommand(Guid gameid)
			: base(gameid)
		{
		}

		protected override void AdditionalGameSetupStep(IBaseGameBase game)
		{
			GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>();
			GameHolder.Instance.Games[game.Id].Data = (Game) game;
		}
	}
