/*
 * Shows a squirrel being placed on a player's board. Board switching is turned off, then focus
 * moves to the player. When the focus change finishes, two things start: a delayed refresh of
 * minimaps and tile states, and the squirrel tile placement. The placement's completion turns
 * board switching back on and resolves the command's promise. Separately, the end-turn button is
 * enabled at once if the selected local player still owes an end turn.
 */
using System;
using System.Linq;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayPlaceSquirrelCommand : ICommand {

        public DisplayPlaceSquirrelCommand(Guid playerId, Coordinate startCoordinate, bool useNut) {
            this.PlayerId = playerId;
            this.StartCoordinate = startCoordinate;
            this.UseNut = useNut;
        }

        private Guid PlayerId { get; set; }
        private Coordinate StartCoordinate { get; set; }
        private bool UseNut { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                this.DoExecute(def);
            }
            catch (Exception ex) {
                def.Reject(ex);
            }
            return def.Promise();
        }

        private void DoExecute(Deferred<Exception> def) {
            Game game = GameHolder.Instance.GetCurrentGameData().Data;

            // Board switching stays off from here until PlaceSquirrelTile completes.
            MainGameScreenManager.Instance.AllowBoardSwitching(false);
            // Called with newTurn false and no game, unlike the focus command's new-turn path.
            MainGameScreenManager.Instance.SetFocusPlayer(PlayerId, false, null).Done(delegate {
                //update after camera is finished (and other tiles have repositioned)
                Run.After(((MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId)) ? 0 : ParameterHolder.Instance.GUIMovementDuration * 2),
                    delegate {
                        MainGameScreenManager.Instance.UpdateMinimaps(game);
                        MainGameScreenManager.Instance.UpdateTileStates();
                    });
                // The last argument is true only when the player is not the selected local player.
                // The minimap refresh above is not awaited, so it runs in parallel with this
                // placement.
                MainGameScreenManager.Instance.Board.PlaceSquirrelTile(PlayerId, StartCoordinate, UseNut, (!MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId))).Done(delegate {
                    MainGameScreenManager.Instance.AllowBoardSwitching(true);
                    //end turn continuation
                    if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId)) {
                        def.Resolve();
                    } else {
                        Run.After(ParameterHolder.Instance.GUIMovementDuration, delegate {
                            def.Resolve();
                        });
                    }
                });
            });

            // This check runs synchronously, before the focus and placement promises resolve. The
            // button can therefore become active while the placement is still animating.
            if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId) && game.AwaitingEndTurnFromPlayers.Contains(PlayerId)) {
                EndTurnButton.Instance.Activate(PlayerId);
            }
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }

    }
}
