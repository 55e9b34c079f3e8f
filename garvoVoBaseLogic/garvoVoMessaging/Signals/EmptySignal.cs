using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal that carries nothing of its own.
    /// </summary>
    [Serializable]
    public class EmptySignal : garvoVoBaseSignal<EmptySignal>
    {
    }
}
