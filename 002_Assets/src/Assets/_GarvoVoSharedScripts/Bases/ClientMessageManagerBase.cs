using System;
using System.Collections.Generic;

using _GarvoVoLibs;
using _GarvoVoSharedScripts.Commands.Interactions;

using Assets._GarvoVoLibs.Net.SignalRHubs;
using Assets._GarvoVoSharedScripts.Commands.Display;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.Commands.Requests;

using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;

using Promises;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._GarvoVoSharedScripts.Bases
{
    /// <summary>
    /// The client's message manager: requests to the server, displays of what happened and the
    /// player's interactions each run in their own queue, one command after another, the next
    /// starting when the previous command's promise settles. It creates the game's own commands.
    /// </summary>
    public abstract class ClientMessageManagerBase<TGame, TPlayer, TStatistics, TSelf> : zfMonoBehaviourSingleton<TSelf>
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
        where TSelf : MonoBehaviour
    {
        /// <summary>A queue of commands and the one it runs now.</summary>
        private sealed class CommandQueue
        {
            public readonly Queue<ICommand> Pending = new Queue<ICommand>();
            public ICommand Running;
        }

        private readonly CommandQueue requests = new CommandQueue();
        private readonly CommandQueue displays = new CommandQueue();
        private readonly CommandQueue interactions = new CommandQueue();

        /// <summary>Signals of the current turn, sent to the server with the end of the turn.</summary>
        public List<IddNetSignal> QueuedServerMessages = new List<IddNetSignal>();

        public abstract IGameHubBase GetGameHub();

        protected abstract void SetSpecificGameReferences();

        protected abstract void RegisterListeners();

        public abstract void DisplayEndGameBecauseOfDueTime(int winnerId, Guid gameId, bool priority);

        protected virtual void Start()
        {
            SetSpecificGameReferences();
            RegisterListeners();
            // The ratings of an ended game reach its scoreboard when it is on screen.
            zfMonoBehaviourSingleton<LPManager>.Instance.AddListener(typeof(EloMatchResultsStreamMessage), (sender, args) =>
            {
                EloMatchResultsStreamMessage message = (EloMatchResultsStreamMessage)args.Message;
                if (message.GameId == zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.CurrentGameGuid)
                {
                    DisplayEndOfGameRanking(message.EloMatchResults, message.GameId);
                }
            });
        }

        protected void TryRequest(ICommand command)
        {
            Enqueue(requests, command);
        }

        protected void TryDisplay(ICommand command)
        {
            Enqueue(displays, command);
        }

        protected void TryInteraction(ICommand command)
        {
            Enqueue(interactions, command);
        }

        /// <summary>
        /// Queues the command. It runs on the player loop once the call that queued it has ended:
        /// a display sees the game as the rules left it, and an AI's thread touches no scene object.
        /// </summary>
        private void Enqueue(CommandQueue queue, ICommand command)
        {
            lock (queue)
            {
                queue.Pending.Enqueue(command);
            }
        }

        protected virtual void Update()
        {
            RunNext(requests);
            RunNext(displays);
            RunNext(interactions);
        }

        private void RunNext(CommandQueue queue)
        {
            ICommand command;
            lock (queue)
            {
                if (queue.Running != null || queue.Pending.Count == 0)
                {
                    return;
                }
                command = queue.Pending.Dequeue();
                queue.Running = command;
            }
            Promise<Exception> result;
            try
            {
                result = command.Execute();
            }
            catch (Exception e)
            {
                Deferred<Exception> failed = new Deferred<Exception>();
                failed.Reject(e);
                result = failed;
            }
            result.Fail(e => Db.LogException(command.GetType().Name + " failed", e)).Always(() =>
            {
                // A queue emptied meanwhile has forgotten this command; it starts nothing more.
                if (queue.Running == command)
                {
                    queue.Running = null;
                    RunNext(queue);
                }
            });
        }

        /// <summary>True when no command waits in any queue (the ones running do not count).</summary>
        public bool AreQueuesEmpty()
        {
            return requests.Pending.Count == 0 && displays.Pending.Count == 0 && interactions.Pending.Count == 0;
        }

        /// <summary>Drops the commands that wait; those running finish.</summary>
        public void ClearQueues()
        {
            requests.Pending.Clear();
            displays.Pending.Clear();
            interactions.Pending.Clear();
        }

        /// <summary>Drops all commands and turn signals; the next command starts at once.</summary>
        public void EmptyQueues()
        {
            ClearQueues();
            requests.Running = null;
            displays.Running = null;
            interactions.Running = null;
            QueuedServerMessages.Clear();
        }

        public void RestartApp()
        {
            EmptyQueues();
            SceneManager.LoadScene(0);
        }

        public void DisplayStartGame(bool local, GameType gameType, Guid[] aiPlayers, List<PlayerIdNamePic> playerIdNamePics, Guid[] localPlayers, Guid gameId, int turnTimeMinutes, IAdditionalGameData additionalGameData)
        {
            TryDisplay(new DisplayStartGameCommand(local, gameType, aiPlayers, playerIdNamePics, localPlayers, gameId, turnTimeMinutes, additionalGameData));
            TryDisplay(new DisplayReadyToPlayCommand(gameId));
        }

        /// <summary>Shows a game that is already under way, rebuilt on this client.</summary>
        public void DisplayReloadGame(TGame game, bool isLocal)
        {
            TryDisplay(ParameterHolder.Instance.IsddNetVNext ? (ICommand)new DisplayReloadGameV2Command(game, isLocal) : new DisplayReloadGameCommand(game, isLocal));
        }

        public void DisplayReplayGame(GameReplayData data)
        {
            TryDisplay(new DisplayReplayGameCommand(data));
        }

        /// <summary>Holds the game as a local one on this machine and opens it.</summary>
        public void AddLocalGameForDebugging(TGame game)
        {
            zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.Games[game.Id] = new GameData<TGame, TPlayer, TStatistics>
            {
                Data = game,
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = new List<Guid>(game.PlayerGuidsSorted)
            };
            zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStatistics>>.Instance.ReloadGame(game);
        }

        public void RequestChangeGame(Guid gameId)
        {
            TryRequest(new RequestChangeGameCommand(gameId));
        }

        public void RequestBackToMenu(bool toRunning = false)
        {
            TryRequest(new RequestBackToMenuCommand(toRunning));
        }

        public void RequestSurrenderAction(Guid playerId, Guid gameId)
        {
            TryRequest(new RequestSurrenderCommand(playerId, gameId));
        }

        public void DisplaySurrender(Guid surrenderId, Guid gameId)
        {
            TryDisplay(new DisplaySurrenderCommand(surrenderId, gameId));
        }

        public void DisplaySetDueTime(Guid gameId, Dictionary<Guid, TimeSpan> quotas, Dictionary<Guid, DateTime> dueTimes)
        {
            TryDisplay(new DisplaySetDueTimeCommand(gameId, quotas, dueTimes));
        }

        /// <summary>Sets the due time of the player awaited now, in UTC ticks.</summary>
        public void DisplaySetDueTimy(Guid gameId, Dictionary<Guid, TimeSpan> quotas, long dueTime)
        {
            TryDisplay(new DisplaySetDueTimyCommand(gameId, quotas, dueTime));
        }

        public void DisplayEndOfGameRanking(List<ELOMatchResult> eloRanks, Guid gameId)
        {
            TryDisplay(new DisplayEndOfGameRankingCommand(eloRanks, gameId));
        }

        /// <summary>Ends the reload of the current game: restores its due time, then shows it.</summary>
        public void DisplayUnlockReload(Action displayAction, DateTime dueTime)
        {
            TryDisplay(new DisplayUnlockReloadCommand(displayAction, dueTime));
        }

        /// <summary>
        /// Queues the replay's next step on the next frame, so that a step that waits for the
        /// queues to empty lets them run meanwhile.
        /// </summary>
        public void InteractionAdvanceReplay()
        {
            Run.After(0f, () => TryInteraction(new InteractionAdvanceReplayCommand()));
        }
    }
}
