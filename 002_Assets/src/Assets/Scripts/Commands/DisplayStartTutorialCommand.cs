/*
 * Starts tutorial number Index as a local game. The game JSON is loaded from the Resources text
 * asset named "Tutorial_" plus the index. The game is registered in GameHolder as the current
 * local game, and the menu is swapped for the main game screen, which is then initialised. A
 * promise chain follows: HUD update, the current player's turn, the "PlayStart" transition, a wait
 * of two GUI movement durations, and the first tutorial advance. The command's own promise
 * resolves without waiting for that chain.
 */
using System;
using System.Collections.Generic;

using Assets._GarvoVoLibs.Net;

using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using Promises;

using UnityEngine;

namespace Assets.Scripts.Commands {
    public class DisplayStartTutorialCommand : ICommand {
        public DisplayStartTutorialCommand(int index) {
            Index = index;
        }

        private int Index { get; set; }

        public Promise<Exception> Execute() {
            Deferred<Exception> def = new Deferred<Exception>();
            try {
                DoExecute(def);
            }
            catch (Exception ex) {
                def.Reject(ex);
            }
            return def.Promise();
        }

        private void DoExecute(Deferred<Exception> def) {
            // If loading fails, LoadGameFromDisk returns null, game.Id below throws, and Execute
            // turns that into a rejection.
            Game game = LoadGameFromDisk(Index);

            // Any existing entry with the same game id is replaced. The game starts with no AI
            // players and an empty local player list.
            GameHolder.Instance.Games[game.Id] = new GameData<Game, Player, Statistics>() {
                Data = game,
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>()
            };
            GameHolder.Instance.CurrentGameGuid = game.Id;
            // The third sorted player becomes the only local player, so the tutorial game must
            // hold at least three players.
            GameHolder.Instance.GetCurrentGameData().LocalPlayers.Add(game.PlayerGuidsSorted[2]);

            MenuManager.Instance.gameObject.SetActive(false);
            ((MenuManager)MenuManager.Instance).AdditionalBackgrounds.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);
            MainGameScreenManager.Instance.Tutorial = Index;
            // TutorialStep is set to -1 before the first AdvanceTutorial call at the end of the
            // chain below.
            MainGameScreenManager.Instance.TutorialStep = -1;

            MainGameScreenManager.Instance.InitGameScreen(true, true, game.Id, false).Done(delegate {
                MainGameScreenManager.Instance.UpdateHUDInfos().Done(delegate {
                    MessageManager.Instance.InteractionPlayerTurn(game.CurrentPlayer);
                    zfTransitionQueueManager.Instance.Play("PlayStart", delegate {
                        Run.After(ParameterHolder.Instance.GUIMovementDuration * 2, delegate {
                            TutorialHelper.Instance.AdvanceTutorial();
                        });
                    });
                });
            });

            // Resolves right after the chain is set up, while initialisation and animations are
            // still pending.
            def.Resolve();
        }

        /// <summary>
        /// Loads and deserialises the game for a tutorial index; index 1 reads the asset
        /// "Tutorial_1". A missing asset or a deserialisation error is logged and null is returned.
        /// </summary>
        private Game LoadGameFromDisk(int index) {
            Game ret = null;
            try {
                string gameTxt = Resources.Load<TextAsset>("Tutorial_" + index).ToString();
                ret = JsonHelper.Deserialize<Game>(gameTxt);
            }
            catch (Exception ex) {
                Debug.LogError(ex.Message);
            }

            return ret;
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }

    }
}
