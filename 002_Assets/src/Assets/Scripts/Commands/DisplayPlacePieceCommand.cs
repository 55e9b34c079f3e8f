/*
 * Shows a player placing a regular piece and resolves a promise once the display has finished.
 * DoExecute may close the animals panel, locks board switching and focuses the placing player.
 * Then it starts PlaceTile with the piece, bag slot, orientation, start cell, source player and
 * hole cell. Minimaps and tile states are refreshed on a separate timer that runs parallel to the
 * placement. The deferred resolves when PlaceTile completes, one GUIMovementDuration later for
 * non-local players. After setting up this chain, DoExecute may immediately activate the end-turn
 * button.
 */
using Assets.Scripts.Commands;
using Promises;
using System;

using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.garvoVoMessaging;
using System.Linq;

namespace Assets.Scripts.Commands
{
    public class DisplayPlacePieceCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private int PieceId { get; set; }
        /// <summary>
        /// Passed to PlaceTile together with PieceId to identify the piece's slot.
        /// </summary>
        private int BagIndex { get; set; }
        private int Orientation { get; set; }
        private bool Flipped { get; set; }
        
        private Coordinate StartCoordinate { get; set; }
        /// <summary>
        /// Compared with the first entry of PlayerInfos to decide whether the animals panel closes.
        /// </summary>
        private Guid FromPlayerId { get; set; }
        private Coordinate HoleCoordinate { get; set; }
        #region Constructors

        public DisplayPlacePieceCommand(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate,  Guid fromPlayerId, Coordinate holeCoordinate)
        {
            this.PlayerId = playerId;
            this.PieceId = pieceId;
            this.BagIndex = bagIndex;
            this.Orientation = orientation;
            this.Flipped = flipped;
            this.StartCoordinate = startCoordinate;
            this.FromPlayerId = fromPlayerId;
            this.HoleCoordinate = holeCoordinate;
            
        }

        #endregion 

        #region ICommand implementation

        public Promise<System.Exception> Execute()
        {
            var deferred = new Deferred<System.Exception>();

            // Reject is reached only by exceptions thrown before DoExecute returns. Failures
            // inside the callbacks come later and are outside this try.
            try
            {
                this.DoExecute(deferred);
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }

            return deferred.Promise();


        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            // Read now and used later by the delayed minimap update.
            var game = GameHolder.Instance.GetCurrentGameData().Data;

            // Toggle runs only when the animals panel is active and the piece comes from the
            // player at index 0 of PlayerInfos. In every other case the panel is left as it is.
            if(zfMonoBehaviourSingleton<AnimalsManager>.Instance.gameObject.activeSelf && this.FromPlayerId == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId)
            {
                zfMonoBehaviourSingleton<AnimalsManager>.Instance.Toggle();
            }
            
            // Board switching is re-enabled only inside the PlaceTile completion callback.
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowBoardSwitching(false);
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SetFocusPlayer(PlayerId, false).Done(() =>
            {

                // No delay for the selected local player; otherwise twice GUIMovementDuration, so
                // 0.5 gives 1.0. This refresh is independent of PlaceTile and may finish before
                // it.
                Run.After(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId) ? 0 : zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
                {
                    //We do not know the new treasures yet, but we can update the visual state of minimaps
                    zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateMinimaps(game);
                    zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateTileStates();
                });

                // The final flag is true when the placing player is not the selected local player.
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.PlaceTile(PlayerId, this.PieceId, this.BagIndex, this.Orientation, this.Flipped, this.StartCoordinate, this.FromPlayerId, this.HoleCoordinate, !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId)).Done(() =>
                    {
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowBoardSwitching(true);
                        // A non-local placement resolves one GUIMovementDuration after PlaceTile
                        // finishes. A local one resolves immediately.
                        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId))
                        {
                            def.Resolve();
                            
                        }
                        else
                        {

                            Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, () =>
                            {
                                def.Resolve();
                            });
                        }
                    });
            });
            // This runs right after the chain is set up, not when the placement ends. It activates
            // the button only for the selected local player, and only when that player is still
            // listed as owing an end of turn.
            if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId) && game.AwaitingEndTurnFromPlayers.Contains(PlayerId))
                EndTurnButton.Instance.Activate(PlayerId);
        }

        /// <summary>
        /// No message text.
        /// </summary>
        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
