/*
 * Plays the board-completion display and then settles a promise for whoever runs the command.
 * Execute creates a deferred, lets DoExecute start BoardCompleted and returns the promise at once.
 * When BoardCompleted finishes, tile states are refreshed and the deferred is resolved. For the
 * selected local player this happens right away; for anyone else it happens one
 * GUIMovementDuration later.
 */
using Assets.Scripts.Commands;
using Promises;
using System;
using garvoVo.Logic.INS.Model;


namespace Assets.Scripts.Commands
{
    public class DisplayFloorCompletedCommand : ICommand
    {
        /// <summary>
        /// Chooses between resolving at once and resolving after the GUIMovementDuration delay.
        /// </summary>
        private Guid PlayerId { get; set; }

        #region Constructors

        public DisplayFloorCompletedCommand(Guid playerId)
        {
            this.PlayerId = playerId;
        }

        #endregion 

        #region ICommand implementation

        public Promise<System.Exception> Execute()
        {
            var deferred = new Deferred<System.Exception>();

            // Only exceptions thrown while DoExecute is still setting up the chain get here and
            // reject the promise. Callbacks that run later are outside this try.
            try
            {
                this.DoExecute(deferred);
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }

            return deferred.Promise();


        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            // The deferred stays pending until this callback resolves it.
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.BoardCompleted(null).Done(() =>
            {
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateTileStates(null);
                if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(PlayerId))
                {
                    //We need to update the tilestates after a board completion
                    def.Resolve();
                }
                else
                {
                    Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, () =>
                    {
                        //We need to update the tilestates after a board completion
                        def.Resolve();
                    });
                }
            });
            
        }

        /// <summary>
        /// The command has no message text.
        /// </summary>
        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
