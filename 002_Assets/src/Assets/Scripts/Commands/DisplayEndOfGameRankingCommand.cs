/*
 * Sends a list of ELO match results to the end-of-game screen and reports the outcome through a
 * promise. Execute runs the update inside try/catch. Any exception rejects the returned promise
 * instead of propagating. Otherwise the promise resolves.
 */
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.INS.Model;
using Promises;
using NordadexDigital.Common.Plugin.Utils.Extensions;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayEndOfGameRankingCommand : ICommand
    {
        private List<ELOMatchResult> eloRanks;
        private Guid gameId;
        private Guid playerId;

        public DisplayEndOfGameRankingCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        public DisplayEndOfGameRankingCommand(List<ELOMatchResult> eloRanks, Guid gameId)
        {
            this.eloRanks = eloRanks;
            this.gameId = gameId;
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                // When the `_` check finds no end-game screen manager, the update is skipped and
                // the promise still resolves.
                if (zfMonoBehaviourSingleton<EndGameScreenManager>._ != null)
                {
                    zfMonoBehaviourSingleton<EndGameScreenManager>.Instance.UpdateRanking(eloRanks);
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
