/*
 * Wraps one Guid for a hub call, held apart from the GameId and Error that every signal inherits.
 */
using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal carrying one id.
    /// </summary>
    [Serializable]
    public class GuidSignal : garvoVoBaseSignal<GuidSignal>
    {
        public GuidSignal()
        {
        }

        public GuidSignal(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; set; }
    }
}
