/*
 * Hands a player over to AI control in a held game and reports the outcome through a promise.
 * Execute looks the game up by id in the game holder singleton. If the game is found, it passes
 * the game data, the player id and the message manager to the bridge. For local games it also
 * moves the id from the local-player list to the AI-player list. Any exception rejects the
 * promise; otherwise it resolves.
 */
using garvoVo.Logic.INS.Model;
using Assets.Scripts.Bridges;
using Promises;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplayAiTakeOverCommand : ICommand
    {
        private Guid _takeOverId;
        private Guid gameId;
        public DisplayAiTakeOverCommand(Guid takeOverId, Guid gameid)
        {
            _takeOverId = takeOverId;
            gameId = gameid;
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                // An unknown game id is not an error: nothing changes and the promise still
                // resolves.
                if (zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, garvoVo.Logic.INS.Model.Statistics>>.Instance.Games.ContainsKey(gameId))
                {
                    GameControllerBridge.AiTakeOver(
                        zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, garvoVo.Logic.INS.Model.Statistics>>.Instance.Games[gameId].Data, _takeOverId,
                        zfMonoBehaviourSingleton<MessageManager>.Instance);
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].IsLocal)
                    {
                        // Remove player from localplayerlist and add it to aiplayerlist
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].AiPlayers.Add(_takeOverId);
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].LocalPlayers.Remove(_takeOverId);
                    }
                }
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
