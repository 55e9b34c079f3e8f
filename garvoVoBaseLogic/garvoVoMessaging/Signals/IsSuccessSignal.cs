using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// The server's answer that a request was carried out.
    /// </summary>
    [Serializable]
    public class IsSuccessSignal : garvoVoBaseSignal<IsSuccessSignal>
    {
    }
}
