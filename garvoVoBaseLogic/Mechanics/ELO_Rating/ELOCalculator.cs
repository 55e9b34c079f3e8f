using System;
using System.Collections.Generic;
using System.Linq;

namespace garvoVo.BaseLogic.Mechanics.ELO_Rating
{
    /// <summary>
    /// ELO ratings for games of two or more players.
    /// </summary>
    public static class ELOCalculator
    {
        /// <summary>
        /// The most one opponent can move a rating.
        /// </summary>
        public const int KFactor = 32;

        /// <summary>
        /// Each pair of players counts as a match that the better placed one wins and that equal
        /// places draw. A player's rating moves by KFactor times the sum over the opponents of
        /// result less expected result, divided by the number of opponents; the expected result
        /// against an opponent rated d points higher is 1 / (1 + 10^(d / 400)). With two players this
        /// is the classic ELO update.
        /// </summary>
        /// <param name="playerIdRank">Place per player, higher is better, as in
        /// MetaGameInfos.PlayerIdRankDictionary.</param>
        /// <param name="ratings">Rating per player before the game.</param>
        public static List<ELOMatchResult> Calculate(Dictionary<Guid, int> playerIdRank, Dictionary<Guid, int> ratings)
        {
            var results = new List<ELOMatchResult>();
            int opponents = Math.Max(1, playerIdRank.Count - 1);
            foreach (var player in playerIdRank)
            {
                double change = 0;
                foreach (var other in playerIdRank.Where(other => other.Key != player.Key))
                {
                    double expected = 1 / (1 + Math.Pow(10, (ratings[other.Key] - ratings[player.Key]) / 400.0));
                    double result = player.Value > other.Value ? 1 : player.Value == other.Value ? 0.5 : 0;
                    change += result - expected;
                }
                int newRating = ratings[player.Key] + (int)Math.Round(KFactor * change / opponents);
                results.Add(new ELOMatchResult
                {
                    AccountId = player.Key,
                    CurrentPlayerRank = new PlayerRank { PublicRating = ratings[player.Key] },
                    NewPlayerRank = new PlayerRank { PublicRating = newRating },
                    RankingPoints = newRating
                });
            }
            return results;
        }
    }
}
