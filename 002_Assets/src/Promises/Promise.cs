using System;

namespace Promises
{
    /// <summary>
    /// The result of work that settles later, once: resolved or rejected. Handlers run in the
    /// order they were added; a handler added after the promise settled runs at once.
    /// </summary>
    public class Promise
    {
        private Action handlers;
        private object reason;

        public bool IsResolved { get; private set; }

        public bool IsRejected { get; private set; }

        public Promise Done(Action callback)
        {
            return Add(callback, true, false);
        }

        public Promise Fail(Action callback)
        {
            return Add(callback, false, true);
        }

        /// <summary>Runs on rejection with the reason given to Reject, if it was a string.</summary>
        public Promise Fail(Action<string> callback)
        {
            return Add(() => callback(reason as string), false, true);
        }

        public Promise Always(Action callback)
        {
            return Add(callback, true, true);
        }

        private Promise Add(Action callback, bool onResolve, bool onReject)
        {
            Action run = () =>
            {
                if (IsResolved ? onResolve : onReject)
                {
                    callback();
                }
            };
            if (IsResolved || IsRejected)
            {
                run();
            }
            else
            {
                handlers += run;
            }
            return this;
        }

        /// <summary>Settles the promise and runs its handlers; a second settle is ignored.</summary>
        protected void Settle(bool resolved, object rejectReason)
        {
            if (IsResolved || IsRejected)
            {
                return;
            }
            IsResolved = resolved;
            IsRejected = !resolved;
            reason = rejectReason;
            Action run = handlers;
            handlers = null;
            if (run != null)
            {
                run();
            }
        }
    }

    /// <summary>A promise that carries a value: the result when resolved, the failure when rejected.</summary>
    public class Promise<T>
    {
        private readonly Deferred state = new Deferred();
        private T value;

        public bool IsResolved => state.IsResolved;

        public bool IsRejected => state.IsRejected;

        public Promise<T> Done(Action<T> callback)
        {
            state.Done(() => callback(value));
            return this;
        }

        public Promise<T> Done(Action callback)
        {
            state.Done(callback);
            return this;
        }

        public Promise<T> Fail(Action<T> callback)
        {
            state.Fail(() => callback(value));
            return this;
        }

        public Promise<T> Fail(Action callback)
        {
            state.Fail(callback);
            return this;
        }

        public Promise<T> Always(Action callback)
        {
            state.Always(callback);
            return this;
        }

        /// <summary>Settles with the value; a second settle is ignored.</summary>
        protected void Settle(bool resolved, T result)
        {
            if (IsResolved || IsRejected)
            {
                return;
            }
            value = result;
            if (resolved)
            {
                state.Resolve();
            }
            else
            {
                state.Reject();
            }
        }
    }
}
