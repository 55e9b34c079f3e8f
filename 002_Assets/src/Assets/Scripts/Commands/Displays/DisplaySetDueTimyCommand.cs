/*
 * Command that writes a due time and turn-time quotas into a held game. Execute looks the game up
 * by id, sets the due time of the first player in AwaitingInputFromPlayers to a UTC DateTime built
 * from the tick count, and replaces the quota dictionary with the caller's. An unknown id changes
 * nothing and still resolves.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.INS.Model;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySetDueTimyCommand : ICommand
    {
        private Dictionary<Guid, TimeSpan> _quotas;
        private long _nextTurntimeInTicks;
        private Guid _gameId;

        public DisplaySetDueTimyCommand(Guid gameid,Dictionary<Guid,TimeSpan> quotas,long duetime)
        {
            _quotas = quotas;
            _gameId = gameid;
            _nextTurntimeInTicks = duetime;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                if (GameHolder.Instance.Games.ContainsKey(_gameId))
                {
                    // Throws, so the promise is rejected, if no player is awaiting input or the
                    // tick count is out of DateTime's range.
                    GameHolder.Instance.Games[_gameId].Data.MetaGameInfos.PlayerDueTimes[
                        GameHolder.Instance.Games[_gameId].Data.AwaitingInputFromPlayers[0]] =
                        new DateTime(_nextTurntimeInTicks, DateTimeKind.Utc);
                    GameHolder.Instance.Games[_gameId].Data.MetaGameInfos.PlayerTurnTimeQuotas = _quotas;
                }

                def.Resolve();
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
