/*
 * Sends the player's new shown name and picture address together; the constructor copies both
 * strings unchecked, so either may be null.
 */
using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// Sets the player's shown name and picture.
    /// </summary>
    [Serializable]
    public class SetProfileNameAndImageSignal : garvoVoBaseSignal<SetProfileNameAndImageSignal>
    {
        public SetProfileNameAndImageSignal()
        {
        }

        public SetProfileNameAndImageSignal(string displayName, string profilePicUrl)
        {
            DisplayName = displayName;
            ProfilePicUrl = profilePicUrl;
        }

        public string DisplayName { get; set; }
        /// <summary>
        /// The picture's address, not its image data.
        /// </summary>
        public string ProfilePicUrl { get; set; }
    }
}
