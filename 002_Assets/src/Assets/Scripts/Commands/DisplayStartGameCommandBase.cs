/*
 * Base command that registers a newly started game in the game holder singleton for its type
 * parameters. The constructor stores the seat lists and game settings and switches replay controls
 * off at once. Execute gets the GameData from the subclass through CreateGameData, appends the AI
 * and local seat ids, stores the data under gameId, makes it current, and then lets the subclass
 * set up AIs through InitAIs. Any exception rejects the returned promise instead of propagating.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using Promises;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayStartGameCommandBase<TGame, TPlayer, TStatistics> : ICommand where TGame : IBaseGame<TGame,TPlayer,TStatistics>  where TPlayer : IBasePlayer<TPlayer, TStatistics> where TStatistics : IGameStatistics
    {
        protected bool local;
        protected Guid[] aiplayers;
        protected List<PlayerIdNamePic> PlayerIdNamePics;
        protected Guid[] localPlayers;
        protected Guid gameId;
        protected GameType gameType;
        /// <summary>
        /// Not read in this class; subclasses reach it and additionalGameData through protected
        /// access.
        /// </summary>
        protected int turntimeminutes;
        protected IAdditionalGameData additionalGameData;

        public DisplayStartGameCommandBase(bool local, GameType gameType,Guid[] aiplayers, List<PlayerIdNamePic> playerIdNamePics,Guid[] localplayers,Guid gameid,int turntimeminutes,IAdditionalGameData additionalGameData)
        {
            this.local = local;
            this.aiplayers = aiplayers;
            PlayerIdNamePics = playerIdNamePics;
            localPlayers = localplayers;
            gameId = gameid;
            this.gameType = gameType;
            this.turntimeminutes = turntimeminutes;

            this.additionalGameData = additionalGameData;
            // Runs during construction, so replay controls are off even if Execute is never called
            // or fails.
            ReplayManager.Instance.ToggleControls(false);
        }

        /// <summary>
        /// Creates the game, holds it as the current game with its AI and local seats, and sets
        /// up the AI players.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new Deferred<Exception>();
            try
            {
                GameData<TGame, TPlayer, TStatistics> data = CreateGameData();
                // CreateGameData must return AiPlayers and LocalPlayers lists that are not null;
                // GameData creates LocalPlayers but not AiPlayers, so AddRange throws and rejects
                // without one.
                data.AiPlayers.AddRange(aiplayers);
                data.LocalPlayers.AddRange(localPlayers);
                GameHolderBase<TGame, TPlayer, TStatistics> holder = zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance;
                // The indexer replaces any game already stored under the same gameId rather than
                // throwing.
                holder.Games[gameId] = data;
                // Set after storing so the CurrentGameGuid setter finds the new entry and copies
                // its IsLocal flag to LPManager.
                holder.CurrentGameGuid = gameId;
                InitAIs(gameId);
                def.Resolve();
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        protected abstract GameData<TGame, TPlayer, TStatistics> CreateGameData();
        protected abstract void InitAIs(Guid guid);

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
