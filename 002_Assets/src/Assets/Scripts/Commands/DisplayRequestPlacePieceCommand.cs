/*
 * Forwards a place-piece request to GameLogicController for the current game. The request carries
 * the piece id, bag index, orientation, flip flag, start coordinate and the FromPlayer Guid, with
 * MessageManager as the message target. It then calls StartThinking for PlayerId. The promise
 * settles synchronously: resolved after both calls, or rejected with the first exception thrown.
 */
using System;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayRequestPlacePieceCommand : ICommand {
        
        /// <summary>
        /// Two Guids are kept apart: PlayerId gets the StartThinking call, and FromPlayer is only
        /// handed on to the request.
        /// </summary>
        public DisplayRequestPlacePieceCommand(Guid playerId, Int32 pieceId, Int32 bagindex, Int32 orientation, Boolean flipped, Coordinate startCoordinate, Guid fromPlayer) {
            PlayerId = playerId;
            PieceId = pieceId;
            Bagindex = bagindex;
            Orientation = orientation;
            Flipped = flipped;
            StartCoordinate = startCoordinate;
            FromPlayer = fromPlayer;
        }

        private Guid PlayerId { get; set; }
        private Int32 PieceId { get; set; }
        private Int32 Bagindex { get; set; }
        private Int32 Orientation { get; set; }
        private Boolean Flipped { get; set; }
        private Coordinate StartCoordinate { get; set; }
        private Guid FromPlayer { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                // A throw here skips StartThinking and rejects the promise.
                GameLogicController.RequestPlacePiece(GameHolder.Instance.GetCurrentGameData().Data, PlayerId, MessageManager.Instance, PieceId, Bagindex, Orientation, Flipped, StartCoordinate, FromPlayer);
                MessageManager.Instance.StartThinking(PlayerId);
                def.Resolve();
            }
            catch (Exception ex) {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }

    }
}
