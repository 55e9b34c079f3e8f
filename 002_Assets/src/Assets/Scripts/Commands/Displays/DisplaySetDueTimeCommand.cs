/*
 * Stores new per-player due times and turn time quotas on a held game. When the game holder has
 * the game, the due times go into the network infos' additional data as ticks, and into the meta
 * infos together with the quotas. A game that is not held is left alone, and the command still
 * resolves.
 */
using Assets._GarvoVoLibs.Net;
using garvoVo.Logic.Base;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Model;
using Newtonsoft.Json;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySetDueTimeCommand : ICommand
    {
        Guid _gameId;
        public DisplaySetDueTimeCommand(Guid gameid, Dictionary<Guid, TimeSpan> quotas, Dictionary<Guid, DateTime> duetime)
		{
            _quotas = quotas;
            _gameId = gameid;
            _duetimes = duetime;
		}

        public Dictionary<Guid, TimeSpan> _quotas { get; set; }
        public Dictionary<Guid, DateTime> _duetimes { get; set; }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();

            try
            {
                try
                {
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.ContainsKey(_gameId))
                    {
                        // Each DateTime is stored as its Ticks, counted in 100-nanosecond units,
                        // so a due time one second later is 10,000,000 greater. A null _duetimes
                        // makes ToDictionary throw ArgumentNullException, which the outer catch
                        // turns into a rejection.
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId].Data.NetworkGameInfos.AdditionalGameData.PlayerDueTimes = _duetimes.ToDictionary(pair => pair.Key, pair => pair.Value.Ticks);
                        // Both dictionaries are assigned by reference, so the meta infos share
                        // them with this command.
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId].Data.MetaGameInfos.PlayerDueTimes = _duetimes;
                        zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId].Data.MetaGameInfos.PlayerTurnTimeQuotas = _quotas;
                    }
                }
                catch (NullReferenceException)
                {
                    // A null reference on the way to the game is logged, with flags showing which
                    // level was null plus the serialized due times and network infos. The command
                    // then resolves as if it had succeeded.
                    bool ghnull = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._ == null;
                    bool ghgamenull = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._ != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId] == null;
                    bool ghgamedatanull = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._ != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId] != null && zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId].Data == null;
                    string sernetworkinfo = "null";
                    string serdueTimes = JsonHelper.SerializePrettyCatchException(_duetimes);
                    // The network infos are serialized only when holder, entry and data are all
                    // present; otherwise the log shows "null".
                    if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._ != null && !ghgamenull && !ghgamedatanull)
                    {
                        sernetworkinfo = JsonHelper.SerializePrettyCatchException(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[_gameId].Data.NetworkGameInfos);
                    }
                    UnityEngine.Debug.LogError(string.Format("NullReferenceException in DisplaySetDueTimeCommand\nghnull: {0}\nghgamenull: {1}\nghgamedatanull: {2}\nserduetimes: {3}\nsernetworkinfos: {4}", ghnull, ghgamenull, ghgamedatanull, serdueTimes, sernetworkinfo));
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
