using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// The answer to a new shown name.
    /// </summary>
    [Serializable]
    public class SetDisplayNameReplySignal : garvoVoBaseSignal<SetDisplayNameReplySignal>
    {
        public bool Done { get; set; }

        /// <summary>
        /// Whether the server gave another name than the one asked for, because that one was taken.
        /// </summary>
        public bool NameChanged { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// Why the name was refused: "taken" when another player has it.
        /// </summary>
        public string ErrorCode { get; set; }
    }
}
