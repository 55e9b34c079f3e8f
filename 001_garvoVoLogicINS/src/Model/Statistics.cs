/*
 * Holds a player's lifetime counters: matches played, won and lost in two kinds, current and
 * highest ELO, and collected nuts and feathers. The copy constructor clones every counter. Combine
 * merges two sets into a new object and changes neither input nor the instance it is called on.
 */
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Statistics : IGameStatistics
    {
        public int PlayedMatches { get; set; }
        public int WonMatches { get; set; }
        public int LostMatches { get; set; }
        public int PlayedFriendlyMatches { get; set; }
        public int WonFriendlyMatches { get; set; }
        public int LostFriendlyMatches { get; set; }
        public int HighestELOScore { get; set; }
        public int CurrentELOScore { get; set; }
        public int NutsCollected { get; set; }
        public int FeathersCollected { get; set; }

        public Statistics()
        {
        }

        /// <summary>
        /// Copies all ten counters one by one, so s must not be null.
        /// </summary>
        public Statistics (Statistics s)
        {
            this.NutsCollected = s.NutsCollected;
            this.FeathersCollected = s.FeathersCollected;
            this.PlayedMatches = s.PlayedMatches;
            this.WonMatches = s.WonMatches;
            this.LostMatches = s.LostMatches;
            this.PlayedFriendlyMatches = s.PlayedFriendlyMatches;
            this.WonFriendlyMatches = s.WonFriendlyMatches;
            this.LostFriendlyMatches = s.LostFriendlyMatches;
            this.HighestELOScore = s.HighestELOScore;
            this.CurrentELOScore = s.CurrentELOScore;
        }

        /// <summary>
        /// Both arguments must be Statistics, otherwise the cast throws. Match counts, nuts and
        /// feathers are added together. The current ELO score comes from the second's current, and
        /// the highest ELO score is the larger of the two.
        /// </summary>
        public IGameStatistics Combine(IGameStatistics first, IGameStatistics second)
        {
            // Combine reads only its arguments and never this. For example, highest ELO values of
            // 1500 and 1400 give 1500, and played matches of 3 and 2 give 5.
            Statistics firstS = (Statistics) first;
            Statistics secondS = (Statistics) second;

            Statistics combinedS = new Statistics
            {
                CurrentELOScore = secondS.CurrentELOScore,
                HighestELOScore = firstS.HighestELOScore > secondS.HighestELOScore ? firstS.HighestELOScore : secondS.HighestELOScore,
                LostMatches = firstS.LostMatches + secondS.LostMatches,
                PlayedMatches = firstS.PlayedMatches + secondS.PlayedMatches,
                WonMatches = firstS.WonMatches + secondS.WonMatches,
                PlayedFriendlyMatches = firstS.PlayedFriendlyMatches + secondS.PlayedFriendlyMatches,
                WonFriendlyMatches = firstS.WonFriendlyMatches + secondS.WonFriendlyMatches,
                LostFriendlyMatches = firstS.LostFriendlyMatches + secondS.LostFriendlyMatches,
                NutsCollected = firstS.NutsCollected + secondS.NutsCollected,
                FeathersCollected = firstS.FeathersCollected + secondS.FeathersCollected
            };

            return combinedS;
        }
    }
}
