using System;

using Promises;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// A step that the message manager's queues run one after another; the next one starts when
    /// the promise of Execute settles (rejected with the exception when the step failed).
    /// </summary>
    public interface ICommand
    {
        Promise<Exception> Execute();

        string MessageAsString();
    }
}
