/*
 * Data-only notification for an invitation to a custom two-player game: it carries the creator's
 * id, name and picture, a PlayerIdNamePics list and the game's additional data.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// Notification: CreatorID invites the player to the custom game GameId.
    /// </summary>
    [Serializable]
    public class NotifyCustomTwoPlayerGameCreated : garvoVoNotificationBase
    {
        public List<PlayerIdNamePic> PlayerIdNamePics { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public Guid CreatorID { get; set; }
        public string CreatorName { get; set; }
        public string CreatorPicture { get; set; }
    }
}
