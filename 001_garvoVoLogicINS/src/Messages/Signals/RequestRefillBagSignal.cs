/*
 * Serializable signal asking to refill the bag in a game; it holds nothing but the game id.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.INS.Messages.Signals
{
    [Serializable]
    public class RequestRefillBagSignal : garvoVoBaseSignal<RequestRefillBagSignal>
    {
        public RequestRefillBagSignal()
        {
        }
        public RequestRefillBagSignal(Guid gameId)
        {
            GameId = gameId;
        }
    }
}
