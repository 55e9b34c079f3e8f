using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal carrying one number.
    /// </summary>
    [Serializable]
    public class IntegerSignal : garvoVoBaseSignal<IntegerSignal>
    {
        public int Integer { get; set; }
    }
}
