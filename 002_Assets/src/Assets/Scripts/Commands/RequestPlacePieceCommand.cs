/*
 * Records a request to place a piece taken from a bag slot, with orientation, flip, start
 * coordinate and the player it comes from. Every constructor argument is copied into a
 * RequestPlacePieceSignal and into a private property that a getter returns. Execute queues the
 * signal for the server only in an online game for a local player, where the end-turn request
 * flushes it. It then resolves and passes all values to DisplayRequestPlacePiece.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Messages.Signals;
using Promises;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands
{
    public class RequestPlacePieceCommand : ICommand
    {
        RequestPlacePieceSignal signal;

        /// <summary>
        /// No argument is checked. Bagindex and fromPlayer go to the signal unchanged, alongside
        /// the piece placement.
        /// </summary>
        public RequestPlacePieceCommand(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayer)
        {
            // The game id is bound when the command is created.
            signal = new RequestPlacePieceSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid};
            PlayerId = playerId;

            PieceId = pieceId;
            signal.PieceId = pieceId;
            Bagindex = bagindex;
            signal.Bagindex = bagindex;
            Orientation = orientation;
            signal.Orientation = orientation;
            Flipped = flipped;
            signal.Flipped = flipped;
            StartCoordinate = startCoordinate;
            signal.StartCoordinate = startCoordinate;
            FromPlayer = fromPlayer;
            signal.FromPlayer = fromPlayer;
        }

        private Guid PlayerId { get; set; }
        private int PieceId { get; set; }
        private int Bagindex { get; set; }
        private int Orientation { get; set; }
        private bool Flipped { get; set; }
        private Coordinate StartCoordinate { get; set; }
        private Guid FromPlayer { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var GameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
                // A local game or a remote player means nothing is queued, and only the display
                // runs.
                if (!(GameData.IsLocal) && GameData.LocalPlayers.Contains(PlayerId))
                {
                    //add signal to send queue.
                    MessageManager._.QueuedServerMessages.Add(signal);
                }
                // The deferred is resolved before the display call.
                def.Resolve();

                MessageManager.Instance.DisplayRequestPlacePiece(PlayerId, PieceId, Bagindex, Orientation, Flipped, StartCoordinate, FromPlayer, false);
            }
            catch(Exception ex)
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
        public int GetPieceId()
        {
            return PieceId;
        }
        public int GetBagIndex()
        {
            return Bagindex;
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
            // Callers get a new Coordinate built from the stored X and Y, not the stored object.
            return new Coordinate(StartCoordinate.X, StartCoordinate.Y);
        }
        public Guid GetFromPlayer()
        {
            return FromPlayer;
        }
    }
}
