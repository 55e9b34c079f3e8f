using System;

namespace garvoVo.Logic.INS.Model
{
    /// <summary>
    /// Interface class for achievements.
    /// </summary>
    public interface IINSAchievementsManager
    {
        /// <summary>
        /// Unlocks the noob achievement for the given player
        /// </summary>
        /// <param name="userid">player id</param>
        void UnlockNoob(Guid userid);

        /// <summary>
        /// Unlocks the DavidGoliath achievement for the given player
        /// </summary>
        /// <param name="userid">player id</param>
        void UnlockDavidGoliath(Guid userid);

        /// <summary>
        /// Unlocks the champion achievement for the given player
        /// </summary>
        /// <param name="userid">player id</param>
        void UnlockChampion(Guid userid);

        /// <summary>
        /// Unlocks the Nutcracker achievement for the given player
        /// </summary>
        /// <param name="userid">player id</param>
        void UnlockNutcracker(Guid userid);

        /// <summary>
        /// Unlocks the Simpleton achievement for the given player
        /// </summary>
        /// <param name="userid">player id</param>
        void UnlockSimpleton(Guid userid);
    }
}
