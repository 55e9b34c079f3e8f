/*
 * Records a request to place the squirrel at a coordinate, optionally using a nut. The constructor
 * copies both values into a RequestPlaceSquirrelSignal and into properties for the getters.
 * Execute queues the signal only when the game is online and the player is local, leaving it for
 * the end-turn request to send. It then resolves and shows the request.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Messages.Signals;
using Promises;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands
{
    public class RequestPlaceSquirrelCommand : ICommand
    {
        RequestPlaceSquirrelSignal signal;

        public RequestPlaceSquirrelCommand(Guid playerId, Coordinate startCoordinate, bool useNut)
        {
            // The game id comes from the game current when the command is constructed.
            signal = new RequestPlaceSquirrelSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;

            StartCoordinate = startCoordinate;
            signal.StartCoordinate = startCoordinate;
            UseNut = useNut;
            signal.UseNut = useNut;
        }

        private Guid PlayerId { get; set; }
        private Coordinate StartCoordinate { get; set; }
        private bool UseNut { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // Nothing is queued in a local game or for a remote player.
                if (!(GameData.IsLocal) && GameData.LocalPlayers.Contains(PlayerId))
                {
                    //add signal to send queue.
                    MessageManager._.QueuedServerMessages.Add(signal);
                }
                def.Resolve();

                MessageManager.Instance.DisplayRequestPlaceSquirrel(PlayerId, StartCoordinate, UseNut, false);
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        public Guid GetPlayerId()
        {
            return PlayerId;
        }
        public Coordinate GetStartCoordinate()
        {
            // A fresh Coordinate is returned, built from X and Y.
            return new Coordinate(StartCoordinate.X, StartCoordinate.Y);
        }

        public bool GetUseNut()
        {
            return UseNut;
        }
    }
}
