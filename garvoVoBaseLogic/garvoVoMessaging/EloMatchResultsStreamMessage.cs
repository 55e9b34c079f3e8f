using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// The rated game GameId has ended: how it changed its players' ratings.
    /// </summary>
    [Serializable]
    public class EloMatchResultsStreamMessage : garvoVoNotificationBase
    {
        public List<ELOMatchResult> EloMatchResults { get; set; }
    }
}
