/*
 * Sends a CustomGameDescription as a request to create a custom game; neither constructor sets the
 * inherited GameId.
 */
using System;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking
{
    /// <summary>
    /// Asks to create a custom game.
    /// </summary>
    [Serializable]
    public class CustomGameSignal : garvoVoBaseSignal<CustomGameSignal>
    {
        /// <summary>
        /// Leaves the description null until it is set.
        /// </summary>
        public CustomGameSignal()
        {
        }

        public CustomGameSignal(CustomGameDescription customGameDescription)
        {
            CustomGameDescription = customGameDescription;
        }

        public CustomGameDescription CustomGameDescription { get; set; }
    }
}
