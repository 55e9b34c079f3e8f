/*
 * Command that plays back the current game's recorded turn steps one action at a time, with
 * ReplayManager holding the position as TurnStepIndex and ActionIndex. Execute stops once every
 * turn step is done. Otherwise, when MessageManager's queues are empty, DoReplay hands actions to
 * LPManager and reports whether the step finished, and the command calls InteractionAdvanceReplay
 * again while playing or after a finished step. With busy queues, it only calls that again if
 * playback is on.
 */
using System;
using Assets.Scripts.Commands;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;


namespace _GarvoVoSharedScripts.Commands.Interactions
{
    public class InteractionAdvanceReplayCommand : ICommand
    {
        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                // Throws, and so rejects, when there is no current game.
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                // Equal counts mean every turn step has been replayed, so Execute resolves and
                // stops.
                if (game.TurnSteps.Count == ReplayManager.Instance.TurnStepIndex)
                {
                    def.Resolve();
                }
                else
                {
                    if (MessageManager.Instance.AreQueuesEmpty())
                    {
                        DoReplay(ReplayManager.Instance.ActionIndex,game.TurnSteps[ReplayManager.Instance.TurnStepIndex].Actions, advance =>
                        {
                            if (advance)
                            {
                                // After a step's last action, the position moves to the first
                                // action of the next step.
                                ReplayManager.Instance.ActionIndex = 0;
                                ReplayManager.Instance.TurnStepIndex++;
                            }

                            // Even when paused, a step that has just finished leads to one more
                            // call, which begins the next step.
                            if (ReplayManager.Instance.Playing || advance)
                            {
                                MessageManager.Instance.InteractionAdvanceReplay();
                            }
                        });
                    }
                    else if (ReplayManager.Instance.Playing)
                    {
                        MessageManager.Instance.InteractionAdvanceReplay();
                    }

                    def.Resolve();
                }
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

        public void DoReplay(int index, System.Collections.Generic.List<garvoVoMessageBase> messages, Action<bool> oncomplete)
        {
            // Reached once ActionIndex passes the last action, and at once for a step with no
            // actions; with 3 actions, indices 0, 1 and 2 are handled and index 3 reports true.
            if (index == messages.Count)
            {
                oncomplete.Invoke(true);
                return;
            }

            LPManager.Instance.HandleMessage(messages[index], true);
            // Stored before recursing or returning, so a stop in mid-step resumes at the next
            // action.
            ReplayManager.Instance.ActionIndex = ++index;

            // Recurses while playing and the queues stay empty; otherwise it reports false and
            // leaves the rest of the step to a later call.
            if (ReplayManager.Instance.Playing && MessageManager.Instance.AreQueuesEmpty())
            {
                DoReplay(ReplayManager.Instance.ActionIndex, messages, oncomplete);
            }
            else
            {
                oncomplete.Invoke(false);
            }
        }
        

    }
}
