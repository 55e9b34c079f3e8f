/*
 * Plays the completion display for one forest section and then settles a promise for the caller.
 * Execute creates a deferred, runs DoExecute and returns the promise straight away. DoExecute
 * passes SectionIndex to the board's AreaCompleted. When that finishes it refreshes tile states
 * and resolves the deferred: at once for the selected local player, otherwise after one
 * GUIMovementDuration.
 */
using Assets.Scripts.Commands;
using Promises;
using System;
using garvoVo.Logic.INS.Model;


namespace Assets.Scripts.Commands
{
    public class DisplayForestSectionCompletedCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        /// <summary>
        /// Index of the completed section, handed unchanged to AreaCompleted.
        /// </summary>
        private int SectionIndex { get; set; }
        private int[] NewTreasures { get; set; }

        #region Constructors

        public DisplayForestSectionCompletedCommand(Guid playerId, int sectionIndex, int[] newTreasures)
        {
            this.PlayerId = playerId;
            this.SectionIndex = sectionIndex;
            this.NewTreasures = newTreasures;
        }

        #endregion 

        #region ICommand implementation

        public Promise<System.Exception> Execute()
        {
            var deferred = new Deferred<System.Exception>();

            // Only exceptions thrown synchronously inside DoExecute reject the promise. Failures
            // inside the later callbacks are outside this try.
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

            // The promise resolves only after the area animation completes and tile states are
            // updated.
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.AreaCompleted(SectionIndex, null).Done(() =>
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
        /// The command carries no message text.
        /// </summary>
        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
