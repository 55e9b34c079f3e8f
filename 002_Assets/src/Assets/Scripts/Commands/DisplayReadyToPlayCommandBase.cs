/*
 * Moves from the menu into a freshly started game. It swaps the theme for game music, hides the
 * loading blocker and plays the "ToLoadingScreen" transition, and each later step starts only in
 * the callback of the one before. Inside that callback the subclass's AdditionalSetup runs, and
 * the menu gives way to the game screen, set up without reload. Then "PlayStart" plays, followed
 * by the subclass's StartGameAnimation, the overlays' start animation for the players in seat
 * order, and StartGame. The returned promise resolves only at the end of that chain, after
 * Reloading on the game screen is cleared.
 */
using Assets.Scripts.Bridges;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;
using Newtonsoft.Json;
using Promises;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayReadyToPlayCommandBase : ICommand
    {
        /// <summary>
        /// Key of the game in the game holder. The entry must be there when "PlayStart" ends and
        /// when StartGame runs, because both look it up by this key.
        /// </summary>
        protected Guid gameId;

        public DisplayReadyToPlayCommandBase(Guid gameid)
		{
            gameId = gameid;
		}

        public Promise<Exception> Execute() 
        {
            Deferred<Exception> def = new Deferred<Exception>();

            try
            {
                MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
                MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                try
                {
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () => 
                    {
                        AdditionalSetup();

                        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.gameObject.SetActive(false);
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.gameObject.SetActive(true);
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InitGameScreen(false, false, gameId).Done(() =>
                        {
                            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", () =>
                            {
                                GameData<Game, Player, Statistics> game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId];

                                StartGameAnimation().Done(() =>
                                {
                                    // A game without a seat order gets one made of the first and
                                    // last keys of Players, so two seats. With a single player
                                    // both entries are the same Guid, and an empty Players makes
                                    // First() throw.
                                    if (game.Data.PlayerGuidsSorted == null ||
                                        game.Data.PlayerGuidsSorted.Count == 0)
                                    {
                                        game.Data.PlayerGuidsSorted = new System.Collections.Generic.List<Guid>();
                                        game.Data.PlayerGuidsSorted.Add(game.Data.Players.First().Key);
                                        game.Data.PlayerGuidsSorted.Add(game.Data.Players.Last().Key);
                                    }
                                    // Players are collected in seat order, so every Guid in
                                    // PlayerGuidsSorted has to be a key of Players.
                                    System.Collections.Generic.List<IBasePlayerBase> players = new System.Collections.Generic.List<IBasePlayerBase>();
                                    foreach (Guid playerguid in game.Data.PlayerGuidsSorted)
                                    {
                                        players.Add(game.Data.Players[playerguid]);
                                    }
                                    zfMonoBehaviourSingleton<GameOverlaysManager>.Instance.DoStartAnimation(players).Done(() =>
                                    {
                                        StartGame().Done(() =>
                                        {
                                            // Reloading is set false only after StartGame has
                                            // resolved, just before the command resolves.
                                            zfMonoBehaviourSingleton<MainGameScreenManager>._.Reloading = false;
                                            def.Resolve();
                                        });
                                    });
                                });
                            });
                        });
                    });
                }
                catch (Exception ex)
                {
                    def.Reject(ex);
                }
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

        /// <summary>
        /// Starts the held game through GameControllerBridge, then gives the first player awaiting
        /// input a due time of server time plus TimeForTurn; for example, a server time of 10:00
        /// and a TimeForTurn of 30 minutes give 10:30. AwaitingInputFromPlayers must hold at least
        /// one entry after the start. The promise resolves at once, and subclasses may override
        /// this method.
        /// </summary>
        protected virtual Promise StartGame()
        {
            Deferred def = new Deferred();

            GameControllerBridge.StartGame(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data, zfMonoBehaviourSingleton<MessageManager>.Instance);

            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data.MetaGameInfos.PlayerDueTimes[zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data.AwaitingInputFromPlayers[0]] = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time + zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data.MetaGameInfos.TimeForTurn;

            def.Resolve();

            return def.Promise();
        }

        protected abstract Promise StartGameAnimation();
        protected abstract void AdditionalSetup();
    }
}
