namespace Promises
{
    /// <summary>The side of a promise that settles it; it is itself the promise it hands out.</summary>
    public class Deferred : Promise
    {
        public Promise Resolve()
        {
            Settle(true, null);
            return this;
        }

        public Promise Reject()
        {
            return Reject(null);
        }

        /// <summary>Rejects with a reason; Fail handlers taking a string receive it.</summary>
        public Promise Reject(object reason)
        {
            Settle(false, reason);
            return this;
        }

        public Promise Promise()
        {
            return this;
        }
    }

    /// <summary>The side of a valued promise that settles it.</summary>
    public class Deferred<T> : Promise<T>
    {
        public void Resolve()
        {
            Settle(true, default(T));
        }

        public void Resolve(T value)
        {
            Settle(true, value);
        }

        public void Reject()
        {
            Settle(false, default(T));
        }

        public void Reject(T value)
        {
            Settle(false, value);
        }

        public Promise<T> Promise()
        {
            return this;
        }
    }
}
