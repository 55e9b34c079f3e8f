/*
 * Ends the game on screen. Dragging is disabled, the end-turn button is deactivated, and the
 * scoreboard is filled from Scoreorder and the current game and then shown. After two GUI movement
 * durations the scoreboard button appears and the scoring animation runs. The command's promise
 * resolves when that animation finishes.
 */
using System;
using System.Collections.Generic;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayVictoryCommand : ICommand {
        /// <summary>
        /// Each pair holds a player id and a Single score. The list is passed unchanged to both
        /// UpdateContent and AnimateScoring.
        /// </summary>
        public DisplayVictoryCommand(List<KeyValuePair<Guid, Single>> scoreorder) {
            Scoreorder = scoreorder;
        }

        private List<KeyValuePair<Guid, Single>> Scoreorder { get; set; }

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
            MainGameScreenManager.Instance.AllowDragging(false);
            EndTurnButton.Instance.Deactivate();
            // Content is filled in before Enter, so the scoreboard has its data when it appears.
            MainGameScreenManager.Instance.Scoreboard.UpdateContent(Scoreorder, game);
            MainGameScreenManager.Instance.Scoreboard.Enter();
            // With a GUI movement duration of 0.5, the button and scoring animation start 1.0
            // after the scoreboard enters.
            Run.After(ParameterHolder.Instance.GUIMovementDuration * 2, delegate {
                MainGameScreenManager.Instance.ScoreboardButton.gameObject.SetActive(true);
                MainGameScreenManager.Instance.Scoreboard.AnimateScoring(Scoreorder, game).Done(delegate {
                    def.Resolve();
                });
            });
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }
    }
}
