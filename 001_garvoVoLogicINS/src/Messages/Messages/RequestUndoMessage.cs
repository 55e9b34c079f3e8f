/*
 * Serializable message naming a player who asks to undo; ReloadMessageManager routes it to
 * GameLogicController.RequestUndo, while ServerMessageManager.RequestUndo builds no message.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.INS.Messages.Messages
{
    [Serializable]
    public class RequestUndoMessage : garvoVoMessageBase
    {
        public RequestUndoMessage()
        {
            MessageType = typeof(RequestUndoMessage).ToString();
        }
        public RequestUndoMessage(Guid playerId)
        {
            MessageType = typeof(RequestUndoMessage).ToString();
            PlayerId = playerId;
        }

        public Guid PlayerId { get; set; }

        #region overrides of garvoVoMessageBase

        public sealed override string MessageType { get; set; }
        public sealed override Guid GameId { get; set; }
        /// <summary>
        /// The constructors fill only MessageType and PlayerId.
        /// </summary>
        public sealed override Guid MessageID { get; set; }

        #endregion
    }
}
