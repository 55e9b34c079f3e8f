/*
 * Shows a player placing an animal piece and resolves a promise when the display is done.
 * DoExecute shows the animals panel if it is hidden, locks board switching and focuses the placing
 * player. Once focused, it shows the matching visitor and starts PlaceAnimalTile. A separate timer
 * refreshes minimaps and tile states alongside the placement: at once for the selected local
 * player, otherwise after two GUIMovementDuration. When the placement ends, board switching is
 * re-enabled and the deferred resolves, with one extra GUIMovementDuration for other players.
 */
using Assets.Scripts.Commands;
using Promises;
using System;

using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands
{
    public class DisplayPlaceAnimalPieceCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private int AnimalId { get; set; }
        private int Orientation { get; set; }
        private bool Flipped { get; set; }
        private Coordinate StartCoordinate { get; set; }
        int[] NewTreasures { get; set; }
        #region Constructors

        public DisplayPlaceAnimalPieceCommand(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures)
        {
            this.PlayerId = playerId;
            this.AnimalId = animalId;
            this.Orientation = orientation;
            this.Flipped = flipped;
            this.StartCoordinate = startCoordinate;
            this.NewTreasures = newTreasures;
        }

        #endregion 

        #region ICommand implementation

        public Promise<System.Exception> Execute()
        {
            var deferred = new Deferred<System.Exception>();

            // Only synchronous exceptions from DoExecute reach Reject. Work inside the callbacks
            // runs after this try has exited.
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
            // Read once here and passed later to UpdateMinimaps inside the delayed callback.
            var game = GameHolder.Instance.GetCurrentGameData().Data;

            // Toggle is called only when the panel's object is inactive.
            if(!zfMonoBehaviourSingleton<AnimalsManager>.Instance.gameObject.activeSelf)
            {
                zfMonoBehaviourSingleton<AnimalsManager>.Instance.Toggle();
            }
            // Board switching stays locked until PlaceAnimalTile completes.
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowBoardSwitching(false);
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SetFocusPlayer(PlayerId, false).Done(() =>
            {
                // AnimalId is cast directly to AnimalType, so both must use the same numbering.
                zfMonoBehaviourSingleton<VisitorsManager>.Instance.ShowVisitor((AnimalType)AnimalId);

                // The delay is 0 for the selected local player, otherwise twice
                // GUIMovementDuration; for example, a duration of 0.5 gives 1.0. This timer is not
                // chained to PlaceAnimalTile, so the refresh can happen before or after the
                // placement finishes.
                Run.After(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId) ? 0 : zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
                {
                    //We do not know the new treasures yet, but we can update the visual state of minimaps
                    zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateMinimaps(game);
                    zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateTileStates();
                });
                // The last argument is true exactly when the placing player is not the selected
                // local player.
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.PlaceAnimalTile(PlayerId, AnimalId, Orientation, Flipped, StartCoordinate, !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId)).Done(() =>
                {
                    zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowBoardSwitching(true);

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
        }

        /// <summary>
        /// Returns an empty string; there is no message text.
        /// </summary>
        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
