/*
 * Shows new pieces arriving for a player. DoExecute closes the animals panel when needed and
 * refreshes tile states. It then asks CommonPathManager to add one path tile per entry in
 * Newpieces. Only the list's count is used, not its values. The promise resolves when the tiles
 * are added, with the usual extra delay for players other than the selected local one. Execute
 * turns synchronous exceptions into a rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
	public class DisplayRefillBagCommand : ICommand {
        public DisplayRefillBagCommand(Guid playerId, List<Int32> newpieces) {
            this.PlayerId = playerId;
            this.Newpieces = newpieces;
        }

        private Guid PlayerId { get; set; }
        private List<Int32> Newpieces { get; set; }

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
            // The panel is toggled only when it is active and the refilling player is the first
            // entry in PlayerInfos.
            if (AnimalsManager.Instance.gameObject.activeSelf && PlayerId == MainGameScreenManager.Instance.PlayerInfos[0].PlayerId) {
                AnimalsManager.Instance.Toggle();
            }
            MainGameScreenManager.Instance.UpdateTileStates();
            // An empty list passes a count of zero; three new pieces pass 3.
            CommonPathManager.Instance.AddTilesToPlayerPath(PlayerId, Newpieces.Count).Done(delegate {
                //end turn continuation
                if (MainGameScreenManager.Instance.IsSelectedLocalPlayer(PlayerId)) {
                    def.Resolve();
                } else {
                    // Other players wait one GUI movement duration before the promise resolves.
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, delegate {
                        def.Resolve();
                    });
                }
            });
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }

    }
}
