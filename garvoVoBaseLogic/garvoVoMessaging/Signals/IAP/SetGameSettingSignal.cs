using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP
{
    /// <summary>
    /// Sets one of the game settings the server keeps for the player.
    /// </summary>
    [Serializable]
    public class SetGameSettingSignal : garvoVoBaseSignal<SetGameSettingSignal>
    {
    }
}
