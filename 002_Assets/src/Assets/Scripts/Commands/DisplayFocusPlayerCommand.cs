/*
 * Moves the screen's focus to a player and, on a new turn, plays the turn-change animations. Two
 * deferreds run side by side. One resolves when SetFocusPlayer finishes. The other resolves when
 * the new-turn animation chain ends, or at once when no chain applies. MultiPromise.And joins them
 * before the command's own promise resolves. Execute wraps DoExecute, so a synchronous exception
 * rejects that promise.
 */
using System;



using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;

using MultiPromises;

using Promises;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Commands {
	public class DisplayFocusPlayerCommand : ICommand {
        public DisplayFocusPlayerCommand(Guid playerId, Game game, Boolean newTurn) {
            this.PlayerId = playerId;
            Game = game;
            NewTurn = newTurn;
        }

        private Guid PlayerId { get; set; }
        private Game Game { get; set; }
        private Boolean NewTurn { get; set; }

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
            // The tutorial helper hears about the new turn before any focus change or animation
            // starts.
            if (NewTurn) {
                TutorialHelper.Instance.OnNewTurn(PlayerId);
            }

            // Read before SetFocusPlayer is called, so it holds the focus that was in place when
            // the command began.
            bool isSamePlayer = MainGameScreenManager.Instance.FocusPlayer == PlayerId;

            Deferred updateHudDef = new Deferred();
            MainGameScreenManager.Instance.SetFocusPlayer(PlayerId, NewTurn, Game).Done(delegate {
                updateHudDef.Resolve();
            });

            Deferred newTurnAnimationDef = new Deferred();
            // The new-turn animation runs only when NewTurn is true and focus moves to a different
            // player. Every other branch resolves newTurnAnimationDef at once, so the final join
            // is never left waiting.
            if (NewTurn) {
                if (!isSamePlayer) {
                    Deferred lastRoundAnimationDef = new Deferred();
                    // The last-round animation plays first only when the incoming player is
                    // PlayerGuidsSorted[0] and the game is in LastRoundPhase. In every other case
                    // lastRoundAnimationDef resolves immediately and the chain goes straight on.
                    if (PlayerId == Game.PlayerGuidsSorted[0] && Game.GamePhase == GamePhase.LastRoundPhase) {
                        ((INSOverlaysManager)GameOverlaysManager.Instance).DoLastRoundAnimation().Done(delegate {
                            lastRoundAnimationDef.Resolve();
                        });
                    } else {
                        lastRoundAnimationDef.Resolve();
                    }

                    lastRoundAnimationDef.Done(delegate {
                        // Tweens the player path ScrollRect's horizontalNormalizedPosition to 0.5
                        // over one GUI movement duration with quad in-out easing. Nothing waits
                        // for this tween.
                        Go.to(MainGameScreenManager.Instance.PlayerPath.GetComponent<ScrollRect>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).floatProp("horizontalNormalizedPosition", 0.5f));
                        // When the tutorial allows it, an open animals panel is toggled shut and
                        // the player's profile picture is fetched. The turn animation then shows
                        // the player's name and picture, and newTurnAnimationDef resolves only
                        // after that animation completes. Otherwise it resolves at once.
                        if (TutorialHelper.Instance.IsShowNewTurnAllowed()) {
                            if (AnimalsManager.Instance.gameObject.activeSelf) {
                                AnimalsManager.Instance.Toggle();
                            }
                            ProfilePicsRepo.Instance.GetProfilePic(Game.Players[PlayerId].ImageUrl).Done(delegate (zfTuple<string, Texture2D> tuple) {
                                GameOverlaysManager.Instance.DoTurnAnimation(Game.Players[PlayerId].Name, tuple.Item2).Done(delegate {
                                    newTurnAnimationDef.Resolve();
                                });
                            });
                        } else {
                            newTurnAnimationDef.Resolve();
                        }
                    });
                } else {
                    newTurnAnimationDef.Resolve();
                }
            } else {
                newTurnAnimationDef.Resolve();
            }

            MultiPromise.And(updateHudDef, newTurnAnimationDef).Done(delegate {
                def.Resolve();
            });
        }

        public String MessageAsString() {
            string ret = string.Empty;
            return ret;
        }

    }
}
