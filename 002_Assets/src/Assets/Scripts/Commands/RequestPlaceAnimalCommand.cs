/*
 * Records a request to place an animal at a start coordinate with a given orientation and flip.
 * The constructor copies each value both into a RequestPlaceAnimalSignal and into private
 * properties for the getters. Execute adds the signal to QueuedServerMessages only when the game
 * is online and the player is local. It then resolves and shows the placement through
 * MessageManager. Queued signals are sent later by the end-turn request.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Messages.Signals;
using Promises;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands
{
    public class RequestPlaceAnimalCommand : ICommand
    {
        RequestPlaceAnimalSignal signal;

        /// <summary>
        /// The values are stored as given, with no range or null checks.
        /// </summary>
        public RequestPlaceAnimalCommand(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
        {
            // The game id is taken from the game current at construction time.
            signal = new RequestPlaceAnimalSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;

            AnimalId = animalId;
            signal.AnimalId = animalId;
            Orientation = orientation;
            signal.Orientation = orientation;
            Flipped = flipped;
            signal.Flipped = flipped;
            StartCoordinate = startCoordinate;
            signal.StartCoordinate = startCoordinate;
        }

        private Guid PlayerId { get; set; }
        private int AnimalId { get; set; }
        private int Orientation { get; set; }
        private bool Flipped { get; set; }
        private Coordinate StartCoordinate { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // Local games and remote players skip queuing, and only the display step runs.
                if (!(GameData.IsLocal) && GameData.LocalPlayers.Contains(PlayerId))
                {
                    //add signal to send queue.
                    MessageManager._.QueuedServerMessages.Add(signal);
                }
                // Resolution comes before the display call.
                def.Resolve();

                MessageManager.Instance.DisplayRequestPlaceAnimal(PlayerId, AnimalId, Orientation, Flipped, StartCoordinate, false);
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
        public int GetAnimalId()
        {
            return AnimalId;
        }

        public int GetOrientation()
        {
            return Orientation;
        }
        public bool GetFlipped()
        {
            return Flipped;
        }
        public Coordinate GetStartCoordinate()
        {
            // The getter builds a new Coordinate from X and Y instead of handing out the stored
            // instance.
            return new Coordinate(StartCoordinate.X, StartCoordinate.Y);
        }
    }
}
